/*
 * Defines the calculator's operator and expression-kind enums, a node contract whose value is a
 * string, and a visitor contract with one visit method per node kind. VisitorAcceptor lets a node
 * take a Visitor, so code that walks the tree can be added as a new visitor rather than as new
 * methods on every node.
 */
namespace Calc.AST
{
    // Define enums for operators
    /// <summary>
    /// define enums for binary operators
    /// </summary>
    public enum ExpBinaryOperator { PLUS, MINUS, TIMES, DIV, EQUAL, NOTEQUAL, LT, GT, LTE, GTE, MOD, CON, AND, OR, EXP };
    /// <summary>
    /// define enums for unary operators
    /// </summary>
    public enum ExpUnaryOperator { INC, DEC, NOT, POSITIVE, NEGATIVE };

    /// <summary>
    /// define enums for variable type
    /// </summary>
    public enum ExpType
    {
        /// <summary>
        /// Binary operation
        /// </summary>
        BINARY, 
        /// <summary>
        /// Unary operation
        /// </summary>
        UNARY, 
        /// <summary>
        /// Variable name
        /// </summary>
        VAR, 
        /// <summary>
        /// Variable type of double
        /// </summary>
        LITERAL_DOUBLE, 
        /// <summary>
        /// Variable type of bool
        /// </summary>
        LITERAL_BOOL, 
        /// <summary>
        /// Variable type of long(int64)
        /// </summary>
        LITERAL_INT, 
        /// <summary>
        /// Variable type of string
        /// </summary>
        LITERAL_STRING, 
        /// <summary>
        /// assignment operation
        /// </summary>
        ASSIGN
    }

    /// <summary>
    /// Abstract Syntax Tree interface
    /// </summary>
    public interface IExp
    {
        /// <summary>
        /// return the value of of Expression. If not value, return string.Empty
        /// </summary>
        string value { get;}
    }

    /// <summary>
    /// Interface for visitor pattern
    /// </summary>
    public interface Visitor
    {
        /// <summary>
        /// There is one method per node class, so adding a node kind means adding a method here,
        /// which every implementer must then provide.
        /// </summary>
        void visitExpAssign(ExpAssign exp);
        void visitExpBinary(ExpBinary exp);
        void visitExpUnary(ExpUnary exp);
        void visitExpVar(ExpVar exp);
        /// <summary>
        /// Literals get one method per value type, mirroring the LITERAL_* kinds in ExpType.
        /// </summary>
        void visitExpLiteralDouble(ExpLiteralDouble exp);
        void visitExpLiteralBool(ExpLiteralBool exp);
        void visitExpLiteralString(ExpLiteralString exp);
        void visitExpLiteralInt(ExpLiteralInt exp);
    }

    public interface VisitorAcceptor
    {
        /// <summary>
        /// Takes the visitor to call back and returns nothing, so any result has to be kept in the
        /// visitor's own state.
        /// </summary>
        void acceptVisitor(Visitor v);
    }
}
