/*
 * Wraps a string as an immutable interpreter value. Its only operators are concatenation with
 * another VarString and equality tests. The equality tests return a VarInt of 1 or 0, so string
 * comparisons share the integer truth convention. Any other operator, and any right operand that
 * is not a VarString, yields null after a debug message. Numeric conversions parse the text and
 * throw when it is not a number, while toString and toObject hand back the stored string
 * unchanged.
 */
using System;
using System.Globalization;

using Calc.AST;

namespace Calc.Interpreter.Var
{

	[Serializable]
	public class VarString : Variable, IConvertible, IEquatable<VarString>
	{
		//--------------------------------
		//	Attributes
		//

		private readonly string val;


		//--------------------------------
		//	Public Methods
		//

		/// <summary>
		/// Constructor of VarString
		/// </summary>
		public VarString(string val) : base()
		{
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
				return (VarType.STRING);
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
			// No unary operator applies to text, so every case, unary minus included, falls to the
			// default and yields null.
			switch(oper)
			{
				default:
					System.Diagnostics.Debug.WriteLine("Operation not sopported.");
				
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
				{
					// Concatenation puts this value first: "ab" + "cd" gives "abcd". A VarInt
					// right operand is not converted, so "a" + 1 yields null.
					if(rhs is VarString)
						return (new VarString(val + ((VarString)rhs).toString()));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarString.");

						return(null);
					}
				}

				case ExpBinaryOperator.EQUAL:
					// String == compares contents ordinally, so two separate instances holding
					// "abc" give 1, and "abc" against "ABC" gives 0.
					if(rhs is VarString)
						return (new VarInt(val == (((VarString)rhs).val) ? 1 : 0));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarString.");
						
						return(null);
					}

				case ExpBinaryOperator.NOTEQUAL:
					if(rhs is VarString)
						return (new VarInt(val != (((VarString)rhs).val) ? 1 : 0));
					else
					{
						System.Diagnostics.Debug.WriteLine("RHS is not VarString.");
						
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
			// Parsing with en-US and NumberStyles.Float makes the dot the decimal separator
			// whatever the machine culture. So "1.5" gives 1.5 and "1e3" gives 1000, while "abc"
			// throws FormatException.
			CultureInfo ci = new CultureInfo("en-US");
			return(double.Parse(val.ToString(), NumberStyles.Float, ci));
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
			// long.Parse accepts only integer text: "42" gives 42, but "1.5" or "" throws
			// FormatException.
			return(long.Parse(val));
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
			// Truthiness goes through toInt, so "0" is false and "7" is true. Non-numeric text
			// such as "true" throws rather than returning false.
			return(toInt() != 0); 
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
			return(val);     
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
			return (this.toString());
		}

		/// <summary>
		/// Returns the native value.
		/// </summary>
		/// <returns>The native value.</returns>
		/// <seealso cref = "Variable"/>
		public Object toObject()
		{ 
			// Unlike VarInt, which boxes a number, this returns the stored string itself.
			return val;
		}

		//--------------------------------
		//	Convertible interface
		//
		public TypeCode GetTypeCode()
		{
			return TypeCode.String;
		}


		public bool ToBoolean(IFormatProvider provider)
		{
			// Convert.ToBoolean parses the words True or False in any case, so it differs from
			// toBoolean: "true" converts here, but "1" throws FormatException.
			return Convert.ToBoolean(val, provider);
		}


		public byte ToByte(IFormatProvider provider)
		{
			return Convert.ToByte(val, provider);
		}


		public char ToChar(IFormatProvider provider)
		{
			// Convert.ToChar succeeds only for a string of exactly one character.
			return Convert.ToChar(val, provider);
		}


		public DateTime ToDateTime(IFormatProvider provider)
		{
			return Convert.ToDateTime(val, provider);
		}


		public decimal ToDecimal(IFormatProvider provider)
		{
			return Convert.ToDecimal(val, provider);
		}


		public double ToDouble(IFormatProvider provider)
		{
			return Convert.ToDouble(val, provider);
		}


		public short ToInt16(IFormatProvider provider)
		{
			return Convert.ToInt16(val, provider);
		}


		public int ToInt32(IFormatProvider provider)
		{
			return Convert.ToInt32(val, provider);
		}


		public long ToInt64(IFormatProvider provider)
		{
			return Convert.ToInt64(val, provider);
		}


		public sbyte ToSByte(IFormatProvider provider)
		{
			return Convert.ToSByte(val, provider);
		}


		public float ToSingle(IFormatProvider provider)
		{
			return Convert.ToSingle(val, provider);
		}


		public string ToString(IFormatProvider provider)
		{
			return Convert.ToString(val, provider);
		}
		
		
		public object ToType(Type conversionType, IFormatProvider provider)
		{
			return Convert.ChangeType(val, conversionType, provider);
		}


		public ushort ToUInt16(IFormatProvider provider)
		{
			return Convert.ToUInt16(val, provider);
		}


		public uint ToUInt32(IFormatProvider provider)
		{
			return Convert.ToUInt32(val, provider);
		}


		public ulong ToUInt64(IFormatProvider provider)
		{
			return Convert.ToUInt64(val, provider);
		}


		//--------------------------------
		//	Object method
		//

		public override bool Equals(object obj)
		{
			if (obj is VarString){
				return Equals((VarString)obj);
			}
			return false;
		}


		public override int GetHashCode()
		{
			// Hashing the string keeps equal instances in the same bucket, consistent with Equals.
			return val.GetHashCode();
		}


		//--------------------------------
		//	IEquatable<VarString> interface
		//

		public bool Equals(VarString other)
		{
			return other.val == this.val;
		}
	}
}
