using System;
using Calc.AST;

namespace Calc.Interpreter.Var
{
    /// <summary>
    /// Summary description for VarDouble.
    /// </summary>
    [Serializable]
    public class VarDouble : Variable, IConvertible, IEquatable<VarDouble>
    {
        /// <summary>
        /// Read-only, so operations return new objects and this one can be shared.
        /// </summary>
        private readonly double value;

        public VarDouble(double val)
        {
            this.value = val;
        }

        public VarType Type
        {
            get
            {
                return VarType.DOUBLE;
            }
        }
        public Variable unaryOperation(ExpUnaryOperator oper)
        {
            switch (oper)
            {
                case ExpUnaryOperator.POSITIVE:
                    // Returns this same instance, since its value can't change.
                    return this;
                case ExpUnaryOperator.NEGATIVE:
                    return new VarDouble(-value);
            }
            throw new InterpreterException(
                "Illegal unary operation " + oper + " for VarDouble"
                );
        }
        public Variable binaryOperation(ExpBinaryOperator oper, Variable rhs)
        {
            switch (oper)
            {
                case ExpBinaryOperator.PLUS:
                    return new VarDouble(value + rhs.toDouble());
                case ExpBinaryOperator.MINUS:
                    return new VarDouble(value - rhs.toDouble());
                case ExpBinaryOperator.TIMES:
                    return new VarDouble(value * rhs.toDouble());
                case ExpBinaryOperator.DIV:
                {
                    // Only a divisor equal to 0.0 is rejected, and -0.0 counts as equal to it. A
                    // tiny nonzero divisor such as 1e-320 still divides and can give infinity.
                    double q = rhs.toDouble();
                    if (q == 0.0)
                    {
                        throw new InterpreterException("Division by zero");
                    }
                    return new VarDouble(value / q);
                }
                case ExpBinaryOperator.EQUAL:
                    // Uses exact double equality, so 0.1 plus 0.2 Equ 0.3 gives false, because the
                    // sum is 0.30000000000000004.
                    return new VarBool(value == rhs.toDouble());
                case ExpBinaryOperator.NOTEQUAL:
                    return new VarBool(value != rhs.toDouble());
                case ExpBinaryOperator.LT:
                    return new VarBool(value < rhs.toDouble());
                case ExpBinaryOperator.GT:
                    return new VarBool(value > rhs.toDouble());
                case ExpBinaryOperator.LTE:
                    return new VarBool(value <= rhs.toDouble());
                case ExpBinaryOperator.GTE:
                    return new VarBool(value >= rhs.toDouble());

                case ExpBinaryOperator.MOD:
                {
                    double q = rhs.toDouble();
                    if (q == 0.0)
                    {
                        throw new InterpreterException("Mod by zero");
                    }
                    // The remainder takes the sign of the left operand: 7.5 Mod 2 gives 1.5 and
                    // -5 Mod 3 gives -2.
                    return new VarDouble(value % q);
                }
                case ExpBinaryOperator.EXP:
                    // Zero is not checked here: 0 Exp -1 gives infinity, and a negative base with
                    // a fractional exponent, like -8 Exp 0.5, gives NaN.
                    return new VarDouble(Math.Pow(value, rhs.toDouble()));
            }
            throw new InterpreterException("Illegal binary operation " + oper + " " + rhs + " for VarDouble");
        }
        public double toDouble() { return value; }
        /// <summary>
        /// The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2, unlike the rounding in
        /// ToInt32 and ToInt64.
        /// </summary>
        public long toInt() { return (long) (value); }
        /// <summary>
        /// NaN is not equal to 0.0, so a NaN value counts as true.
        /// </summary>
        public bool toBoolean() { return value != 0.0; }
        /// <summary>
        /// Formats with the current culture, so 2.5 may print as "2,5" in cultures with a comma
        /// decimal separator.
        /// </summary>
        public string toString() { return "" + value; }
        public object toObject() { return value; }
        public override string ToString()
        {
            return value.ToString();
        }

        #region IConvertible Members

        public TypeCode GetTypeCode()
        {
            return TypeCode.Double;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            // Any nonzero value, NaN included, converts to true.
            return Convert.ToBoolean(value);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(value);
        }

        public char ToChar(IFormatProvider provider)
        {
            // Goes through Int16, so 65.6 rounds to 66, which is the character 'B'. Values outside
            // the short range throw OverflowException.
            return (char)Convert.ToInt16(value);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InterpreterException("Cannot convert Double to DateTime");
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(value);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return value;
        }

        public short ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(value);
        }

        public int ToInt32(IFormatProvider provider)
        {
            // Rounds ties to even: 2.5 gives 2 and 3.5 gives 4.
            return Convert.ToInt32(value);
        }

        public long ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(value);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(value);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(value);
        }

        public string ToString(IFormatProvider provider)
        {
            // Formats with the current culture, like toString.
            return Convert.ToString(value);
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Throws for every target type, double included.
            throw new InterpreterException("Invalid conversion from Double to " + conversionType.Name);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(value);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(value);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(value);
        }

        #endregion

        #region IEquatable<VarDouble> Members

        /// <summary>
        /// Only another VarDouble can compare equal, by value.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is VarDouble == false)
            {
                return false;
            }

            return Equals((VarDouble) obj);
        }

        /// <summary>
        /// Combines the double's own hash with the hashes of the type's full name plus "(" and of
        /// ")".
        /// </summary>
        public override int GetHashCode()
        {
            return (this.GetType().FullName + "(").GetHashCode() ^ this.value.GetHashCode() ^ ")".GetHashCode();
        }

        /// <summary>
        /// Uses ==, so a value holding NaN equals nothing, not even itself.
        /// </summary>
        public bool Equals(VarDouble other)
        {
            return this.value == other.value;
        }

        #endregion
    }
}
