/*
 * Moves or renames a file: Process resolves both arguments against CRPath and calls
 * FileInfo.MoveTo. FirstOutput is called only when the move succeeds, a failure goes to
 * WriteError, and Process returns true either way.
 */
using System;
using System.IO;
using SolsaRen;

namespace CR_Plugin
{
    /// <summary>
    /// 移动文件
    /// </summary>
    public class MoveFile : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                return 
@"MoveFile(源路径,目标路径);";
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
            get { return "MoveFile"; }
        }
        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "移动文件"; }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            try
            {
                // Each path is combined separately, so a rooted source can be moved to a
                // destination under CRPath, or the other way round.
                string sourcefilepath =Path.Combine(CRPath , ParamValues[0].toString());
                string destfilepath = Path.Combine(CRPath, ParamValues[1].toString());
                FileInfo SFile = new FileInfo(sourcefilepath);
                // MoveTo throws when the source is missing or a file already exists at the
                // destination, so an existing target is never replaced; a destination in the same
                // folder renames the file.
                SFile.MoveTo(destfilepath);
                FirstOutput();
            }
            catch (Exception e)
            {
                WriteError("移动文件时发生错误", e.Message);
            }
            // Returning true after a caught error means the statement counts as handled even
            // though FirstOutput did not run.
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
