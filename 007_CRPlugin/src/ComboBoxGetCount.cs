/*
 * Counts the items in a combo box list: Process sends CB_GETCOUNT to the handle in the first
 * argument and stores the returned count in the variable named by the first out argument.
 * FirstOutput runs only after that store succeeds, and any exception is reported through
 * WriteError and makes Process return false.
 */
using System;
using Fendavo.Framework;
using SolsaRen;

namespace CR_Plugin
{
    /// <summary>
    /// ComboBoxGetCount语句
    /// </summary>
    public class ComboBoxGetCount : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // Inputs in the parentheses map in order to ParamValues, and arguments marked out
                // map to OutParamNames, which name the variables that Process writes.
                return
@"ComboBoxGetCount(窗口句柄值,out 个数);";
            }
        }

        /// <summary>
        /// 获取命令用来解析参数的表达式
        /// </summary>
        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// 影响外观的属性：获取插件名
        /// </summary>
        public override string PluginName
        {
            get
            {
                return "ComboBoxGetCount";
            }
        }

        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get
            {
                return "获取ComboBox下拉列表个数";
            }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            try
            {
                //获取ComboBox的下拉列表中的个数
                int count = Win32API.SendMessage((IntPtr)ParamValues[0].toInt(), Win32API.CB_GETCOUNT, 0, 0);
                // CB_GETCOUNT returns CB_ERR, which is -1, when it fails, so -1 here means the
                // count could not be read, while an empty list gives 0.
                Variables[OutParamNames[0]] = count;
                FirstOutput();
            }
            catch (Exception ex)
            {
                WriteError("获取ComboBox下拉列表个数出错:", ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查参数是否标识符
        /// </summary>
        /// <returns>检查通过，返回真；否则返回假。</returns>
        public override bool Check()
        {
            return true;
        }


        /// <summary>
        /// 影响外观的属性：显示配置窗口
        /// </summary>            
        /// <param name="InputElement">输入列表</param>
        /// <param name="m_CommandLine">当前语句</param>
        /// <returns>返回语句</returns>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        /// <summary>
        /// 强行停止子程序
        /// </summary>
        public override void StopChild()
        {
            return;
        }
    }
}
