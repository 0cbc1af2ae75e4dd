/*
 * Tells whether a file exists: Process resolves the first argument against CRPath, asks
 * File.Exists and writes the answer as a bool into the variable named by the first out argument,
 * then calls FirstOutput. File.Exists answers false rather than throwing for paths it cannot
 * check, and a path that Path.Combine rejects also yields false.
 */
using SolsaRen;
using System.IO;

namespace CR_Plugin
{
    /// <summary>
    /// 检查文件是否存在
    /// </summary>
    public class FileExist : CRPlugin
    {
        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // The out variable receives true or false.
                return 
@"FileExist(文件路径变量,out 输出Bool结果保存变量);";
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
            get { return "FileExist"; }
        }

        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "检查文件是否存在"; }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            try
            {
                // A directory with the given name gives false, because only files count; a rooted
                // argument is checked as given rather than under CRPath.
                if (File.Exists(Path.Combine(CRPath, ParamValues[0].toString())))
                {
                    // The out argument must be present: without one, indexing OutParamNames throws
                    // outside the catch, which handles only ArgumentException.
                    Variables[OutParamNames[0]] = true;
                }
                else
                {
                    Variables[OutParamNames[0]] = false;
                }
            }
            catch (System.ArgumentException)
            {
                // Path.Combine rejects characters that no path may hold.
                Variables[OutParamNames[0]] = false;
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
