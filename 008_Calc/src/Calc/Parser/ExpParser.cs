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
    /// <summary>
    /// A recursive-descent parser with one method per precedence layer. Each instance serves one
    /// call to Parse and is not reused.
    /// </summary>
    public class ExpParser
    {
        private readonly string m_Text;
        /// <summary>
        /// This is the index of the next unread character in m_Text and is shared by every method.
        /// It only moves forward, except where ParseAssign rewinds it.
        /// </summary>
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
            // Trailing spaces are skipped first, so "1 + 2  " is accepted. Leftover text is an
            // error: "1 2" parses as 1 and leaves "2" unread.
            parser.SkipSpaces();
            if (parser.m_Pos < text.Length)
                throw parser.Error();
            return exp;
        }

        private Exp ParseAssign()
        {
            int start = m_Pos;
            string name = ReadName();
            // Accept("=") followed by !Peek("=") tells assignment from equality, so "a == b" is
            // not read as an assignment. The recursive right side makes "a = b = 3" assign to b
            // first.
            if (name != null && Accept("=") && !Peek("="))
                return new ExpAssign(name, ParseAssign());
            // This rewinds so that a name starting an ordinary expression, like the a in "a + 1",
            // is read again by the operator layers.
            m_Pos = start;
            return ParseBinary(0);
        }

        /// <summary>
        /// 二元运算符,按优先级从低到高分层
        /// </summary>
        private static readonly string[][] BinaryTokens =
        {
            new[] { "||" }, new[] { "&&" }, new[] { "==", "!=" }, new[] { "<=", ">=", "<", ">" }, new[] { "+", "-" }, new[] { "*", "/", "%" }
        };

        /// <summary>
        /// These run parallel to BinaryTokens index by index. Within a layer, a longer token must
        /// come before its prefix, so "&lt;=" is tried before "&lt;".
        /// </summary>
        private static readonly ExpBinaryOperator[][] BinaryOperators =
        {
            new[] { ExpBinaryOperator.OR }, new[] { ExpBinaryOperator.AND }, new[] { ExpBinaryOperator.EQUAL, ExpBinaryOperator.NOTEQUAL },
            new[] { ExpBinaryOperator.LTE, ExpBinaryOperator.GTE, ExpBinaryOperator.LT, ExpBinaryOperator.GT },
            new[] { ExpBinaryOperator.PLUS, ExpBinaryOperator.MINUS }, new[] { ExpBinaryOperator.TIMES, ExpBinaryOperator.DIV, ExpBinaryOperator.MOD }
        };

        /// <summary>
        /// 解析一层左结合的二元运算
        /// </summary>
        private Exp ParseBinary(int level)
        {
            // Past the last layer (multiplicative) come the unary operators, so they bind tighter
            // than every binary one.
            if (level == BinaryTokens.Length)
                return ParseUnary();
            Exp left = ParseBinary(level + 1);
            for (int i = 0; i < BinaryTokens[level].Length; i++)
            {
                if (Accept(BinaryTokens[level][i]))
                {
                    left = new ExpBinary(BinaryOperators[level][i], left, ParseBinary(level + 1));
                    // Setting i to -1 restarts the scan at 0 after the loop increment, so the
                    // layer can take any of its operators again. This builds left-associative
                    // trees: "8 - 3 - 2" gives (8 - 3) - 2.
                    i = -1;
                }
            }
            return left;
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
                // Parentheses restart at the top layer, so an assignment may appear inside them.
                Exp inner = ParseAssign();
                if (!Accept(")"))
                    throw Error();
                return inner;
            }
            if (m_Pos < m_Text.Length && m_Text[m_Pos] == '"')
            {
                // A string ends at the next quote with no escape handling, so a string literal
                // cannot contain a quote. An unclosed string throws.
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
                // A fraction needs a digit after the dot, so "3.5" becomes a double. In "3." the
                // dot is left unread and is later reported as an error.
                if (m_Pos + 1 < m_Text.Length && m_Text[m_Pos] == '.' && char.IsDigit(m_Text[m_Pos + 1]))
                {
                    m_Pos++;
                    while (m_Pos < m_Text.Length && char.IsDigit(m_Text[m_Pos]))
                        m_Pos++;
                    return new ExpLiteralDouble(double.Parse(m_Text.Substring(start, m_Pos - start), CultureInfo.InvariantCulture));
                }
                // A digit run beyond the range of long makes long.Parse throw OverflowException
                // rather than InterpreterException.
                return new ExpLiteralInt(long.Parse(m_Text.Substring(start, m_Pos - start), CultureInfo.InvariantCulture));
            }
            string name = ReadName();
            // true and false become bool literals here, and any other name becomes a variable.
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
            // This returns null when no name starts at the current position, but any spaces
            // skipped before it stay consumed.
            return m_Pos > start ? m_Text.Substring(start, m_Pos - start) : null;
        }

        private bool Accept(string token)
        {
            SkipSpaces();
            // CompareOrdinal against a remainder shorter than the token returns non-zero, so a
            // token running past the end of the text is not matched.
            if (string.CompareOrdinal(m_Text, m_Pos, token, 0, token.Length) != 0)
                return false;
            m_Pos += token.Length;
            return true;
        }

        private bool Peek(string token)
        {
            // Unlike Accept, Peek skips no spaces, so only a character directly at m_Pos counts.
            return string.CompareOrdinal(m_Text, m_Pos, token, 0, token.Length) == 0;
        }

        private void SkipSpaces()
        {
            while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
                m_Pos++;
        }

        private InterpreterException Error()
        {
            // The message quotes the whole text and the rest from the failing position. For "(1"
            // that rest is empty.
            return new InterpreterException("表达式错误: " + m_Text + " 在 \"" + m_Text.Substring(m_Pos) + "\"");
        }
    }
}
