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
        /// Every field is typed Object, so any code reading them has to convert the value to the
        /// type it needs.
        /// </summary>
        public Object check_url;
        public Object UserAgent;
        public Object no_message;
        public Object title;
        public Object keywords;
        public Object Description;
        public Object charset;
        public Object ischeck;
        public Object isok;
        public Object check_html;
        public Object cookies;
        public Object charset_exp;
        public Object title_exp;
        public Object meta_info_exp;
        public Object meta_info;
        public Object meta_info_tolower;
        public Object keywords_exp;

        public override string GetHelp
        {
            // The help text gives the call form: the URL to query first, then the three variables
            // that receive the title, keywords and Description, in that order.
            get { return "META信息获取(\"待查询的URL\",输出到 title,输出到 keywords,输出到 Description);"; }
        }
        public override string ExpressionReg
        {
            get { return ""; }
        }
        public override string PluginName
        {
            // PluginName is the same text as the class name and the call name in GetHelp.
            get { return "META信息获取"; }
        }
        public override string Intro
        {
            get { return "获取网站的META信息,title、keywords、Description"; }
        }
    }
}
