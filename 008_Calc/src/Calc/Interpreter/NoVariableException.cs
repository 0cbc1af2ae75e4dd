/*
 * Exception that carries a variable name in a public field.
 */
using System;

namespace Calc.Interpreter
{
    public class NoVariableException : ApplicationException
    {
        public string VariableName;
    }
}
