/*
 * Defines a CRPlugin whose name, intro and help text describe a Sogou mobile ranking lookup. It
 * takes a keyword and a URL and outputs two values: the count of rankings within the top 100, and
 * the position of the first ranking. The members shown here only supply this metadata and fixed
 * answers.
 */
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Web;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.Timers;
using Microsoft.VisualBasic;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using System.ServiceModel;
using System.ServiceModel.Security;


namespace CR_Plugin
{
    public partial class 获取搜狗移动即时排名 : SolsaRen.CRPlugin
    {

        public override string GetHelp
        {
            // The call takes two quoted inputs, the keyword and then the URL, followed by two
            // output targets: the ranking count and then the first position.
            get { return "获取搜狗移动即时排名(\"待查询的关键词\",\"待查询的URL\",输出到 所有搜狗移动排名数量,输出到 获取搜狗移动第一个排名位置);"; }
        }
        public override string ExpressionReg
        {
            // An empty pattern is returned unconditionally.
            get { return ""; }
            
        }
        
        public override string PluginName
        {
            get { return "获取搜狗移动即时排名"; }
        }
        public override string Intro
        {
            get { return "获取搜狗移动即时排名，第一个关键词出现的位置和100名内所有的排名个数"; }
            
        }
        /// <summary>
        /// These fields are declared dynamic: Process does arithmetic and string calls on them, and
        /// the regex groups are written into them by name.
        /// </summary>
        public dynamic keyword, check_url, no_message, first_rank, all_rank, check_rank, checkrow, rank, UserAgent, rank_regexp, keyword_en, rn, pagesize, s_pager, so_url, so_reff, so_html, status, cookies, jump_url, realurl, pagetitle, readurl_exp, pageurl;
            
        public override bool Check()
        {
            // No readiness condition is tested; every call yields true.
            return true;
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            // Both arguments are ignored and null is returned, so no configuration text comes back
            // from here.
            return null;
        }

        /// <summary>
        /// Left empty, so stopping has no effect in this class.
        /// </summary>
        public override void StopChild()
        {
        }
    }




}
