/*
 * Plays a sound file: Process builds a SoundPlayer for the first argument resolved against CRPath,
 * starts playback and then calls FirstOutput. Errors are passed to WriteError, and Process returns
 * true in every case.
 */
using System;
using SolsaRen;
using System.Media;
using System.Windows.Forms;
using System.IO;

namespace CR_Plugin
{
    /// <summary>
    /// 播放音乐
    /// </summary>
    public class PlaySound : CRPlugin
    {
        /// <summary>
        /// 影响外观的属性：获取插件代码帮助语句
        /// </summary>
        public override string GetHelp
        {
            get
            {
                return
@"PlaySound(音乐路径);";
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
            get { return "PlaySound"; }
        }

        /// <summary>
        /// 影响外观的属性：获取插件描述
        /// </summary>
        public override string Intro
        {
            get { return "播放音乐"; }
        }

        /// <summary>
        /// 处理外部命令或事件
        /// </summary>
        /// <returns>是否处理成功</returns>
        protected override bool Process()
        {
            try
            {
                // SoundPlayer handles .wav data only, so any other format fails when Play loads
                // the file.
                SoundPlayer player = new SoundPlayer(Path.Combine(CRPath, ParamValues[0].toString()));
                // Play loads the file if needed and then plays it on another thread, so the
                // statement does not wait for the sound to end; a missing file throws from here
                // into the catch.
                player.Play();
                FirstOutput();
            }
            catch (Exception e)
            {
                WriteError("播放音乐", e.Message);
            }
            // A failed playback skips FirstOutput but still returns true.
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
