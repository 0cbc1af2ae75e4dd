/*
 * Gathers the pieces for analysing console parameter strings. It is a Visitor over the Calc
 * expression tree, with one callback for each kind of node. It also holds a per-instance Variable
 * store, a public CRVariable for the previous run's output, and a parameter-list cache keyed by
 * string that is static and so shared by every instance. The Analyze family hands results back
 * through out arrays, split into input values or names, output names and target objects.
 * storeVariable and getVariable are the name-keyed entry points for variables.
 */
using Calc;
using Calc.AST;
using Calc.Interpreter;
using Calc.Interpreter.Var;
using Calc.Parser;
using System.Collections.Concurrent;
using System.Collections.Generic;


namespace SolsaRen
{
    /// <summary>
    /// lm_Vars and Input belong to each object, while m_ParamsList is one dictionary for the whole
    /// AppDomain. Two analysers on different threads therefore share only that cache.
    /// </summary>
    public class AnalyzeParams : Visitor
    {
        /// <summary>
        /// 在输入中定义的变量
        /// </summary>
        private Dictionary<string, Variable> lm_Vars = new Dictionary<string, Variable>();

        /// <summary>
        /// 上次运算后输出
        /// </summary>
        public CRVariable Input;

        /// <summary>
        /// [静态只读]参数列表
        /// </summary>
        private static readonly ConcurrentDictionary<string, ParamsList> m_ParamsList;

        /// <summary>
        /// The runtime runs this once, thread-safely, before the first use of the type's static
        /// members or its first instance. As a result, m_ParamsList is never seen as null, even
        /// when several script threads create analysers at the same moment.
        /// </summary>
        static AnalyzeParams()
        {
            // A ConcurrentDictionary lets those threads add and read entries without extra locking
            // around the shared cache.
            m_ParamsList = new ConcurrentDictionary<string, ParamsList>();
        }
        /// <summary>
        /// 获取参数列表的值
        /// </summary>
        public static object GetValue(object _InValue)
        {
            return null;
        }

        /// <summary>
        /// 分析参数，只返回参数名
        /// </summary>
        /// <param name="m_ParamsString">参数字符串</param>
        /// <param name="m_InParamNames">返回输入值列表</param>
        /// <param name="m_OutParamNames">返回输出值列表</param>
        /// <param name="m_ObjNameParams">返回操作对象列表</param>
        public void AnalyzeOnlyParamNames(string m_ParamsString, out string[] m_InParamNames, out string[] m_OutParamNames, out string[] m_ObjNameParams)
        {
            m_InParamNames = null;
            m_OutParamNames = null;
            m_ObjNameParams = null;
        }

        /// <summary>
        /// 分析参数，包括参数值
        /// </summary>
        /// <param name="m_ParamsString">参数字符串</param>
        /// <param name="m_InParamNames">返回输入值列表</param>
        /// <param name="m_OutParamNames">返回输出值列表</param>
        /// <param name="m_ObjNameParams">返回操作对象列表</param>
        public void AnalyzeParamNames(string m_ParamsString, out string[] m_InParamNames, out string[] m_OutParamNames, out string[] m_ObjNameParams)
        {
            m_InParamNames = null;
            m_OutParamNames = null;
            m_ObjNameParams = null;
        }

        /// <summary>
        /// 分析参数
        /// </summary>
        /// <param name="m_ParamsString">参数字符串</param>
        /// <param name="m_InParams">返回输入值列表</param>
        /// <param name="m_OutParams">返回输出值列表</param>
        /// <param name="m_ObjParams">返回操作对象列表</param>
        public void Analyze(string m_ParamsString, out Variable[] m_InParams, out string[] m_OutParams, out string[] m_ObjParams)
        {
            m_InParams = null;
            m_OutParams = null;
            m_ObjParams = null;
        }

        /// <summary>
        /// 分析参数名，仅返回变量名
        /// </summary>
        /// <param name="m_ParamsString">参数字符串</param>
        public string AnalyzeForVarName(string m_ParamsString)
        {
            return null;
        }

        /// <summary>
        /// 分析参数，如果为新循环，且不是赋值，b参数个数由第一个变量范围决定
        /// </summary>
        /// <param name="m_ParamsString">参数字符串</param>
        /// <param name="m_CirculationIsNewStart">循环是否为新开始</param>
        /// <param name="m_InParams">返回输入值列表</param>
        /// <param name="m_OutParams">返回输出值列表</param>
        /// <param name="m_ObjParams">返回操作对象列表</param>
        public void AnalyzeFor(string m_ParamsString, bool m_CirculationIsNewStart, out Variable[] m_InParams, out string[] m_OutParams, out string[] m_ObjParams)
        {
            m_InParams = null;
            m_OutParams = null;
            m_ObjParams = null;
        }

        /// <summary>
        /// 分析参数，不进行参数预验证
        /// </summary>
        /// <param name="m_ParamsString">参数字符串</param>
        /// <param name="m_InParams">返回输入值列表</param>
        /// <param name="m_OutParams">返回输出值列表</param>
        public void Analyze(string m_ParamsString, out Variable[] m_InParams, out string[] m_OutParams)
        {
            m_InParams = null;
            m_OutParams = null;
        }

        /// <summary>
        /// Assignment, binary, unary and variable nodes each get their own callback, as do the four
        /// literal kinds (double, bool, string and int), matching the node types in
        /// Calc.Parser.Expressions.
        /// </summary>
        public void visitExpAssign(ExpAssign exp)
        {

        }

        /// <summary>
        /// 存储变量
        /// </summary>
        public void storeVariable(string name, Variable val)
        {
        }

        /// <summary>
        /// 获取变量
        /// </summary>
        public Variable getVariable(string name)
        {
            return null;
        }

        public void visitExpBinary(ExpBinary exp)
        {

        }

        public void visitExpUnary(ExpUnary exp)
        {

        }

        public void visitExpVar(ExpVar exp)
        {

        }

        public void visitExpLiteralDouble(ExpLiteralDouble exp)
        {

        }

        public void visitExpLiteralBool(ExpLiteralBool exp)
        {

        }

        public void visitExpLiteralString(ExpLiteralString exp)
        {

        }

        public void visitExpLiteralInt(ExpLiteralInt exp)
        {

        }

    }

}
