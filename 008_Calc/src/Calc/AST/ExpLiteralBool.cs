/*
 * Syntax tree node carrying a read-only true/false literal value.
 */
namespace Calc.AST
{
    public class ExpLiteralBool : Exp
    {
        private readonly bool _value;

        public bool Value { get { return _value; } }

        public ExpLiteralBool(bool value) : base(ExpType.LITERAL_BOOL) { _value = value; }

        public override void acceptVisitor(Visitor v) { v.visitExpLiteralBool(this); }
    }
}
