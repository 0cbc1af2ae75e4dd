/*
 * Declares the calculator's four value types and the Variable contract, whose operators return a
 * Variable result and whose to* methods read a value as another type.
 */
using System;

namespace Calc.Interpreter.Var
{
    public enum VarType { DOUBLE, STRING, BOOL, INT }

    /// <summary>
    /// Define Variable type interface for calculator
    /// </summary>
    public interface Variable
    {
        VarType Type { get; }
        Variable unaryOperation(Calc.AST.ExpUnaryOperator op);
        Variable binaryOperation(Calc.AST.ExpBinaryOperator op, Variable rhs);
        double toDouble();
        bool toBoolean();
        string toString();
        long toInt();
        object toObject();
    }
}
