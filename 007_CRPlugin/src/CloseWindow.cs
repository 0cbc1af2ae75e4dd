/*
 * Closes a window given its handle: Process casts the first argument to a handle and sends
 * WM_SYSCOMMAND with SC_CLOSE, which is the request the Close item of a window's system menu
 * makes. It then calls FirstOutput, or on any exception reports through WriteError and returns
 * false.
 */
using System;
using SolsaRen;
using Fendavo.Framework;

namespace CR_Plugin
{
    /// <summary>
    /// 关闭窗口
    /// </summary>

    public class CloseWindow : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // The single argument is the window handle given as a number, and the statement
                // has no out argument.
                return "CloseWindow(窗口句柄值);";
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
                return "CloseWindow";
            }
        }
        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get
            {
                return "关闭窗口语句";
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
                // SendMessage waits until the target window has handled the request, and its
                // result is not read, so a window that declines to close still counts as success.
                Win32API.SendMessage((IntPtr)ParamValues[0].toInt(), Win32API.WM_SYSCOMMAND, Win32API.SC_CLOSE, IntPtr.Zero);
                FirstOutput();
            }
            catch (Exception ex)
            {
                WriteError("关闭窗口时发生错误", ex.Message);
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
            // Parameters are not checked here, so a missing handle argument only appears as an
            // exception caught in Process.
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
