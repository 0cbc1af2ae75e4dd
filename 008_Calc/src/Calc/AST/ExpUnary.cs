/*
 * Syntax tree node pairing a one-operand operator with the single operand expression it applies
 * to.
 */
namespace Calc.AST
{
    public class ExpUnary : Exp
    {
        private readonly ExpUnaryOperator _operator;

        private readonly Exp _exp;

        public ExpUnary(ExpUnaryOperator op, Exp exp) : base(ExpType.UNARY) { _operator = op; _exp = exp; }

        public override void acceptVisitor(Visitor v) { v.visitExpUnary(this); }

        public Exp Exp { get { return _exp; } }

        public ExpUnaryOperator Operator { get { return _operator; } }
    }
}
