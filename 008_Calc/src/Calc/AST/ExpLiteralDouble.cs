/*
 * Syntax tree node carrying a read-only floating-point number literal.
 */
namespace Calc.AST
{
    public class ExpLiteralDouble : Exp
    {
        private readonly double _value;

        public double Value { get { return _value; } }

        public ExpLiteralDouble(double value) : base(ExpType.LITERAL_DOUBLE) { _value = value; }

        public override void acceptVisitor(Visitor v) { v.visitExpLiteralDouble(this); }

    }
}
