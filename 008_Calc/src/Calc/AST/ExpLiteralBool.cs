/*
 * Syntax tree node carrying a read-only true/false literal value.
 */
namespace Calc.AST
{
    public class ExpLiteralBool : Exp
    {
        private readonly bool _value;

        public bool Value { get { return _value; } }

        public override void acceptVisitor(Visitor v) { }
    }
}
