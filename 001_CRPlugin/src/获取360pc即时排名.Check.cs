using SolsaRen;
using System.Drawing.Imaging;

namespace CR_Plugin
{
    /// <summary>
    /// 获取360pc即时排名 Plugin for CrazyRobot.
    /// </summary>
    public partial class 获取360pc即时排名 : CRPlugin
    {
        /// <summary>
        /// Check plugin ready environment. Must be overridden.
        /// </summary>
        /// <return>Always returns true.</return>
        public override bool Check()
        {
            // No environment checks are made, so the plugin always reports ready.
            return true;
        }

        /// <summary>
        /// Plugin config dialog form. Must be overridden.
        /// </summary>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            // Both arguments are ignored and null is returned, because this plugin has no settings
            // dialog.
            return null;
        }
        /// <summary>
        ///  Stop the order execution. Must be overridden
        /// </summary>
        public override void StopChild()
        {
        }
        public 获取360pc即时排名()
        {
        }
    }
}
