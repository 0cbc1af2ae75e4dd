/*
 * The exception the interpreter throws for illegal operators, division by zero and invalid
 * conversions.
 */
using System;

using System.Security.Permissions;

namespace Calc.Interpreter
{
	public class InterpreterException : ApplicationException
	{
		public InterpreterException() : base() {}
		public InterpreterException(string mess) : base(mess) {}
		public InterpreterException(string mess, Exception inner) : base(mess, inner) {}


    }
}
