/*
 * Syntax tree node pairing a two-operand operator with its left and right operand expressions.
 */
namespace Calc.AST
{
    public class ExpBinary : Exp
    {
        private readonly ExpBinaryOperator _operator;

        private readonly Exp _left;

        private readonly Exp _right;

        public ExpBinary(ExpBinaryOperator op, Exp left, Exp right) : base(ExpType.BINARY) { _operator = op; _left = left; _right = right; }

        public override void acceptVisitor(Visitor v) { v.visitExpBinary(this); }

        public Exp Left { get { return _left; } }

        public Exp Right { get { return _right; } }

        public ExpBinaryOperator Operator { get { return _operator; } }
    }
}
