/*
 * Selects an item in a combo box: Process sends CB_SETCURSEL with the handle from the first
 * argument and the zero-based index from the second, then calls FirstOutput. The message's return
 * value is not read, so an index past the end of the list raises no error; only exceptions, such
 * as a missing argument, reach WriteError and make Process return false.
 */
using System;
using Fendavo.Framework;
using SolsaRen;

namespace CR_Plugin
{
    /// <summary>
    /// ComboBoxsetCurSel语句
    /// </summary>
    public class ComboBoxSetCurSel : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // The index counts from 0 for the first item in the list.
                return
@"ComboBoxSetCurSel(窗口句柄值,位置Index);";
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
                return "ComboBoxSetCurSel";
            }
        }

        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get
            {
                return "设置ComboBox所选位置";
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
                // The index is cast to uint before it is passed as the message's wParam, and
                // CB_SETCURSEL also puts the chosen item's text into the box's selection field.
                Win32API.SendMessage((IntPtr)ParamValues[0].toInt(), Win32API.CB_SETCURSEL, (uint)ParamValues[1].toInt(), 0);
                FirstOutput();
            }
            catch (Exception ex)
            {
                WriteError("设置ComboBox所选位置出错:", ex.Message);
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
