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
using System.Collections;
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
            if (_InValue == null || _InValue is Variable)
                return _InValue;
            if (_InValue is string)
                return new VarString((string)_InValue);
            if (_InValue is bool)
                return new VarBool((bool)_InValue);
            if (_InValue is double || _InValue is float || _InValue is decimal)
                return new VarDouble(System.Convert.ToDouble(_InValue));
            if (_InValue is long || _InValue is int || _InValue is short || _InValue is byte || _InValue is uint || _InValue is ushort || _InValue is sbyte)
                return new VarInt(System.Convert.ToInt64(_InValue));
            return new VarString(_InValue.ToString());
        }

        /// <summary>
        /// 最近一次计算的结果
        /// </summary>
        private Variable m_Result;

        /// <summary>
        /// 取得参数字符串的解析结果(缓存的副本)
        /// </summary>
        private static ParamsList GetParamsList(string m_ParamsString)
        {
            return m_ParamsList.GetOrAdd(m_ParamsString ?? string.Empty, ParseParamsList).Clone();
        }

        /// <summary>
        /// 在顶层逗号处分开参数,分成输入表达式,输出名和对象名
        /// </summary>
        private static ParamsList ParseParamsList(string m_ParamsString)
        {
            ParamsList m_List = new ParamsList { InParamsList = new ArrayList(), OutParamsList = new ArrayList(), ObjParamsList = new ArrayList() };
            int m_Depth = 0, m_Start = 0;
            bool m_InString = false;
            if (m_ParamsString.Trim().Length == 0)
                return m_List;
            for (int i = 0; i <= m_ParamsString.Length; i++)
            {
                char c = i < m_ParamsString.Length ? m_ParamsString[i] : ',';
                if (c == '"')
                    m_InString = !m_InString;
                else if (!m_InString && c == '(')
                    m_Depth++;
                else if (!m_InString && c == ')')
                    m_Depth--;
                else if (!m_InString && m_Depth == 0 && c == ',')
                {
                    string m_Param = m_ParamsString.Substring(m_Start, i - m_Start).Trim();
                    m_Start = i + 1;
                    if (m_Param.StartsWith("out ") || m_Param.StartsWith("输出到 "))
                        m_List.OutParamsList.Add(m_Param.Substring(4).Trim());
                    else if (m_Param.StartsWith("obj "))
                        m_List.ObjParamsList.Add(m_Param.Substring(4).Trim());
                    else
                        m_List.InParamsList.Add(ExpParser.Parse(m_Param));
                }
            }
            return m_List;
        }

        /// <summary>
        /// 计算一个表达式
        /// </summary>
        private Variable Evaluate(Exp exp)
        {
            exp.acceptVisitor(this);
            return m_Result;
        }

        /// <summary>
        /// 计算参数列表中的所有输入表达式
        /// </summary>
        private Variable[] Evaluate(ParamsList m_List)
        {
            Variable[] m_Values = new Variable[m_List.InParamsList.Count];
            for (int i = 0; i < m_Values.Length; i++)
                m_Values[i] = Evaluate((Exp)m_List.InParamsList[i]);
            return m_Values;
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
            ParamsList m_List = GetParamsList(m_ParamsString);
            m_InParams = Evaluate(m_List);
            m_OutParams = (string[])m_List.OutParamsList.ToArray(typeof(string));
            m_ObjParams = (string[])m_List.ObjParamsList.ToArray(typeof(string));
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
            string[] m_ObjParams;
            Analyze(m_ParamsString, out m_InParams, out m_OutParams, out m_ObjParams);
        }

        /// <summary>
        /// Assignment, binary, unary and variable nodes each get their own callback, as do the four
        /// literal kinds (double, bool, string and int), matching the node types in
        /// Calc.AST.
        /// </summary>
        public void visitExpAssign(ExpAssign exp)
        {
            storeVariable(exp.Name, Evaluate(exp.Exp));
        }

        /// <summary>
        /// 存储变量
        /// </summary>
        public void storeVariable(string name, Variable val)
        {
            lm_Vars[name] = val;
            m_Result = val;
        }

        /// <summary>
        /// 获取变量
        /// </summary>
        public Variable getVariable(string name)
        {
            if (lm_Vars.ContainsKey(name))
                return lm_Vars[name];
            if (Input != null && Input.ContainsKey(name))
                return (Variable)GetValue(Input[name]);
            throw new NoVariableException { VariableName = name };
        }

        public void visitExpBinary(ExpBinary exp)
        {
            Variable m_Left = Evaluate(exp.Left);
            Variable m_Right = Evaluate(exp.Right);
            // 整数与小数运算时按小数计算
            if (m_Left is VarInt && m_Right is VarDouble)
                m_Left = new VarDouble(m_Left.toDouble());
            else if (m_Left is VarDouble && m_Right is VarInt)
                m_Right = new VarDouble(m_Right.toDouble());
            // 与、或按真假计算, 比较的结果1和0也可以连起来
            if (exp.Operator == ExpBinaryOperator.AND || exp.Operator == ExpBinaryOperator.OR)
                m_Left = new VarBool(m_Left.toBoolean());
            m_Result = m_Left.binaryOperation(exp.Operator, m_Right);
            if (m_Result == null)
                throw new InterpreterException("不能计算 " + m_Left.Type + " " + exp.Operator + " " + m_Right.Type);
        }

        public void visitExpUnary(ExpUnary exp)
        {
            Variable m_Value = Evaluate(exp.Exp);
            if (exp.Operator == ExpUnaryOperator.NOT)
                m_Value = new VarBool(m_Value.toBoolean());
            m_Result = m_Value.unaryOperation(exp.Operator);
            if (m_Result == null)
                throw new InterpreterException("不能计算 " + exp.Operator + " " + m_Value.Type);
        }

        public void visitExpVar(ExpVar exp)
        {
            m_Result = getVariable(exp.Name);
        }

        public void visitExpLiteralDouble(ExpLiteralDouble exp)
        {
            m_Result = new VarDouble(exp.Value);
        }

        public void visitExpLiteralBool(ExpLiteralBool exp)
        {
            m_Result = new VarBool(exp.Value);
        }

        public void visitExpLiteralString(ExpLiteralString exp)
        {
            m_Result = new VarString(exp.Value);
        }

        public void visitExpLiteralInt(ExpLiteralInt exp)
        {
            m_Result = new VarInt(exp.Value);
        }

    }

}
