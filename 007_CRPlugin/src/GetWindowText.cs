/*
 * Reads the text of a window: Process sends WM_GETTEXT to the handle from the first argument with
 * a 2480-character StringBuilder, stores the text in the first out variable and calls FirstOutput.
 * An optional second argument is converted to an int, and any exception, including a failed
 * conversion, is reported through WriteError and makes Process return false.
 */
using System;
using System.Text;
using Fendavo.Framework;
using System.Windows.Forms;
using SolsaRen;

namespace CR_Plugin
{
    /// <summary>
    /// 获取窗口文字
    /// </summary>
    public class GetWindowText : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // The method argument is optional, and the text goes to the out variable.
                return 
@"GetWindowText(窗口句柄值[,方式],out 文字);";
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
            get { return "GetWindowText"; }
        }

        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "获取窗口文字"; }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            try
            {
                IntPtr hwnd = (IntPtr)ParamValues[0].toInt();
                int type = 0;
                if (ParamValues.Length > 1)
                {
                    type = Convert.ToInt32(ParamValues[1]);
                }

                // The buffer capacity and the size passed as wParam are both 2480, so the window
                // never writes past the builder; that size includes the terminating null, which
                // leaves at most 2479 characters and cuts off longer text.
                StringBuilder sb = new StringBuilder(2480);
                // For a window in another process, SendMessage waits until that window's thread
                // handles the message.
                Win32API.SendMessage(hwnd, Win32API.WM_GETTEXT, 2480, sb);
                Variables[OutParamNames[0]] = sb.ToString();
                FirstOutput();
            }
            catch (Exception ex)
            {
                WriteError("获取窗口文字出错:", ex.Message);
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
        /// 停止子程序
        /// </summary>
        public override void StopChild()
        {
            return;
        }
    }
}
