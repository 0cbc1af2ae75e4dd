/*
 * Wraps a 64-bit integer as an immutable interpreter value. unaryOperation and binaryOperation
 * never change the operand; each returns a new VarInt. Comparisons encode true as 1 and false as
 * 0, so their results feed straight into toBoolean. An operator outside the handled cases, or a
 * right operand that is not a VarInt, writes a debug message and returns null, so callers must
 * check for null. The lowercase to* methods are the interpreter's own conversions, the
 * IConvertible members delegate to Convert, and equality and hashing both rest on the wrapped
 * value.
 */
using System;
using System.Globalization;

using Calc.AST;

namespace Calc.Interpreter.Var
{
	[Serializable]
	public class VarInt : Variable, IConvertible, IEquatable<VarInt>
	{
		//--------------------------------
		//	Attributes
		//

		private readonly long val;


		//--------------------------------
		//	Public Methods
		//


		/// <summary>
		/// Constructor of VarInt
		/// </summary>
		/// <param name="val">
		/// an int value
		/// </param>
		public VarInt(long val) : base()
		{
			// The value is set only here and is readonly, so one instance can be shared among
			// expressions without being copied.
			this.val = val;
		}


		/// <summary>
		/// Returns the type of teh variable
		/// </summary>
		/// <returns>The type of the variable</returns>
		public VarType Type
		{
			get
			{
				return (VarType.INT);
			}
		}


		/// <summary>
		/// Performs an unary operation with this variable as operand.
		/// </summary>
		/// <param name="oper">
		/// One of the unary operators allowed.
		/// </param>
		/// <returns>
		/// The result of the operation.
		/// </returns>
		/// <seealso cref = "Variable"/>
		public Variable unaryOperation(ExpUnaryOperator oper)
		{
			switch(oper)
			{
			

				case ExpUnaryOperator.NEGATIVE:
					// Example: UnaryMinus on 5 yields a new VarInt of -5; UnaryPlus returns a
					// fresh instance with the same value rather than this.
					return (new VarInt(-val));

				case ExpUnaryOperator.POSITIVE:
					return (new VarInt(+val));

				default:
					System.Diagnostics.Debug.WriteLine("Operation not sopported.");
				
					// Any other unary operator yields null instead of throwing.
					return (null);
			}
		}


		/// <summary>
		/// Performs a binary operation with this variable as LHS.
		/// </summary>
		/// <param name="oper">
		/// One of the binary operators allowed.
		/// </param>
		/// <param name="rhs">
		/// The RHS operand.
		/// </param>
		/// <returns>
		/// The result of the operation.
		/// </returns>
		/// <seealso cref = "Variable"/>
		public Variable binaryOperation(ExpBinaryOperator oper, Variable rhs)
		{
			switch(oper)
			{

				case ExpBinaryOperator.PLUS:
					// Only a VarInt right operand is accepted; a VarString holding "2" is not
					// converted, so 1 + "2" yields null.
					if(rhs is VarInt)
						return (new VarInt(((VarInt)rhs).val + val));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");

						return(null);
					}

				// Operand order matters here: this instance is the left side, so 7 - 2 gives 5.
				case ExpBinaryOperator.MINUS:
					if(rhs is VarInt)
						return (new VarInt(val - ((VarInt)rhs).val));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");

						return(null);
					}

				case ExpBinaryOperator.TIMES:
					if(rhs is VarInt)
						return (new VarInt(((VarInt)rhs).val * val));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");

						return(null);
					}

				// Long division truncates toward zero, so 7 / 2 gives 3 and -7 / 2 gives -3; a
				// zero right operand throws DivideByZeroException rather than returning null.
				case ExpBinaryOperator.DIV:
					if(rhs is VarInt)
						return (new VarInt(val / ((VarInt)rhs).val));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");

