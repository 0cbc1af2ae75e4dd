/*
 * Describes a plugin to its host through fixed strings for name, intro and call syntax, and
 * declares public dynamic fields as shared state for the class's other parts. The host-facing
 * hooks return constant results: Check always passes, the config dialog always yields null, and
 * stopping does nothing.
 */
using System;
using SolsaRen;

namespace CR_Plugin
{
    /// <summary>
    /// META信息获取(...)
    /// </summary>
    public partial class META信息获取 : CRPlugin
    {
        /// <summary>
        /// Every field is dynamic, so code reading them uses the value as its run-time type.
        /// </summary>
        public dynamic check_url;
        public dynamic UserAgent;
        public dynamic no_message;
        public dynamic title;
        public dynamic keywords;
        public dynamic Description;
        public dynamic charset;
        public dynamic ischeck;
        public dynamic isok;
        public dynamic check_html;
        public dynamic cookies;
        public dynamic charset_exp;
        public dynamic title_exp;
        public dynamic meta_info_exp;
        public dynamic meta_info;
        public dynamic meta_info_tolower;
        public dynamic keywords_exp;

        public override string GetHelp
        {
            // The help text gives the call form as one quoted URL followed by three output
            // targets, in that order.
            get { return "META信息获取(\"待查询的URL\",输出到 title,输出到 keywords,输出到 Description);"; }
        }
        public override string ExpressionReg
        {
            get { return ""; }
        }
        public override string PluginName
        {
            get { return "META信息获取"; }
        }
        public override string Intro
        {
            get { return "获取网站的META信息,title、keywords、Description"; }
        }
        public override bool Check()
        {
            // No condition is tested, so the plugin always reports itself usable.
            return true;
        }
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            // Both arguments are ignored and no configuration string is returned.
            return null;
        }
        /// <summary>
        /// The empty body makes a stop request a no-op.
        /// </summary>
        public override void StopChild()
        {
        }
    }
}
