/*
 * Finds a child window of a given parent and stores its handle as a number. Process builds the
 * childAfter handle from the optional fourth argument and passes the class name from the second
 * argument. It passes either the title from the third argument or a null title, then writes the
 * handle that FindWindowEx returns into the first out variable as a long. Any exception is
 * reported through WriteError and makes Process return false, and FirstOutput runs only after the
 * store.
 */
using System;
using SolsaRen;
using Fendavo.Framework;

namespace CR_Plugin
{
    /// <summary>
    /// FindWindowEx
    /// </summary>

    public class FindWindowEx : CRPlugin
    {


        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // The title and the start handle are optional, and the out argument follows the
                // last input given.
                return 
@"FindWindowEx(父窗口句柄值,子窗口类名[,窗口标题名[,起始句柄]],out 子窗口句柄);";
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
            get { return "FindWindowEx"; }
        }
        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "查找父窗口的子窗口语句"; }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            try
            {
                // A zero childAfter starts the search at the first child, while a handle found
                // earlier continues the search after it, which lets a script step through several
                // children of one class.
                IntPtr childAfter = IntPtr.Zero;
                if (ParamValues.Length > 3)
                {
                    childAfter = (IntPtr)ParamValues[3].toInt();
                }
                IntPtr childWindow;
                if (ParamValues.Length > 2)
                {
                    // An empty title is passed as a null pointer, which makes FindWindowEx match
                    // any title instead of only windows whose title is empty.
                    if (ParamValues[2].toString() == string.Empty)
                    {
                        childWindow = Win32API.FindWindowEx((IntPtr)ParamValues[0].toInt(), childAfter, ParamValues[1].toString(), IntPtr.Zero);
                    }
                    else
                    {
                        childWindow = Win32API.FindWindowEx((IntPtr)ParamValues[0].toInt(), childAfter, ParamValues[1].toString(), ParamValues[2].toString());
                    }
                }
                else
                {
                    childWindow = Win32API.FindWindowEx((IntPtr)ParamValues[0].toInt(), childAfter, ParamValues[1].toString(), IntPtr.Zero);

                }
                // When nothing matches, FindWindowEx returns zero, so the out variable holds 0 and
                // no error is reported.
                Variables[OutParamNames[0]] = childWindow.ToInt64();
                FirstOutput();
            }
            catch (Exception ex)
            {
                WriteError("查找父窗口的子窗口语句发生错误", ex.Message);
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
