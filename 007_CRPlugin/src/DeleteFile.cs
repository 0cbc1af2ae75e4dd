/*
 * Deletes a file resolved against CRPath and can report the outcome in an optional out variable.
 * Process treats a file that is already absent as a success. It catches any exception from
 * resolving or deleting and reports it through WriteError, yet still calls FirstOutput and returns
 * true, so the out variable is the only place a script can see the failure.
 */
using System;
using System.IO;
using SolsaRen;
using System.Windows.Forms;

namespace CR_Plugin
{
    /// <summary>
    /// 删除文件
    /// </summary>
    public class DeleteFile : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                return
@"DeleteFile(路径[,out 删除成功]);";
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
            get { return "DeleteFile"; }
        }
        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "删除文件"; }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            bool succeeded = false;
            try
            {
                // A rooted path argument is used as given, and a relative one is taken under
                // CRPath.
                FileInfo file = new FileInfo(Path.Combine(CRPath, ParamValues[0].toString()));
                if (file.Exists)
                {
                    file.Delete();
                }
                // This line is also reached when the file did not exist, so succeeded means the
                // file is gone afterwards, not that something was deleted.
                succeeded = true;
            }
            catch (Exception ex)
            {
                WriteError("删除文件时发生错误", ex.Message);
            }
            // The out argument is optional; without it the result is discarded.
            if (OutParamNames.Length != 0)
            {
                Variables[OutParamNames[0]] = succeeded;
            }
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
