/*
 * Tells whether a window is disabled: Process reads the window's style with GetWindowLongA and
 * GWL_STYLE, tests the WS_DISABLED bit and writes true or false into the first out variable, then
 * calls FirstOutput. Any exception is reported through WriteError and makes Process return false.
 */
using System;
using System.Text;
using Fendavo.Framework;
using SolsaRen;
using System.Windows.Forms;

namespace CR_Plugin
{
    /// <summary>
    /// 判断窗口状态是否无效
    /// </summary>
    public class IsWindowDisabled : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // The out variable receives true when the window does not accept input.
                return 
@"IsWindowDisabled(窗口句柄值,out 是否无效);";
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
                return "IsWindowDisabled";
            }
        }

        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get
            {
                return "获取窗口状态是否无效";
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
                IntPtr m_Handle = (IntPtr)ParamValues[0].toInt();

                // GetWindowLong returns 0 for a handle it cannot read, and a style of 0 has no
                // WS_DISABLED bit, so an invalid handle is reported as not disabled.
                Int32 m_Style = Win32API.GetWindowLongA(m_Handle, Win32API.GWL_STYLE);
                //无效
                if ((Win32API.WS_DISABLED & m_Style) == Win32API.WS_DISABLED)
                {
                    // The mask keeps only the WS_DISABLED bit, so other style bits such as
                    // WS_VISIBLE do not affect the answer; a visible but disabled button gives
                    // true.
                    Variables[OutParamNames[0]] = true;
                }
                else
                {
                    Variables[OutParamNames[0]] = false;
                }
                FirstOutput();
            }
            catch (Exception ex)
            {
                WriteError("获取窗口状态是否无效出错:", ex.Message);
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
