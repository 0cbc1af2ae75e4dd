/*
 * Wraps a boolean as an interpreter value that supports Not, And, Or, equality and inequality.
 * Each operation returns a new VarBool, and any other operator throws InterpreterException. The
 * right operand is always read through its toBoolean, so a VarBool can be combined with any
 * Variable. IConvertible maps true to 1 and false to 0 for numeric targets. Equality holds against
 * another VarBool of the same value.
 */
using System;
using Calc.AST;

namespace Calc.Interpreter.Var
{
    /// <summary>
    /// Summary description for VarBool.
    /// </summary>
    [Serializable]
    public class VarBool : Variable, IConvertible, IEquatable<VarBool>
    {
        /// <summary>
        /// Read-only, so every operation builds a new VarBool instead of changing this one.
        /// </summary>
        private readonly bool value;

        public VarBool(bool val)
        {
            this.value  =  val;
        }

        public VarType Type
        {
            get
            {
                return VarType.BOOL;
            }
        }
        public Variable unaryOperation(ExpUnaryOperator oper)
        {
            switch (oper)
            {
                case ExpUnaryOperator.NOT:
                    return new VarBool(!value);

            }
            throw new InterpreterException(
                                 "Illegal unary operation " + oper + " for VarBool");
        }
        public Variable binaryOperation(ExpBinaryOperator oper,
                                        Variable rhs)
        {
            switch (oper)
            {
                case ExpBinaryOperator.AND:
                    // The right operand arrives already computed, so && only skips its toBoolean
                    // call; e.g. false And a VarDouble 2.5 gives false without reading it.
                    return new VarBool(value && rhs.toBoolean());
                case ExpBinaryOperator.OR:
                    return new VarBool(value || rhs.toBoolean());
                case ExpBinaryOperator.EQUAL:
                    // Compares truth values, so true Equ a VarDouble 3.0 gives true because 3.0 is
                    // nonzero.
                    return new VarBool(value == rhs.toBoolean());
                case ExpBinaryOperator.NOTEQUAL:
                    return new VarBool(value != rhs.toBoolean());
            }
            // The message includes the right operand through its ToString.
            throw new InterpreterException("Illegal binary operation " + oper + " " + rhs + " for VarBool");
        }
        /// <summary>
        /// The numeric reads give 1 for true and 0 for false, as the IConvertible members do, so
        /// 5.0 Add true gives 6.0.
        /// </summary>
        public double toDouble() { return value ? 1.0 : 0.0; }
        public long toInt() { return value ? 1L : 0L; }
        public bool toBoolean() { return value; }
        public string toString() { return "" + value; }
        public object toObject() { return value; }
        /// <summary>
        /// Adds a leading space, so true prints as " True", while toString and
        /// ToString(IFormatProvider) give "True".
        /// </summary>
        public override string ToString()
        {
            return " " +
                (value ? "True" : "False");
        }

        #region IConvertible Members

        public TypeCode GetTypeCode()
        {
            return TypeCode.Boolean;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return value;
        }

        public byte ToByte(IFormatProvider provider)
        {
            // Convert.ToByte on a bool gives 1 or 0.
            return Convert.ToByte(value);
        }

        public char ToChar(IFormatProvider provider)
        {
            // Convert.ToChar on a bool throws InvalidCastException for either value.
            return Convert.ToChar(value);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            // Throws the interpreter's own exception rather than InvalidCastException.
            throw new InterpreterException("Cannot convert Boolean to DateTime");
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            // Like the other numeric targets, true gives 1 and false gives 0.
            return Convert.ToDecimal(value ? 1 : 0);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(value ? 1 : 0);
        }

        public short ToInt16(IFormatProvider provider)
        {
            return (short)(value ? 1 : 0);
        }

        public int ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(value ? 1 : 0);
        }

        public long ToInt64(IFormatProvider provider)
        {
            return value ? 1 : 0;
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(value ? 1 : 0);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(value ? 1 : 0);
        }

        public string ToString(IFormatProvider provider)
        {
            return value ? bool.TrueString : bool.FalseString;   // "" + is Evil!
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Throws for every target type, bool included.
            throw new InterpreterException("Invalid conversion from Boolean to " + conversionType.Name);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(value ? 1 : 0);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(value ? 1 : 0);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(value ? 1 : 0);
        }

        #endregion

        #region IEquatable<VarBool> Members

        /// <summary>
        /// Only another VarBool can compare equal, by value; an object of any other type gives
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is VarBool == false){
                return false;
            }

            return Equals((VarBool) obj);
        }

        /// <summary>
        /// Combines the hash of 1 or 0 by XOR with the hashes of the type's full name plus "(" and
        /// of ")", so equal values give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.GetType().FullName+"(").GetHashCode() ^ (value ? 1 : 0).GetHashCode() ^ ")".GetHashCode();
        }

        /// <summary>
        /// Compares the stored booleans only.
        /// </summary>
        public bool Equals(VarBool other)
        {
            return this.value == other.value;
        }

        #endregion
    }
}
