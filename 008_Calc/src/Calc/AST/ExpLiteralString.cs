/*
 * Syntax tree node carrying a read-only text literal value.
 */
namespace Calc.AST
{
    public class ExpLiteralString : Exp
    {
        private readonly string _value;

        public string Value { get { return _value; } }

        public ExpLiteralString(string value) : base(ExpType.LITERAL_STRING) { _value = value; }

        public override void acceptVisitor(Visitor v) { v.visitExpLiteralString(this); }
    }
}
