/*
 * Supplies the metadata side of a CRPlugin subclass: the overrides return fixed help, name and
 * intro text. The class also exposes public object fields for the domain, the request URLs and
 * their pages, cookies and each lookup result, and these fields are the state shared with any
 * other part of this partial class.
 */
using SolsaRen;
using System.Xml.XPath;
using System.Web;
using System.Security.Cryptography.X509Certificates;

namespace CR_Plugin
{
    public partial class 从chinaz获取权重信息 : CRPlugin
    {
        /// <summary>
        /// Every field is typed object, so any value fits and a reader must cast or convert it
        /// first; none is initialized here, so each starts as null.
        /// </summary>
        public object domain;
        public object chinaz_index_url;
        public object chinaz_url;
        public object chinaz_url_html;
        public object cookies;
        public object chinaz_baidu_rank;
        public object outlink;
        public object innerlink;
        public object ip_website;
        public object website_ip;
        public object website_ip_address;
        public object domain_age;
        public object domain_create_time;
        public object domain_expire_time;
        public object icp_no;
        public object company_type;
        public object company_name;
        public object icp_date;
        public object chinaz_baidu_rank_regexp;
        public object china_br_360;
        public object external_link;
        public object chinaz360rank_url;
        public object chinaz360rank_url_html;
        public object enkey;
        public object js_time;
        public object external_link_url;
        public object external_link_url_html;

        #region 帮助信息
        /// <summary>
        /// Shows the call form: a quoted domain followed by fifteen output targets, covering
        /// weights, link counts, IP data, domain dates and filing details.
        /// </summary>
        public override string GetHelp
        {
            get
            {
                return "从chinaz获取权重信息(\"www.jd.com\",输出到 chinaz百度PC权重,输出到 chinaz360PC权重,输出到 chinaz外链个数,输出到 chinaz出站链接个数,输出到 chinaz内链个数,输出到 chinaz同IP网站个数,输出到 chinaz网站IP,输出到 chinaz网站IP所在地址,输出到 chinaz域名年龄,输出到 chinaz域名创建时间,输出到 chinaz域名过期时间,输出到 chinaz备案号,输出到 chinaz公司类型,输出到 chinaz公司名称,输出到 chinaz备案时间);";
            }
        }
        #endregion

        #region 表达式
        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }
        #endregion
        #region 插件名称
        /// <summary>
        /// PluginName and Intro return identical text.
        /// </summary>
        public override string PluginName
        {
            get
            {
                return "从chinaz获取权重信息";
            }
        }
        #endregion
        #region 插件简介
        public override string Intro
        {
            get
            {
                return "从chinaz获取权重信息";
            }
        }
        #endregion
    }
}
