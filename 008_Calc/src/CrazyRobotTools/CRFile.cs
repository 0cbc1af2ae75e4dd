/*
 * Reads CR script files: plain text, UTF-8 unless a byte-order mark says otherwise.
 */
using System.IO;
using System.Text;

namespace CrazyRobotTools
{
    public class CRFile
    {
        /// <summary>
        /// 读取CR脚本文件的内容
        /// </summary>
        public static void Open(string path, out string text)
        {
            text = File.ReadAllText(path, Encoding.UTF8);
        }
    }
}
