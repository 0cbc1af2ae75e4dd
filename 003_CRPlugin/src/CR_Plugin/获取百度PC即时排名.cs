/*
 * Queries Baidu web search for a keyword over ten result pages and reports the positions at which
 * a given domain appears. Process reads the keyword and domain from ParamValues and URL-encodes
 * the keyword. For each page it builds a search URL, fetches it with up to three attempts through
 * ReadHtmlFromURL, and parses the HTML with CsQuery. Every .c-container element gets a running
 * number across all pages, and its .c-showurl text is stripped of markup, passed through
 * GetRealDomain and compared with the domain. The matching positions, joined by '、', and the first
 * match go to the two output variables, and one CookieContainer is carried between page requests
 * through the cookies field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using SolsaRen;
using CrazyRobotTools;
using System.Net;
using System.IO;
using System.Threading;
using ClearHtml;
using CsQuery;

namespace CR_Plugin
{
    /// <summary>
    /// Plugin whose work is all in Process; the other overrides only supply help text, name and
    /// intro, or return fixed values.
    /// </summary>
    public class 获取百度PC即时排名 : CRPlugin
    {
        /// <summary>
        /// Keyword as given in the first parameter; check_keyword_en holds its URL-encoded form,
        /// which is sent as both the wd and bs query values.
        /// </summary>
        public dynamic check_keyword;
        /// <summary>
        /// Target domain from the second parameter, replaced by GetRealDomain's result when that
        /// call succeeds; each result is matched against it by substring containment.
        /// </summary>
        public dynamic domain;
        public dynamic check_keyword_en;
        public dynamic UserAgent;
        /// <summary>
        /// rn is results per page and pn the zero-based result offset sent to the search; pagesize
        /// is used as the number of pages fetched, not as results per page.
        /// </summary>
        public dynamic rn;
        public dynamic pn;
        public dynamic pagesize;
        /// <summary>
        /// Running position counter across all pages: it rises by one for every .c-container
        /// element, so positions continue from one page to the next instead of restarting at 1.
        /// </summary>
        public dynamic item_all_count;
        /// <summary>
        /// check_result collects matching positions, each followed by '、'; first_result keeps only
        /// the first match.
        /// </summary>
        public dynamic check_result;
        public dynamic first_result;
        public dynamic pageindex;
        public dynamic baidu_check_url;
        public dynamic baidu_index_url;
        public dynamic baidu_check_url_html;
        /// <summary>
        /// CookieContainer shared between page requests; Process never resets it, so a later run on
        /// the same instance starts with the cookies left by the previous one.
        /// </summary>
        public dynamic cookies;
        public dynamic all_count;
        /// <summary>
        /// The current container element and show-url element during parsing; the *_html fields
        /// hold their HTML-decoded inner HTML.
        /// </summary>
        public dynamic item_parent_dom;
        public dynamic item_parent_dom_html;
        public dynamic item_dom;
        public dynamic item_dom_html;
        /// <summary>
        /// Text of the current show-url element after markup removal and GetRealDomain, compared
        /// against domain.
        /// </summary>
        public dynamic item_url;


        public override string GetHelp
        {
            get
            {
                // Usage example: keyword, domain, then the two output variable names, which
                // Process fills as OutParamNames[0] and [1].
                return "获取百度PC即时排名(\"购物\",\"taobao.com\",输出到 所有百度PC排名位置,输出到 百度PC第一个排名位置);";
            }
        }

        public override string ExpressionReg
        {
            get
            {
                return @"";
            }
        }

        public override string PluginName { get { return "获取百度PC即时排名"; } }


        public override string Intro { get { return "获取指定关键词百度PC即时排名,输出所有排名位置并用逗号分割"; } }

        /// <summary>
        /// Returns true once both outputs are written. Returns false when the outer catch, the
        /// Sleep catch or the Trim catch fires, each after logging through WriteError.
        /// </summary>
        protected override bool Process()
        {
            try
            {

                check_keyword = ParamValues[0].toString();
                domain = ParamValues[1].toString();
                #region 获取配置
                // Fixed settings that choose branches below. With these values the separator is
                // trimmed, domains go through GetRealDomain, HTML is stripped with ClearHtml, full
                // .c-container and .c-showurl collections are used, page HTML and cookies are
                // kept, and the keyword is encoded as UTF-8.
                var trim_judge = 1;
                var trim_char_judge = 2;
                var item_real_domain_judge = 1;
                var clear_html_judge = 3;
                var item_dom_index = default(dynamic);
                var item_dom_getdom = 1;
                var item_dom_judge = 2;
                var item_parent_dom_index = default(dynamic);
                var all_count_judge = 1;
                var item_parent_dom_getdom = 1;
                var item_parent_dom_judge = 2;
                var html_remove_headers = default(dynamic);
                var html_update_cookies_container = default(dynamic);
                var html_use_cookies_container = default(dynamic);
                var html_allow_jump = default(dynamic);
                var html_req_headers = default(dynamic);
                var save_html_judge = 1;
                var cookies_judge = 1;
                // Level 14 turns on every request option guarded by a test up to '> 13' below
                // (encoding, redirect, referer, user agent and others) and leaves the '> 14' to '>
                // 17' options at their defaults.
                var http_option_level = 14;
                var keyword_encoding_name = default(dynamic);
                var keyword_encoding_judge = 2;
                var domain_real_judge = 1;
                #endregion
                try
                {
                    // If GetRealDomain throws, the error is logged and domain keeps its raw value,
                    // so matching still goes ahead.
                    if (domain_real_judge == 1)
                    {
                        domain = CrazyRobotTools.Net.GetRealDomain(domain.ToString());
                    }
                }
                catch (System.Exception ex)
                {
                    WriteError("GetDomain语句发生错误", ex.Message);
                }
                Encoding keyword_encoding = null;
                // keyword_encoding_judge is 2, so UTF-8 is chosen; the named-encoding branch would
                // need keyword_encoding_name to be set.
                if (keyword_encoding_judge >= 3)
                {
                    keyword_encoding = Encoding.GetEncoding(keyword_encoding_name.ToString());
                }
                else
                {
                    keyword_encoding = Encoding.UTF8;
                }
                // Each while(true) block in this run executes its body once and breaks, so it acts
                // as a plain assignment.
                while (true)
                {
                    // Both sides are constants and compare equal, so the keyword is always
                    // URL-encoded; under UTF-8, 购物 becomes %e8%b4%ad%e7%89%a9.
                    if ("En".ToLower() == "en")
                    {
                        check_keyword_en = HttpUtility.UrlEncode(check_keyword.ToString(), keyword_encoding);
                    }
                    else
                    {
                        check_keyword_en = HttpUtility.UrlDecode(check_keyword.ToString(), keyword_encoding);
                    }
                    break;
                }
                while (true)
                {
                    UserAgent = @"Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/50.0.2661.102 Safari/537.36";
                    break;
                }
                while (true)
                {
                    rn = 10;
                    break;
                }
                while (true)
                {
                    pn = 0;
                    break;
                }
                while (true)
                {
                    pagesize = 10;
                    break;
                }
                while (true)
                {
                    item_all_count = 0;
                    break;
                }
                while (true)
                {
                    check_result = @"";
                    break;
                }
                while (true)
                {
                    first_result = @"";
                    break;
                }
                while (true)
                {
                    pageindex = 0;
                    break;
                }
                // Ten iterations: pageindex 0..9 with rn 10 gives pn 0, 10, ..., 90, which covers
                // up to 100 results.
                while (pageindex < pagesize)
                {
                    // On the first page pn keeps its initial 0; later pages compute it, e.g.
                    // pageindex 3 gives pn 30.
                    if (pageindex > 0)
                    {
                        pn = pageindex * rn;
                    }
                    while (true)
                    {
                        // The encoded keyword appears as both wd and bs; ie=utf-8 agrees with the
                        // UTF-8 encoding chosen above.
                        baidu_check_url = @"https://www.baidu.com/s?rn=" + rn + @"&pn=" + pn + @"&wd=" + check_keyword_en + @"&tn=baidu&ie=utf-8&f=8&bs=" + check_keyword_en + @"&rsv_bp=1&rsv_sug=1&nojc=1";
                        break;
                    }
                    while (true)
                    {
                        // Sent as the Referer value, because http_option_level is above 5.
                        baidu_index_url = @"https://www.baidu.com/";
                        break;
                    }
                    //开始获取或处理URL
                    string http_url = baidu_check_url.ToString();
                    // Up to 3 attempts per page. 30000 is passed as the timeout argument of
                    // ReadHtmlFromURL.
                    long http_url_Times = 3;
                    long http_url_timeout = 30000;
                    string http_url_encoding = string.Empty;
                    if (http_option_level > 3)
                    {
                        // http_url_encoding is still empty here, never "auto", so this always sets
                        // "utf-8". As a result the WebException path below uses UTF-8 instead of
                        // DetectingEncoding.
                        http_url_encoding = http_url_encoding == "auto" ? string.Empty : "utf-8";
                    }
                    bool http_url_allowRedirect = false;
                    if (http_option_level > 4)
                    {
                        http_url_allowRedirect = true;
                    }
                    string http_url_referer = string.Empty;
                    if (http_option_level > 5)
                    {
                        http_url_referer = baidu_index_url.ToString();
                    }
                    string http_url_cookie_removestr = string.Empty;
                    if (http_option_level > 6)
                    {
                        http_url_cookie_removestr = "";
                    }
                    string http_url_acceptLanguage = string.Empty;
                    if (http_option_level > 7)
                    {
                        http_url_acceptLanguage = "";
                    }
                    bool http_url_keepAlive = true;
                    if (http_option_level > 8)
                    {
                        http_url_keepAlive = true;
                    }
                    string http_url_post_data = string.Empty;
                    if (http_option_level > 9)
                    {
                        http_url_post_data = "";
                    }
                    string http_url_hdestype = string.Empty;
                    if (http_option_level > 10)
                    {
                        http_url_hdestype = "";
                        if (http_url_hdestype.Trim() != string.Empty)
                        {
                            http_url_hdestype = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                                    http_url_hdestype);
                        }
                    }
                    string http_url_cookieread = string.Empty;
                    string http_url_cookiewrite = string.Empty;
                    if (http_option_level > 11)
                    {
                        http_url_cookieread = "";
                        http_url_cookiewrite = "";
                    }
                    string http_url_useragent = string.Empty;
                    // At level 14 this is the last branch taken, so the user agent string is sent
                    // with each request.
                    if (http_option_level > 13)
                    {
                        http_url_useragent = UserAgent.ToString();
                    }
                    string http_url_reqsetheader = string.Empty;
                    if (http_option_level > 14)
                    {
                        http_url_reqsetheader = html_req_headers.ToString();
                    }
                    bool http_url_jump = false;
                    if (http_option_level > 15)
                    {
                        http_url_jump = html_allow_jump;
                    }
                    bool http_url_useCookieContainers = false;
                    if (http_option_level > 16)
                    {
                        http_url_useCookieContainers = html_use_cookies_container;
                    }
                    bool http_url_updateCookieContainer = false;
                    if (http_option_level > 17)
                    {
                        http_url_updateCookieContainer = html_update_cookies_container;
                    }
                    CookieContainer http_url_cookiecontainer = null;
                    // With cookies_judge at 1 the container from the previous page is reused, or a
                    // new one is made on the first page; no header dictionary is passed because
                    // cookies_judge is not above 1.
                    if (cookies_judge > 0)
                    {
                        if (cookies != null)
                        {
                            http_url_cookiecontainer = cookies as CookieContainer;
                        }
                        else
                        {
                            http_url_cookiecontainer = new CookieContainer();
                        }
                    }
                    Dictionary<string, string> http_url_headers = null;
                    if (cookies_judge > 1)
                    {
                        if (html_remove_headers != null)
                        {
                            http_url_headers = html_remove_headers as Dictionary<string, string>;
                        }
                    }
                    string http_url_html = string.Empty;
                    string http_url_responseUrl = string.Empty;
                    string http_url_didResult = "Error";
                    string http_url_didResultMessage = string.Empty;
                    int http_url_url_Times = 0;
                    bool http_url_Success = false;
                    Stream http_url_responseStream = null;
                    // Retry loop: a call that returns without throwing ends it at once. A thrown
                    // exception is logged and leads to another try, up to three calls in all.
                    while (http_url_url_Times < http_url_Times)
                    {
                        http_url_url_Times = http_url_url_Times + 1;
                        try
                        {
                            // didResult, didResultMessage, responseUrl, Success and responseStream
                            // are out values; of these, only didResult decides below whether the
                            // page is parsed.
                            http_url_html = CrazyRobotTools.Net.ReadHtmlFromURL(http_url, http_url_timeout, http_url_cookiecontainer,
                              http_url_encoding, http_url_allowRedirect,
                              http_url_referer, http_url_cookie_removestr, http_url_acceptLanguage,
                              http_url_keepAlive, out http_url_didResult, out http_url_didResultMessage, out http_url_responseUrl, http_url_post_data, http_url_hdestype,
                              http_url_cookieread, http_url_cookiewrite,
                              http_url_useragent, http_url_reqsetheader, http_url_jump,
                              http_url_useCookieContainers, http_url_updateCookieContainer, http_url_headers, out http_url_Success, out http_url_responseStream);
                            break;
                        }
                        catch (System.Net.WebException webex)
                        {
                            WriteError("读取网页" + http_url + "发生错误", webex.Message);

                            if (webex.Response != null)
                            {
                                System.Net.HttpWebResponse e = webex.Response as System.Net.HttpWebResponse;
                                http_url_didResult = e.StatusCode.ToString();
                                MemoryStream stream = CrazyRobotTools.GZip.GetGzipStream(e);
                                Encoding encoding = null;
                                if (http_url_encoding == string.Empty)
                                {
                                    encoding = CrazyRobotTools.Net.DetectingEncoding(stream);
                                }
                                else
                                {
                                    encoding = Encoding.GetEncoding(http_url_encoding);
                                }
                                StreamReader Reader = new StreamReader(stream, encoding);
                                http_url_html = Reader.ReadToEnd();
                            }

                            else
                            {
                                // With no response, for example on a timeout, the
                                // WebExceptionStatus name becomes didResult.
                                http_url_didResult = Convert.ToString(webex.Status);
                            }

                        }
                        catch (System.Exception ex)
                        {
                            // The continue has the same effect as falling through: another attempt
                            // runs unless three have already run. didResult keeps its last value,
                            // which is "Error" if no call ever set it.
                            WriteError("读取网页" + http_url + "发生错误", ex.Message);
                            continue;
                        }
                    }
                    // The page HTML is stored even when the request failed; parsing reads it only
                    // after an OK result.
                    if (save_html_judge > 0)
                    {
                        baidu_check_url_html = http_url_html;
                    }

                    if (cookies_judge > 0)
                    {
                        // Writes the container back so that the next page's request reuses its
                        // cookies.
                        cookies = http_url_cookiecontainer;
                    }

                    if (cookies_judge <= 2 && http_url_responseStream != null)
                    {
                        http_url_responseStream.Close();
                        http_url_responseStream.Dispose();
                    }
                    // Case-insensitive test against "ok", the HttpStatusCode name OK. Any other
                    // result skips parsing for this page, but the page still counts toward the
                    // ten, and item_all_count does not move.
                    if (http_url_didResult.ToLower() == "ok")
                    {
                        #region 解析排名
                        // The outer loop walks the .c-container elements. On the first pass the
                        // flag is true, so the collection is built and the index set to 0. Each
                        // pass then takes one element and clears the flag, so later passes skip
                        // the rebuild and only advance until the index reaches the length.
                        int parent_dom_index = -1;
                        CQ parent_dom_collection = null;
                        bool target_jquery_dom_can_while = true;
                        while (true)
                        {
                            if (target_jquery_dom_can_while == true)
                            {
                                CQ new_jquery_dom = null;
                                if (item_parent_dom_getdom == 2)
                                {
                                    new_jquery_dom = CQ.Create(item_parent_dom as CsQuery.IDomObject);
                                    parent_dom_collection = new_jquery_dom.Find(baidu_check_url_html.ToString());
                                    if (item_parent_dom_judge > 1)
                                    {
                                        CQ wrap_parent_dom = new CQ();
                                        parent_dom_collection = wrap_parent_dom.Add(parent_dom_collection[Convert.ToInt32(".c-container")]);
                                    }
                                }
                                else
                                {
                                    // item_parent_dom_getdom is 1, so this branch runs: the whole
                                    // page is parsed and every .c-container is selected.
                                    // item_parent_dom_judge is 2, not above 2, so no single
                                    // element is picked out.
                                    new_jquery_dom = CQ.CreateDocument(baidu_check_url_html.ToString());
                                    parent_dom_collection = new_jquery_dom.Find(".c-container");
                                    if (item_parent_dom_judge > 2)
                                    {
                                        CQ wrap_parent_dom = new CQ();
                                        parent_dom_collection = wrap_parent_dom.Add(parent_dom_collection[Convert.ToInt32(item_parent_dom_index.ToString())]);
                                    }
                                }
                                if (all_count_judge > 0)
                                {
                                    all_count = parent_dom_collection.Length;
                                }
                                // A page with no .c-container ends parsing for that page without
                                // changing item_all_count.
                                if (parent_dom_collection.Length == 0)
                                {
                                    target_jquery_dom_can_while = false;
                                    break;
                                }
                                parent_dom_index = 0;
                            }
                            if (parent_dom_index >= parent_dom_collection.Length)
                            {
                                target_jquery_dom_can_while = false;
                                break;
                            }
                            try
                            {
                                if (all_count_judge > 0)
                                {
                                    all_count = parent_dom_collection.Length;
                                }
                                if (item_parent_dom_getdom != 2)
                                {
                                    item_parent_dom = parent_dom_collection[parent_dom_index];
                                }
                                parent_dom_index++;
                                target_jquery_dom_can_while = false;
                            }
                            catch (System.Exception)
                            {
                                target_jquery_dom_can_while = false;
                                break;
                            }
                            // InnerHTML is read by reflection on the runtime type, then
                            // HTML-decoded, and the result is parsed as a document of its own
                            // below.
                            CsQuery.IDomObject parent_dom = item_parent_dom as CsQuery.IDomObject;
                            Type parent_dom_type = parent_dom.GetType();
                            object parent_dom_innerHTML = parent_dom_type.GetProperty("InnerHTML")
                            .GetValue(parent_dom, null);
                            item_parent_dom_html = System.Web.HttpUtility.HtmlDecode(Convert.ToString(parent_dom_innerHTML));
                            // Every container counts as a position whether or not it has a
                            // show-url or matches. For example, if page one had ten containers,
                            // the fourth container on page two is position 14.
                            item_all_count = item_all_count + 1;
                            // The inner loop uses the same build-once, advance-by-index pattern
                            // over the .c-showurl elements of this container.
                            int j = -1;
                            CQ dom_get_collection = null;
                            bool target_jquery_dom_can_while_2 = true;
                            while (true)
                            {
                                if (target_jquery_dom_can_while_2 == true)
                                {
                                    CQ item_get_dom_collection = null;

                                    if (item_dom_getdom == 2)
                                    {
                                        item_get_dom_collection = CQ.Create(item_dom as CsQuery.IDomObject);
                                        dom_get_collection = item_get_dom_collection.Find(item_parent_dom_html.ToString());
                                        if (item_dom_judge > 1)
                                        {
                                            CQ wrap_jquery_dom = new CQ();
                                            dom_get_collection = wrap_jquery_dom.Add(dom_get_collection[Convert.ToInt32(".c-showurl")]);
                                        }
                                    }
                                    else
                                    {
                                        // Selects every .c-showurl inside the container;
                                        // item_dom_judge is 2, not above 2, so all of them are
                                        // kept.
                                        item_get_dom_collection = CQ.CreateDocument(item_parent_dom_html.ToString());
                                        dom_get_collection = item_get_dom_collection.Find(".c-showurl");
                                        if (item_dom_judge > 2)
                                        {
                                            CQ wrap_jquery_dom = new CQ();
                                            dom_get_collection = wrap_jquery_dom.Add(dom_get_collection[Convert.ToInt32(item_dom_index.ToString())]);
                                        }
                                    }
                                    // A container with no .c-showurl produces no match but keeps
                                    // its position number.
                                    if (dom_get_collection.Length == 0)
                                    {
                                        target_jquery_dom_can_while_2 = false;
                                        break;
                                    }
                                    j = 0;
                                }
                                if (j >= dom_get_collection.Length)
                                {
                                    target_jquery_dom_can_while_2 = false;
                                    break;
                                }
                                try
                                {
                                    if (item_dom_getdom != 2)
                                    {
                                        item_dom = dom_get_collection[j];
                                    }
                                    j++;
                                    target_jquery_dom_can_while_2 = false;
                                }
                                catch (System.Exception)
                                {
                                    target_jquery_dom_can_while_2 = false;
                                    break;
                                }
                                CsQuery.IDomObject target_url = item_dom as CsQuery.IDomObject;
                                Type target_url_Type = target_url.GetType();
                                object target_url_content = target_url_Type.GetProperty("InnerHTML")
                                .GetValue(target_url, null);

                                item_dom_html = System.Web.HttpUtility.HtmlDecode(Convert.ToString(target_url_content));
                                // Skips an element whose decoded inner HTML mentions c-showurl,
                                // such as one that wraps a nested show-url element.
                                if (!item_dom_html.Contains("c-showurl"))
                                {
                                    bool item_url_removetarjquery = false;
                                    if (clear_html_judge > 1)
                                    {
                                        item_url_removetarjquery = false;
                                    }
                                    bool item_url_checkstyle = true;
                                    if (clear_html_judge > 2)
                                    {
                                        item_url_checkstyle = true;
                                    }
                                    string item_url_temp = item_dom_html.ToString();
                                    if (item_url_removetarjquery)
                                    {
                                        item_url_temp = ClearHtmlClass.HtmlStripTags(item_url_temp, true, true, item_url_checkstyle);
                                        item_url = item_url_temp;
                                    }
                                    else
                                    {
                                        item_url = ClearHtmlClass.ClearHtml(item_url_temp, item_url_checkstyle);
                                    }

                                    try
                                    {
                                        // If GetRealDomain throws, item_url keeps the stripped
                                        // text, and the substring test still runs on it.
                                        if (item_real_domain_judge == 1)
                                        {
                                            item_url = CrazyRobotTools.Net.GetRealDomain(item_url.ToString());
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {
                                        WriteError("GetDomain语句发生错误", ex.Message);
                                    }
                                    // Each matching show-url element appends the current position.
                                    // Matches at positions 3 and 17 give check_result "3、17、" and
                                    // first_result "3"; a container with two matching show-url
                                    // elements records its position twice.
                                    if (item_url.Contains(domain))
                                    {
                                        if (first_result == "")
                                        {
                                            first_result = item_all_count.ToString();
                                        }
                                        check_result = check_result + item_all_count + "、";
                                    }
                                }
                            }
                        }
                        // Cleared so that the next page builds its own collection from fresh HTML.
                        parent_dom_collection = null;
                        parent_dom_index = -1;
                        #endregion
                    }
                    #region 继续采集数据
                    try
                    {
                        // Half-second pause after each page, including the last; if the sleep
                        // throws, Process ends with false.
                        Thread.Sleep(500);
                    }
                    catch (Exception ex)
                    {
                        WriteError("Sleep出错", ex.Message);
                        return false;
                    }


                    pageindex++;
                    #endregion
                }
                #region 输出排名
                try
                {
                    if (trim_judge == 1)
                    {
                        if (trim_char_judge > 1)
                        {
                            // Splitting on ';' gives the single string "、", which Convert.ToChar
                            // turns into the one trim character. Trim then removes leading and
                            // trailing '、', so "3、17、" becomes "3、17".
                            string[] removechar = "、".Split(new char[] { ';' });
                            char[] removestr = new char[removechar.Length];
                            for (int i = 0; i < removechar.Length; i++)
                            {
                                removestr[i] = Convert.ToChar(removechar[i]);
                            }
                            check_result = check_result.Trim(removestr);
                        }
                        else
                        {
                            check_result = check_result.Trim();
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteError("Trim语句发生错误", ex.Message);
                    return false;
                }

                // When no page matched, both outputs get the placeholder text instead of empty
                // strings.
                if (check_result == "")
                {
                    check_result = "暂无结果";
                    first_result = "暂无结果";
                }
                // OutParamNames[0] receives all positions and [1] the first one, in the order
                // shown in the GetHelp example.
                Variables[OutParamNames[0]] = check_result;

                Variables[OutParamNames[1]] = first_result;



                // Called only after both output variables have been set.
                FirstOutput();
                #endregion
                return true;
            }
            catch (Exception ex)
            {
                // Any exception not caught by an inner handler ends up here, so the outputs may be
                // left unset when false is returned.
                WriteError("获取指定关键词百度PC即时排名,输出所有排名位置并用逗号分割发生错误", ex.Message);
                return false;
            }
        }
        public override bool Check()
        {
            // Always passes; Process itself reads the parameters without validating them first.
            return true;
        }
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            // Returns null, so this plugin has no configuration dialog.
            return null;
        }
        /// <summary>
        /// Nothing to stop: Process runs on the caller's thread, and its only wait is the short
        /// Sleep between pages.
        /// </summary>
        public override void StopChild()
        {

        }
    }
}
