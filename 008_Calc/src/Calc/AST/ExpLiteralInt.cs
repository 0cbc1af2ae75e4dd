/*
 * Syntax tree node carrying a read-only 64-bit whole-number literal.
 */
namespace Calc.AST
{
    public class ExpLiteralInt : Exp
    {
        private readonly long _value;

        public long Value { get { return _value; } }

        public ExpLiteralInt(long value) : base(ExpType.LITERAL_INT) { _value = value; }

        public override void acceptVisitor(Visitor v) { v.visitExpLiteralInt(this); }
    }
}
