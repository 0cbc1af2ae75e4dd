/*
 * Syntax tree node carrying a read-only 64-bit whole-number literal.
 */
namespace Calc.AST
{
    public class ExpLiteralInt : Exp
    {
        private readonly long _value;

        public long Value { get { return _value; } }

        public override void acceptVisitor(Visitor v) { }
    }
}
