/*
 * Holds the settings for one console command as plain public string fields: a series value, a
 * name, the input and output variable text, the target object, a tip and an introduction. Every
 * field starts out null, and nothing checks or links the fields, so callers fill and read them
 * directly. The public fields and the public parameterless constructor are the shape that
 * XmlSerializer can read and write.
 */
using System;
using Calc.Interpreter.Var;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using CrazyRobotTools;
using Calc;
using Calc.AST;
using Calc.Interpreter;
using Calc.Parser;


namespace SolsaRen
{
    /// <summary>
    /// 控制台配置输入项
    /// </summary>
    public class CRInputConfig
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string Series;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 输入变量
        /// </summary>
        public string Input;
        /// <summary>
        /// 输出变量
        /// </summary>
        public string Output;
        /// <summary>
        /// 对象
        /// </summary>
        public string Object;

        /// <summary>
        /// Short hint text and a longer description. Like the other fields, they have no length or
        /// format rule and stay null until set.
        /// </summary>
        public string Tip;
        public string Intro;

        /// <summary>
        /// CRInputConfig
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CRInputConfig()
        {
        }
    }
}