						return(null);
					}

				// Comparisons return a VarInt, not a bool: 3 > 2 gives 1 and 2 > 3 gives 0.
				case ExpBinaryOperator.GT:
					if(rhs is VarInt)
						return (new VarInt(val > (((VarInt)rhs).val) ? 1 : 0));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");

						return(null);
					}

				case ExpBinaryOperator.LT:
					if(rhs is VarInt)
						return (new VarInt(val < (((VarInt)rhs).val) ? 1 : 0));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");
						
						return(null);
					}

				case ExpBinaryOperator.GTE:
					if(rhs is VarInt)
						return (new VarInt(val >= (((VarInt)rhs).val) ? 1 : 0));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");
						
						return(null);
					}

				case ExpBinaryOperator.LTE:
					if(rhs is VarInt)
						return (new VarInt(val <= (((VarInt)rhs).val) ? 1 : 0));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");
						
						return(null);
					}

				case ExpBinaryOperator.EQUAL:
					if(rhs is VarInt)
						return (new VarInt(val == (((VarInt)rhs).val) ? 1 : 0));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");
						
						return(null);
					}

				case ExpBinaryOperator.NOTEQUAL:
					if(rhs is VarInt)
						return (new VarInt(val != (((VarInt)rhs).val) ? 1 : 0));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarInt.");
						
						return(null);
					}

				default:
					System.Diagnostics.Debug.WriteLine("Operation not sopported.");

					return(null);
			}
		}
		  

  	    		
		/// <summary>
		/// Converts the current value to a double.
		/// </summary>
		/// <returns>
		/// The current value of this variable as a double.
		/// </returns>
		/// <seealso cref = "Variable"/>
		public double toDouble()
		{
			// The value is turned into its decimal text and parsed back with en-US rules as an
			// integer, so 42 becomes 42.0.
			CultureInfo ci = new CultureInfo("en-US");
			return(double.Parse(val.ToString(), NumberStyles.Integer, ci));
		}


		/// <summary>
		/// Converts the current value to an int.
		/// </summary>
		/// <returns>
		/// The current value of this variable as an int.
		/// </returns>
		/// <seealso cref = "Variable"/>
		public long toInt()
		{
			return(val);
		}


		/// <summary>
		/// Converts the current value to a boolean.
		/// </summary>
		/// <returns>
		/// The current value of this variable as a boolean.
		/// </returns>
		/// <seealso cref = "Variable"/>
		public bool toBoolean()
		{
			// Any nonzero value, negatives included, is true, which matches the 1 and 0 produced
			// by the comparison operators.
			return(val != 0); 
		}


		/// <summary>
		/// Converts the current value to a string.
		/// </summary>
		/// <returns>
		/// The current value of this variable as a string.
		/// </returns>
		/// <seealso cref = "Variable"/>
		public string toString()
		{
			return(val.ToString());     
		}


		/// <summary>
		/// Converts the value of this instance to its equivalent string representation.
		/// </summary>
		/// <returns>
		/// The string representation of the value of this instance.
		/// </returns>
		/// <seealso cref = "Variable"/>
		public override string ToString()
		{
			// Defers to toString so both spellings print the same digits.
			return (this.toString());
		}

		/// <summary>
		/// Returns the native value.
		/// </summary>
		/// <returns>The native value.</returns>
		/// <seealso cref = "Variable"/>
		public Object toObject()
		{ 
			// The value is boxed as the long it is stored as, so no digits are lost.
			return  val;
		}

		//--------------------------------
		//	Convertible interface
		//
		public TypeCode GetTypeCode()
		{
			// Reports Int32, although toObject boxes the value as a long.
			return TypeCode.Int32;
		}


		public bool ToBoolean(IFormatProvider provider)
		{
			// Convert.ToBoolean applies the same nonzero-is-true rule as toBoolean.
			return Convert.ToBoolean(val);
		}


		public byte ToByte(IFormatProvider provider)
		{
			// Narrowing conversions such as this one throw OverflowException when the value does
			// not fit; for example, 300 cannot become a byte.
			return Convert.ToByte(val);
		}


		public char ToChar(IFormatProvider provider)
		{
			return Convert.ToChar(val);
		}


		public DateTime ToDateTime(IFormatProvider provider)
		{
			return Convert.ToDateTime(val);
		}


		public decimal ToDecimal(IFormatProvider provider)
		{
			return Convert.ToDecimal(val);
		}


		public double ToDouble(IFormatProvider provider)
		{
			return Convert.ToDouble(val);
		}


		public short ToInt16(IFormatProvider provider)
		{
			return Convert.ToInt16(val);
		}


		public int ToInt32(IFormatProvider provider)
		{
			return Convert.ToInt32(val);
		}


		public long ToInt64(IFormatProvider provider)
		{
			return Convert.ToInt64(val);
		}


		public sbyte ToSByte(IFormatProvider provider)
		{
			return Convert.ToSByte(val);
		}


		public float ToSingle(IFormatProvider provider)
		{
			return Convert.ToSingle(val);
		}


		public string ToString(IFormatProvider provider)
		{
			return Convert.ToString(val);
		}
		
		
		public object ToType(Type conversionType, IFormatProvider provider)
		{
			// The target type decides the conversion; for example, typeof(string) gives the digit
			// text and typeof(int) gives an int.
			return Convert.ChangeType(val, conversionType);
		}


		public ushort ToUInt16(IFormatProvider provider)
		{
			return Convert.ToUInt16(val);
		}


		public uint ToUInt32(IFormatProvider provider)
		{
			return Convert.ToUInt32(val);
		}


		public ulong ToUInt64(IFormatProvider provider)
		{
			return Convert.ToUInt64(val);
		}

		
		//--------------------------------
		//	Object method
		//

		public override bool Equals(object obj)
		{
			if (obj is VarInt){
				// Any object that is not a VarInt, including null and a VarString with the same
				// digits, compares unequal.
				return Equals((VarInt)obj);
			}
			return false;
		}


		public override int GetHashCode()
		{
			// Hashing the wrapped long keeps equal instances in the same bucket, as dictionaries
			// and sets require.
			return val.GetHashCode();
		}


		//--------------------------------
		//	IEquatable<VarInt> interface
		//

		public bool Equals(VarInt other)
		{
			// Only the wrapped values are compared, so two separate instances holding 5 are equal.
			return other.val == this.val;
		}
	}
}
