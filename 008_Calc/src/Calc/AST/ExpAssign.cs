/*
 * Syntax tree node assigning the value of an expression to a variable name.
 */
namespace Calc.AST
{
    public class ExpAssign : Exp
    {
        private readonly string _name;

        private readonly Exp _exp;

        public ExpAssign(string name, Exp exp) : base(ExpType.ASSIGN) { _name = name; _exp = exp; }

        public override void acceptVisitor(Visitor v) { v.visitExpAssign(this); }

        public string Name { get { return _name; } }

        public Exp Exp { get { return _exp; } }
    }
}
