/*
 * Writes the contents of a stream variable into a file under CRPath, either replacing the file or
 * appending to it. Process finds the stream through the first object argument and rewinds it, then
 * opens the target file in Create or Append mode according to the optional second argument. It
 * copies the data in buffered chunks and flushes and closes the file before calling FirstOutput. A
 * non-stream object or any exception is reported through WriteError and makes Process return
 * false.
 */
using System;
using SolsaRen;
using System.IO;

namespace CR_Plugin
{
    /// <summary>
    /// 写入二进制文件内容
    /// </summary>
    public class WriteBinaryContent : CRPlugin
    {

        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // The file path comes first and the append flag is optional; the obj argument
                // names the variable that holds the source stream.
                return 
@"WriteBinaryContent(文件路径[,是否追加],obj 流变量);";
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
            get { return "WriteBinaryContent"; }
        }

        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "写入二进制文件内容"; }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            FileStream filestream = null;
            try
            {
                string filepath = Path.Combine(CRPath, ParamValues[0].toString());

                // The stream is found through the name in ObjectParams[0] rather than through
                // ParamValues, so the obj argument is looked up in Variables.
                if (Variables[ObjectParams[0]] is Stream)
                {
                    Stream source = Variables[ObjectParams[0]] as Stream;
                    // Rewinding means the whole stream is copied even if it was read before; a
                    // stream that cannot seek throws here and the statement fails.
                    source.Seek(0, SeekOrigin.Begin);

                    // Appending applies only when a second argument exists and converts to true;
                    // otherwise FileMode.Create truncates any existing file.
                    if (ParamValues.Length == 1 || !ParamValues[1].toBoolean())
                    {
                        //不追加模式
                        filestream = new FileStream(filepath, FileMode.Create);
                    }
                    else
                    {
                        //追加模式，但是如果至今没有文件，需要建立
                        if (File.Exists(filepath))
                        {
                            // Append mode writes after the current end of the file, so the
                            // existing bytes stay and the new data follows them.
                            filestream = new FileStream(filepath, FileMode.Append);
                        }
                        else
                        {
                            filestream = new FileStream(filepath, FileMode.Create);
                        }
                    }
                    //写入文件
                    int length = 1024;
                    byte[] tempdata = new byte[1024];
                    while (true)
                    {
                        // Read returns 0 at the end of the stream, which ends the loop, and each
                        // non-empty read is written out in full before the next one.
                        length = source.Read(tempdata, 0, length);
                        if (length <= 0)
                        {
                            break;
                        }
                        filestream.Write(tempdata, 0, length);
                    }
                    filestream.Flush();
                    // Closing here releases the file before FirstOutput runs; the source stream is
                    // not closed.
                    filestream.Close();
                }
                else
                {
                    WriteError("写入二进制文件内容出错", "输入的对象并非流对象");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // If an exception occurs after opening, the file stream is closed here.
                if (filestream != null) filestream.Close();
                WriteError("写入二进制文件内容出错", ex.Message);
                return false;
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
