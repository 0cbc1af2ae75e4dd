/*
 * Reads a text file into a script variable, with the path built by combining CRPath and the first
 * parameter value. It first reads up to three leading bytes to choose an encoding: UTF-8 or UTF-16
 * when a byte order mark is found, and gb2312 otherwise. Paths ending in .cr are handed to
 * CRFile.Open instead. The text is stored under the first output parameter name, and then
 * FirstOutput is called. Any exception is reported through WriteError, and Process returns false.
 */
using System;
using System.Text;
using SolsaRen;
using System.IO;
using System.Windows.Forms;
using CrazyRobotTools;

namespace CR_Plugin
{
    public class OpenTxtFile : SolsaRen.CRPlugin
    {
        public override string GetHelp
        {
            // The usage text says the second argument is an out parameter. Process reads that name
            // from OutParamNames[0].
            get { return "OpenTxtFile(文件路径,out 文件内容保存变量);"; }
        }

        public override string ExpressionReg
        {
            get { return ""; }
        }

        public override string PluginName
        {
            get
            {
                return "OpenTxtFile";
            }
        }

        public override string Intro
        {
            get
            {
                return "读取文本文件内容并输出到一个名字存储起来";
            }
        }



        protected override bool Process()
        {
            string fileContent;
            try
            {
                Encoding fileEncode;
                // This stream is opened only to inspect the leading bytes. The file is opened a
                // second time further down to read its content.
                using (FileStream fs = new FileStream(System.IO.Path.Combine(CRPath, ParamValues[0].toString()), FileMode.Open, FileAccess.Read))
                {
                    string fallbackEncodingName = "gb2312";
                    BinaryReader br = new BinaryReader(fs, Encoding.Default);
                    // ReadBytes returns fewer than three bytes for a shorter file. Such a file
                    // takes the outer else branch and uses gb2312, even if it starts with a
                    // two-byte UTF-16 mark.
                    Byte[] fileHead = br.ReadBytes(3);
                    br.Close();
                    //文本读取判断
                    if (fileHead.Length == 3)
                    {
                        // Every mark tested below starts with 239, 254 or 255, so any lower first
                        // byte goes straight to gb2312. Example: 255,254,65 gives Unicode (UTF-16
                        // little-endian), and 239,187,191 gives UTF-8.
                        if (fileHead[0] >= 239)
                        {
                            if (fileHead[0] == 239 && fileHead[1] == 187 && fileHead[2] == 191)
                            {
                                fileEncode = System.Text.Encoding.UTF8;
                            }
                            else if (fileHead[0] == 254 && fileHead[1] == 255)
                            {
                                fileEncode = System.Text.Encoding.BigEndianUnicode;
                            }
                            else if (fileHead[0] == 255 && fileHead[1] == 254)
                            {
                                fileEncode = System.Text.Encoding.Unicode;
                            }
                            else
                            {
                                fileEncode = System.Text.Encoding.GetEncoding(fallbackEncodingName); //末尾为UTF-8无签名,取为GB2312
                            }
                        }
                        else
                        {
                            fileEncode = System.Text.Encoding.GetEncoding(fallbackEncodingName);
                        }
                    }
                    else
                    {
                        fileEncode = System.Text.Encoding.GetEncoding(fallbackEncodingName);
                    }
                    fs.Close();
                }

                string strFilePath = System.IO.Path.Combine(CRPath, ParamValues[0].toString());
                // The extension test ignores case. For .cr files the encoding detected above is
                // not used.
                if (strFilePath.ToLower().EndsWith(".cr"))
                {
                    CRFile.Open(strFilePath, out fileContent);
                }
                else
                {
                    StreamReader sr = new StreamReader(strFilePath, fileEncode);
                    fileContent = sr.ReadToEnd();
                    sr.Close();
                }

            }
            catch (Exception e)
            {
                // On any failure, such as a missing file or a missing parameter, the method
                // returns before the output variable is written.
                WriteError("读取文本文件出错", e.Message);
                return false;
            }
            // The text is stored before FirstOutput is called.
            Variables[OutParamNames[0]] = fileContent;
            this.FirstOutput();
            return true;
        }

        public override bool Check()
        {
            // Check does no validation and always passes.
            return true;
        }
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            // This plugin provides no configuration dialog, so it returns null.
            return null;
        }
        public override void StopChild()
        {

        }
    }
}
