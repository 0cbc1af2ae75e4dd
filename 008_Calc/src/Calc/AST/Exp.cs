/*
 * Abstract base for expression nodes: each node fixes its kind at construction and leaves
 * traversal to its subclass's acceptVisitor.
 */
using System;

namespace Calc.AST
{
	public abstract class Exp : VisitorAcceptor
	{
		//--------------------------------
		//	Abstract Methods
		//

		public abstract void acceptVisitor(Visitor v);


		//--------------------------------
		//	Attributes
		//

		private readonly ExpType _type;


		//--------------------------------
		//	Protected Methods
		//

		/// <summary>
		/// Constructor of Exp
		/// </summary>
		protected Exp(ExpType type) : base()
		{
			// The kind is stored once here in a readonly field, so Type never changes afterwards.
			_type = type;
		}


		//--------------------------------
		//	Public Methods
		//

		/// <summary>
		/// Returns the type of the expression
		/// </summary>
		/// <returns>The type of the expression</returns>
		public ExpType Type
		{
			get
			{
				return (_type);
			}
		}
	}
}
