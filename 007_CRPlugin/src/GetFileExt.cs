/*
 * Extracts the extension of a file name: Process passes the first argument to Path.GetExtension
 * and stores the result, period included, in the first out variable. If GetExtension throws, the
 * error and the name are reported through WriteError and the out variable gets an empty string;
 * Process still calls FirstOutput and returns true.
 */
using System;
using SolsaRen;
using System.IO;

namespace CR_Plugin
{
    /// <summary>
    /// 获取文件名的扩展名
    /// </summary>
    public class GetFileExt : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                return
@"GetFileExt(文件名,out 扩展名);";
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
            get { return "GetFileExt"; }
        }
        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "获取文件名的扩展名"; }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            string s_Ext = string.Empty;

            string filename = ParamValues[0].toString();

            try
            {
                // Only the last period counts: archive.tar.gz gives .gz and readme gives an empty
                // string, and no file needs to exist because only the text is examined.
                s_Ext = Path.GetExtension(filename);
            }
            catch (Exception ex)
            {
                // The name is added on a new line so the error shows which input failed.
                WriteError("获取文件名的扩展名发生错误", ex.Message + Environment.NewLine + filename);
            }
            Variables[OutParamNames[0]] = s_Ext;
            FirstOutput();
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
        /// 显示配置窗口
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
