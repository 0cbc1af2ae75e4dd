/*
 * Syntax tree node naming a variable by its read-only name string.
 */
namespace Calc.AST
{
    public class ExpVar : Exp
    {
        private readonly string _name;

        public string Name { get { return _name; } }

        public ExpVar(string name) : base(ExpType.VAR) { _name = name; }

        public override void acceptVisitor(Visitor v) { v.visitExpVar(this); }
    }
}
