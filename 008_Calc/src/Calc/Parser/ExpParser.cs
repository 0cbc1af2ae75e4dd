/*
 * Turns the text of one expression into its syntax tree. Precedence from low to high: NAME = expr,
 * ||, &&, == !=, < > <= >=, + -, * / %, unary - + !, ^ (right-associative), then literals, names
 * and parentheses. A string is "..." with the backslash as a plain character.
 */
using System.Globalization;
using Calc.AST;
using Calc.Interpreter;

namespace Calc.Parser
{
    public class ExpParser
    {
        private readonly string m_Text;
        private int m_Pos;

        private ExpParser(string text)
        {
            m_Text = text;
        }

        /// <summary>
        /// 解析一个表达式,错误时抛出InterpreterException并指出出错的文字
        /// </summary>
        public static Exp Parse(string text)
        {
            ExpParser parser = new ExpParser(text);
            Exp exp = parser.ParseAssign();
            parser.SkipSpaces();
            if (parser.m_Pos < text.Length)
                throw parser.Error();
            return exp;
        }

        private Exp ParseAssign()
        {
            int start = m_Pos;
            string name = ReadName();
            if (name != null && Accept("=") && !Peek("="))
                return new ExpAssign(name, ParseAssign());
            m_Pos = start;
            return ParseOr();
        }

        private Exp ParseOr()
        {
            Exp left = ParseAnd();
            while (Accept("||"))
                left = new ExpBinary(ExpBinaryOperator.OR, left, ParseAnd());
            return left;
        }

        private Exp ParseAnd()
        {
            Exp left = ParseEquality();
            while (Accept("&&"))
                left = new ExpBinary(ExpBinaryOperator.AND, left, ParseEquality());
            return left;
        }

        private Exp ParseEquality()
        {
            Exp left = ParseRelation();
            while (true)
            {
                if (Accept("=="))
                    left = new ExpBinary(ExpBinaryOperator.EQUAL, left, ParseRelation());
                else if (Accept("!="))
                    left = new ExpBinary(ExpBinaryOperator.NOTEQUAL, left, ParseRelation());
                else
                    return left;
            }
        }

        private Exp ParseRelation()
        {
            Exp left = ParseAdditive();
            while (true)
            {
                if (Accept("<="))
                    left = new ExpBinary(ExpBinaryOperator.LTE, left, ParseAdditive());
                else if (Accept(">="))
                    left = new ExpBinary(ExpBinaryOperator.GTE, left, ParseAdditive());
                else if (Accept("<"))
                    left = new ExpBinary(ExpBinaryOperator.LT, left, ParseAdditive());
                else if (Accept(">"))
                    left = new ExpBinary(ExpBinaryOperator.GT, left, ParseAdditive());
                else
                    return left;
            }
        }

        private Exp ParseAdditive()
        {
            Exp left = ParseMultiplicative();
            while (true)
            {
                if (Accept("+"))
                    left = new ExpBinary(ExpBinaryOperator.PLUS, left, ParseMultiplicative());
                else if (Accept("-"))
                    left = new ExpBinary(ExpBinaryOperator.MINUS, left, ParseMultiplicative());
                else
                    return left;
            }
        }

        private Exp ParseMultiplicative()
        {
            Exp left = ParseUnary();
            while (true)
            {
                if (Accept("*"))
                    left = new ExpBinary(ExpBinaryOperator.TIMES, left, ParseUnary());
                else if (Accept("/"))
                    left = new ExpBinary(ExpBinaryOperator.DIV, left, ParseUnary());
                else if (Accept("%"))
                    left = new ExpBinary(ExpBinaryOperator.MOD, left, ParseUnary());
                else
                    return left;
            }
        }

        private Exp ParseUnary()
        {
            if (Accept("-"))
                return new ExpUnary(ExpUnaryOperator.NEGATIVE, ParseUnary());
            if (Accept("+"))
                return new ExpUnary(ExpUnaryOperator.POSITIVE, ParseUnary());
            if (Accept("!") && !Peek("="))
                return new ExpUnary(ExpUnaryOperator.NOT, ParseUnary());
            return ParsePower();
        }

        private Exp ParsePower()
        {
            Exp left = ParsePrimary();
            if (Accept("^"))
                return new ExpBinary(ExpBinaryOperator.EXP, left, ParseUnary());
            return left;
        }

        private Exp ParsePrimary()
        {
            SkipSpaces();
            if (Accept("("))
            {
                Exp inner = ParseAssign();
                if (!Accept(")"))
                    throw Error();
                return inner;
            }
            if (m_Pos < m_Text.Length && m_Text[m_Pos] == '"')
            {
                int end = m_Text.IndexOf('"', m_Pos + 1);
                if (end < 0)
                    throw Error();
                string value = m_Text.Substring(m_Pos + 1, end - m_Pos - 1);
                m_Pos = end + 1;
                return new ExpLiteralString(value);
            }
            if (m_Pos < m_Text.Length && char.IsDigit(m_Text[m_Pos]))
            {
                int start = m_Pos;
                while (m_Pos < m_Text.Length && char.IsDigit(m_Text[m_Pos]))
                    m_Pos++;
                if (m_Pos + 1 < m_Text.Length && m_Text[m_Pos] == '.' && char.IsDigit(m_Text[m_Pos + 1]))
                {
                    m_Pos++;
                    while (m_Pos < m_Text.Length && char.IsDigit(m_Text[m_Pos]))
                        m_Pos++;
                    return new ExpLiteralDouble(double.Parse(m_Text.Substring(start, m_Pos - start), CultureInfo.InvariantCulture));
                }
                return new ExpLiteralInt(long.Parse(m_Text.Substring(start, m_Pos - start), CultureInfo.InvariantCulture));
            }
            string name = ReadName();
            if (name == "true" || name == "false")
                return new ExpLiteralBool(name == "true");
            if (name != null)
                return new ExpVar(name);
            throw Error();
        }

        private string ReadName()
        {
            SkipSpaces();
            int start = m_Pos;
            if (m_Pos < m_Text.Length && (char.IsLetter(m_Text[m_Pos]) || m_Text[m_Pos] == '_'))
                while (m_Pos < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Pos]) || m_Text[m_Pos] == '_'))
                    m_Pos++;
            return m_Pos > start ? m_Text.Substring(start, m_Pos - start) : null;
        }

        private bool Accept(string token)
        {
            SkipSpaces();
            if (string.CompareOrdinal(m_Text, m_Pos, token, 0, token.Length) != 0)
                return false;
            m_Pos += token.Length;
            return true;
        }

        private bool Peek(string token)
        {
            return string.CompareOrdinal(m_Text, m_Pos, token, 0, token.Length) == 0;
        }

        private void SkipSpaces()
        {
            while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
                m_Pos++;
        }

        private InterpreterException Error()
        {
            return new InterpreterException("表达式错误: " + m_Text + " 在 \"" + m_Text.Substring(m_Pos) + "\"");
        }
    }
}
