/*
 * Looks up SEO figures for one domain by scraping chinaz pages, then writes fifteen results into
 * the host's output variables. Process first fetches the domain's SEO page with
 * Net.ReadHtmlFromURL. Only on an OK status does it fill thirteen fields from one large regex,
 * copying each named group into the public field of the same name through reflection. When the
 * Baidu rank was found, it also fetches the 360 rank endpoint and, with a key scraped from the
 * first page, the outbound-link endpoint; all three requests read and write back the shared
 * cookies field. A failed first request, a regex or reflection error, or any other uncaught
 * exception logs through WriteError and returns false before outputs are written, while a failed
 * 360 or outbound-link request only leaves its value at the placeholder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using SolsaRen;
using CrazyRobotTools;

namespace CR_Plugin
{
    public partial class 从chinaz获取权重信息 : CRPlugin
    {
        /// <summary>
        /// Returns true only after all fifteen output variables have been assigned. Every false
        /// return logs its reason through WriteError first, and all of them happen before the
        /// output assignments at the end.
        /// </summary>
        protected override bool Process()
        {
            try
            {

                // The domain comes from the first parameter through toString. It is concatenated
                // as is into the path or query of every address built below, so its text becomes
                // part of those requests unchanged. A missing parameter throws here and is handled
                // by the outer catch, which returns false.
                domain = ParamValues[0].toString();  //取出表达式的值

                // The index address is never fetched. It only fills the content-type argument of
                // the first request. The address actually requested is the plain http page with
                // the domain appended as its path.
                chinaz_index_url = "https://seo.chinaz.com";
                chinaz_url = "http://seo.chinaz.com/" + domain;
                string chinaz_url_address = chinaz_url.ToString();
                int output_html = 1;
                int cookie_mode = 1;
                // With param_count fixed at 6, only the option blocks that test for more than 3, 4
                // and 5 run. Referer, UserAgent, proxy, replacement file, header item, cookie
                // string and the last two flags therefore keep the defaults declared next to them,
                // and KeepAlive stays true.
                int param_count = 6;
                dynamic Referer_value = null;
                dynamic UserAgent_value = null;
                dynamic KeepAlive_value = null;
                dynamic Proxy_value = null;
                dynamic ResultReplace_value = null;
                dynamic ProxyIP_value = null;
                dynamic ProxyPort_value = null;
                dynamic RequestHeaderItem_value = null;
                dynamic cookiese_value = null;
                dynamic no_redirect_value = null;
                dynamic 模拟浏览器输出_value = null;
                dynamic request_header = null;
                // Links caps the download loop below at one pass, so a failed request is not
                // retried. Timeout is handed to ReadHtmlFromURL as it is.
                int Links = 1;
                long Timeout = 30000;
                string Encode = "";
                if (param_count > 3)
                {
                    // Encode is still empty when compared with "auto", so the comparison is false
                    // and the charset becomes "utf-8". That non-empty value later makes the error
                    // path decode with Encoding.GetEncoding instead of detecting the charset.
                    Encode = Encode == "auto" ? "" : "utf-8";
                }
                bool AllowAutoRedirect = false;
                if (param_count > 4)
                {
                    AllowAutoRedirect = true;	//是否允许自动转向
                }
                string ContentType = "";
                if (param_count > 5)
                {
                    // The index address is placed in the ContentType slot, which ReadHtmlFromURL
                    // receives as its sixth argument.
                    ContentType = chinaz_index_url.ToString();
                }
                string Referer = "";
                if (param_count > 6)
                {
                    Referer = Referer_value.ToString();
                }
                string UserAgent = "";
                if (param_count > 7)
                {
                    UserAgent = UserAgent_value.ToString();
                }
                bool KeepAlive = true;
                if (param_count > 8)
                {
                    KeepAlive = KeepAlive_value;
                }
                string Proxy = "";
                if (param_count > 9)
                {
                    Proxy = Proxy_value.ToString();
                }
                string ResultReplace = "";
                if (param_count > 10)
                {
                    ResultReplace = ResultReplace_value.ToString();
                    if (ResultReplace.Trim() != string.Empty)
                    {
                        ResultReplace = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResultReplace);
                    }
                }
                string ProxyIP = "";
                string ProxyPort = "";
                if (param_count > 11)
                {
                    ProxyIP = ProxyIP_value.ToString();
                    ProxyPort = ProxyPort_value.ToString();
                }
                string RequestHeaderItem = "";
                if (param_count > 13)
                {
                    RequestHeaderItem = RequestHeaderItem_value.ToString();
                }
                string cookiese = "";
                if (param_count > 14)
                {
                    cookiese = cookiese_value.ToString();
                }
                bool no_redirect = false;
                if (param_count > 15)
                {
                    no_redirect = no_redirect_value;
                }
                bool 模拟浏览器输出 = false;
                if (param_count > 16)
                {
                    模拟浏览器输出 = 模拟浏览器输出_value;
                }
                CookieContainer cookieContainer = null;
                // With cookie_mode at 1, the shared cookies field is reused when it is set, and
                // otherwise a new container is created. If cookies holds something other than a
                // CookieContainer, the as cast yields null and that null is what gets passed on.
                if (cookie_mode > 0)
                {
                    if (cookies != null)
                    {
                        cookieContainer = cookies as CookieContainer;
                    }
                    else
                    {
                        cookieContainer = new CookieContainer();
                    }
                }
                Dictionary<string, string> requestHeader = null;
                // Extra request headers are attached only when cookie_mode is above 1. It is 1
                // here, so requestHeader reaches ReadHtmlFromURL as null.
                if (cookie_mode > 1)
                {
                    if (request_header != null)
                    {
                        requestHeader = request_header as Dictionary<string, string>;
                    }
                }
                #region 读取网页内容====================================================给chinaz_url_html赋值
                string chinaz_url_result = string.Empty;
                string chinaz_url_LocationUrl = string.Empty;
                // The status starts as a non-OK word, so the OK test after the download fails
                // unless the request or the error handler sets a real status.
                string chinaz_url_responseStatus = "Error";
                string chinaz_url_responseInfo = string.Empty;

                int chinaz_url_i = 0;

                #region 下载============================给chinaz_url_result赋值
                bool chinaz_url_is_again_download = false;
                System.IO.Stream chinaz_url_stream = null;
                // The counter is raised before the attempt and the success path breaks out, so
                // with Links at 1 there is exactly one try whether it succeeds or throws.
                while (chinaz_url_i < Links)
                {
                    chinaz_url_i++;
                    try
                    {
                        // ReadHtmlFromURL returns the page text and reports the status, response
                        // info, redirect location, a re-download flag and the response stream
                        // through out parameters. Only the text, the status and the stream are
                        // used afterwards.
                        chinaz_url_result = Net.ReadHtmlFromURL(chinaz_url_address, Timeout, cookieContainer, Encode, AllowAutoRedirect, ContentType, Referer, UserAgent, KeepAlive, out chinaz_url_responseStatus, out chinaz_url_responseInfo, out chinaz_url_LocationUrl, Proxy, ResultReplace, ProxyIP, ProxyPort, RequestHeaderItem, cookiese, no_redirect, 模拟浏览器输出, false, requestHeader, out chinaz_url_is_again_download, out chinaz_url_stream);
                        break;
                    }
                    catch (WebException ex)
                    {
                        // A WebException may still carry an HTTP response, for example a 404 page.
                        // In that case the status and the body are taken from that response
                        // instead of from the out parameters.
                        WriteError("读取网页" + chinaz_url_address + "发生错误", ex.Message);
                        if (ex.Response != null)
                        {
                            // An exception raised inside this handler, such as a null from the as
                            // cast, leaves the try statement and reaches the outer catch, which
                            // ends Process with false.
                            HttpWebResponse textReturnHttpWebResponse = ex.Response as HttpWebResponse;
                            //获取操作之后的响应 状态码（这一步就获取到了响应状态码）   
                            chinaz_url_responseStatus = textReturnHttpWebResponse.StatusCode.ToString();

                            // The error body is read through GZip.GetGzipStream into a memory
                            // stream, so a compressed error page is still turned into text for
                            // chinaz_url_result.
                            MemoryStream textReturnMemoryStream = GZip.GetGzipStream(textReturnHttpWebResponse);
                            Encoding chinaz_url_encode;
                            // An empty Encode means the charset is detected from the buffered
                            // bytes. Here Encode is "utf-8" from the option step, so GetEncoding
                            // decides.
                            if (Encode == string.Empty)
                            {
                                chinaz_url_encode = Net.DetectingEncoding(textReturnMemoryStream);
                            }
                            else
                            {
                                chinaz_url_encode = Encoding.GetEncoding(Encode);
                            }
                            StreamReader chinaz_url_reader = new StreamReader(textReturnMemoryStream, chinaz_url_encode);
                            chinaz_url_result = chinaz_url_reader.ReadToEnd();
                        }
                        else
                        {
                            // Without a response, the status becomes the WebExceptionStatus name,
                            // such as Timeout or NameResolutionFailure, which fails the OK test
                            // below.
                            chinaz_url_responseStatus = ex.Status.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions leave the status at its initial "Error". The result
                        // stays empty, and the command fails below.
                        WriteError("读取网页" + chinaz_url_address + "发生错误", ex.Message);
                    }
                }
                #endregion

                if (output_html > 0)//需要输出网页
                {
                    // The body is kept in the field even when the status is not OK. Both the main
                    // regex and the later dekey regex search this field.
                    chinaz_url_html = chinaz_url_result;
                }
                if (cookie_mode > 0)
                {
                    // The container is written back to the shared field, so cookies set by this
                    // response are sent with the 360 and outbound-link requests and with later
                    // runs.
                    cookies = cookieContainer;
                }
                if (cookie_mode <= 2)//该模式下流用于读取网页内容已经结束，要关闭
                {
                    // The stream returned through the out parameter is closed once the text has
                    // been read. It stays null when the call threw before assigning it.
                    if (chinaz_url_stream != null)
                    {
                        chinaz_url_stream.Close(); chinaz_url_stream.Dispose();
                    }
                }
                #endregion
                // HttpStatusCode.OK turns into the string "OK", and it is lower-cased before the
                // comparison. Any other status fails the command below, and nothing is written out.
                if (chinaz_url_responseStatus.ToLower() == "ok")//正常返回
                {
                    #region 先给一些值赋初始值
                    // Each field gets the placeholder first. Every named group in the pattern
                    // below is mandatory, so a match replaces all thirteen fields together and no
                    // match leaves all thirteen at the placeholder. The rank test further down
                    // relies on that.
                    chinaz_baidu_rank = "未获取";
                    outlink = "未获取";
                    innerlink = "未获取";
                    ip_website = "未获取";
                    website_ip = "未获取";
                    website_ip_address = "未获取";
                    domain_age = "未获取";
                    domain_create_time = "未获取";
                    domain_expire_time = "未获取";
                    icp_no = "未获取";
                    company_type = "未获取";
                    company_name = "未获取";
                    icp_date = "未获取";
                    #endregion

                    #region 抓取html并分析========================================================抓取chinaz_url_html 分析chinaz_url_result
                    // The pattern walks the page in order: Baidu rank from the image file name,
                    // outbound and in-site link counts, same-IP site count, then the IP and its
                    // location from a title of the form digits-and-dots followed by bracketed
                    // text. After that come the domain age with its creation and expiry text, and
                    // the ICP number, company type, company name and review date. Each [\S|\s]*?
                    // lazily skips any text between sections. For domain age, text such as
                    // X（创建于A,过期时间为B) gives domain_age X, create time A and expiry B; the age stops
                    // at a space, '<', '^' or the full-width parenthesis.
                    chinaz_baidu_rank_regexp = @"百度权重：</span><a href=""http://rank\.chinaz\.com/\?host=[^""]*"" target=""_blank""><img src=""http://css\.tools\.chinaz\.com/tools/images/public/baiduapp/(?<chinaz_baidu_rank>\d+)\.gif"" />[\S|\s]*?<div><span>出站链接：</span><span id=""outlink""><a href=""[^""]*"" target=""_blank"">(?<outlink>[^<]*)</a></span></div>\s*<div class=""brn""><span>站内链接：</span><span id=""innerlink""><a href=""[^""]*"" target=""_blank"">(?<innerlink>[^<]*)</a> </span></div>[\S|\s]*?<div><span>同IP网站：</span><a href=""[^""]*"" target=""_blank"">(?<ip_website>[^<]*)</a>个</div>\s*<div><span>响应时间：</span><a href=""[^""]*"" id=""timeused""><img src=""[^<]*"" class=""mt10"" /></a></div>\s*<div class=""brn ipmW""><a href=""[^""]*"" target=""_blank"" title=""(?<website_ip>[\.\d]*)\[(?<website_ip_address>[^\]]*)\]"">[^<]*</a></div>[\S|\s]*?域名年龄</a></div>\s*<div class=""SeoMaWr01Right""><div class=""w97-0 brn col-hint02 pl0""><a href=""[^""]*"" target=""_blank"">(?<domain_age>[^ ^<^（]*)（创建于(?<domain_create_time>[^,]*),过期时间为(?<domain_expire_time>[^,]*)\)</a></div></div>[\S|\s]*?<div><span>备案号：</span><a href=""[^""]*"" target=""_blank"">(?<icp_no>[^<]*)</a></div>\s*<div><span>性质：</span><strong>(?<company_type>[^<]*)</strong></div>\s*<div><span>名称：</span><strong>(?<company_name>[^<]*)</strong></div>\s*<div><span>审核时间：</span><strong>(?<icp_date>[^<]*)</strong></div>";

                    int ResultItem = 0;
                    int ExportType = 2;
                    dynamic ExportValue = null;
                    MatchCollection mc = null;
                    int rx_i = -1;
                    Regex rx = null;
                    // With ECMAScript, \d and \s match only ASCII digits and whitespace. That
                    // option may only be combined with IgnoreCase and Multiline, which is the set
                    // used here.
                    RegexOptions regexOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
                    bool is_try = true;
                    // The loop runs Matches once and then takes one match per pass. With two
                    // matches it makes three passes: the first two copy match 0 and then match 1
                    // into the fields, and the third finds rx_i equal to Count and breaks. The
                    // fields end up holding the last match. With zero matches, the first pass
                    // breaks at once.
                    while (true)
                    {
                        try
                        {
                            // The Regex is rebuilt on every pass, and GroupNameFromNumber below
                            // reads the names from this current instance.
                            rx = new Regex(Convert.ToString(chinaz_baidu_rank_regexp), regexOptions);//用来查找的正则表达式           //正则表达式的构造函数
                        }
                        catch (Exception ex)
                        {
                            WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(chinaz_url_html));
                            return false;
                        }
                        bool is_show_error = true;
                        if (ExportType > 2)
                        {
                            is_show_error = ExportValue;
                        }
                        if (is_try == true)
                        {
                            try
                            {   //调用Regex类的Matches方法，把字符串传进去和它一个要进行查的正则表达式,作用找到匹配对象集合 
                                // ToString on a null chinaz_url_html would throw here. That
                                // exception is logged and ends Process with false.
                                mc = rx.Matches(chinaz_url_html.ToString());
                            }
                            catch (Exception ex)
                            {
                                WriteError("AnalyzeText分析时出错1", ex.Message);
                                return false;
                            }
                            if (mc == null)
                            {
                                if (is_show_error)
                                {
                                    WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(chinaz_baidu_rank_regexp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(chinaz_url_html));
                                }
                                is_try = false;
                                break;
                            }
                            else
                            {
                                // Matching starts from the first element. rx_i is shared with the
                                // later regex steps, which reset it themselves.
                                rx_i = 0;
                            }
                        }
                        if (mc != null && rx_i < mc.Count)
                        {
                            try
                            {
                                Match me = mc[rx_i]; rx_i++;
                                // Group 0 is the whole match and is skipped. Because the pattern
                                // has only named groups, numbers 1 onward map to those names in
                                // order.
                                for (int me_i = 1; me_i < me.Groups.Count; me_i++)
                                {
                                    string me_group_name = rx.GroupNameFromNumber(me_i).Trim();
                                    if (me_group_name != string.Empty)
                                    {
                                        // Each group name must match a public instance field of
                                        // this class. Otherwise GetField returns null, SetValue
                                        // throws, and the catch below logs the error and returns
                                        // false. The captured text is stored as a string.
                                        this.GetType().GetField(me_group_name).SetValue(this, me.Groups[me_i].Value);
                                    }
                                }
                                if (ResultItem > 1)
                                {
                                    string matchResult = me.Value;//输出匹配字符串
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteError("AnalyzeText 分析时出错2", ex.Message);
                                return false;
                            }
                            // Clearing is_try makes the following passes skip the Matches call and
                            // go straight to the next match index.
                            is_try = false;
                        }
                        else
                        {
                            // This branch is reached when every match has been copied or when
                            // there were none. It is the loop's only normal exit once mc is set.
                            mc = null;
                            rx_i = -1;
                            rx = null;
                            is_try = false;
                            break;
                        }
                    }
                    // Clears the regex locals. They are declared again, under other names, for the
                    // later steps.
                    mc = null;
                    rx_i = -1;
                    rx = null;
                    #endregion
                    // These two are reset only on the OK path; when the first request fails,
                    // nothing is written out.
                    china_br_360 = "未获取";
                    external_link = "未获取";//外链
                    // The rank still holds the placeholder set above when the page did not match,
                    // and then the notice is shown instead of the further requests.
                    if ((string)chinaz_baidu_rank == "未获取")
                    {
                        WriteLineExternal("暂时未能从chinaz获取到权重信息,如需反馈,请联系微信号：wx_example,感谢");
                    }
                    else
                    {
                        // The 360 query passes the domain as its host argument, wrapped in a
                        // percent-encoded http scheme prefix and a trailing slash.
                        chinaz360rank_url = "https://seo.chinaz.com/ajaxseo.aspx?t=360rank&host=http%3a%2f%2f" + domain + "%2f";
                        string chinaz360rank_url_address = chinaz360rank_url.ToString();
                        int output_html360 = 1;
                        int cookie_mode360 = 1;
                        int param_count360 = 6;
                        dynamic Referer360_value = null;
                        dynamic UserAgent360_value = null;
                        dynamic KeepAlive360_value = null;
                        dynamic Proxy360_value = null;
                        dynamic ResultReplace360_value = null;
                        dynamic ProxyIP360_value = null;
                        dynamic ProxyPort360_value = null;
                        dynamic RequestHeaderItem360_value = null;
                        dynamic cookiese360_value = null;
                        dynamic no_redirect360_value = null;
                        dynamic 模拟浏览器输出360_value = null;
                        dynamic request_header360 = null;
                        int Links360 = 1;
                        long Timeout360 = 30000;
                        string Encode360 = "";
                        if (param_count360 > 3)
                        {
                            Encode360 = Encode360 == "auto" ? "" : "utf-8";
                        }
                        bool AllowAutoRedirect360 = false;
                        if (param_count360 > 4)
                        {
                            AllowAutoRedirect360 = true;
                        }
                        string ContentType360 = "";
                        if (param_count360 > 5)
                        {
                            // The other 360 options are settled exactly as for the first request,
                            // except that the content-type slot takes the domain's SEO page
                            // address instead of the index address.
                            ContentType360 = chinaz_url.ToString();
                        }
                        string Referer360 = "";
                        if (param_count360 > 6)
                        {
                            Referer360 = Referer360_value.ToString();
                        }
                        string UserAgent360 = "";
                        if (param_count360 > 7)
                        {
                            UserAgent360 = UserAgent360_value.ToString();
                        }
                        bool KeepAlive360 = true;
                        if (param_count360 > 8)
                        {
                            KeepAlive360 = KeepAlive360_value;
                        }
                        string Proxy360 = "";
                        if (param_count360 > 9)
                        {
                            Proxy360 = Proxy360_value.ToString();
                        }
                        string ResultReplace360 = "";
                        if (param_count360 > 10)
                        {
                            ResultReplace360 = ResultReplace360_value.ToString();
                            if (ResultReplace360.Trim() != string.Empty)
                            {
                                ResultReplace360 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResultReplace360);
                            }
                        }
                        string ProxyIP360 = "";
                        string ProxyPort360 = "";
                        if (param_count360 > 11)
                        {
                            ProxyIP360 = ProxyIP360_value.ToString();
                            ProxyPort360 = ProxyPort360_value.ToString();
                        }
                        string RequestHeaderItem360 = "";
                        if (param_count360 > 13)
                        {
                            RequestHeaderItem360 = RequestHeaderItem360_value.ToString();
                        }
                        string cookiese360 = "";
                        if (param_count360 > 14)
                        {
                            cookiese360 = cookiese360_value.ToString();
                        }
                        bool no_redirect360 = false;
                        if (param_count360 > 15)
                        {
                            no_redirect360 = no_redirect360_value;
                        }
                        bool 模拟浏览器输出360 = false;
                        if (param_count360 > 16)
                        {
                            模拟浏览器输出360 = 模拟浏览器输出360_value;
                        }
                        CookieContainer cookieContainer360 = null;
                        if (cookie_mode360 > 0)
                        {
                            // At this point cookies holds the container written back after the
                            // first request, so the same container, with whatever that response
                            // set, is reused.
                            if (cookies != null)
                            {
                                cookieContainer360 = cookies as CookieContainer;
                            }
                            else
                            {
                                cookieContainer360 = new CookieContainer();
                            }
                        }
                        Dictionary<string, string> requestHeader360 = null;
                        if (cookie_mode360 > 1)
                        {
                            if (request_header360 != null)
                            {
                                requestHeader360 = request_header360 as Dictionary<string, string>;
                            }
                        }
                        #region 读取网页内容====================================================给chinaz360rank_url_html赋值
                        string chinaz360rank_url_result = string.Empty;
                        string chinaz360rank_url_LocationUrl = string.Empty;
                        // The status again starts non-OK, so a 360 failure that sets no status is
                        // treated as non-OK below.
                        string chinaz360rank_url_responseStatus = "Error";
                        string chinaz360rank_url_responseInfo = string.Empty;
                        int chinaz360rank_url_i = 0;
                        bool chinaz360rank_url_is_again_download = false;
                        System.IO.Stream chinaz360rank_url_stream = null;
                        // One attempt, as with the first request. Exceptions are logged and do not
                        // stop Process; only the later OK test decides whether the 360 text is
                        // parsed.
                        while (chinaz360rank_url_i < Links360)
                        {
                            chinaz360rank_url_i++;
                            try
                            {
                                // Same call shape as the first request, with the 360 address and
                                // its own option values and out variables.
                                chinaz360rank_url_result = Net.ReadHtmlFromURL(chinaz360rank_url_address, Timeout360, cookieContainer360, Encode360, AllowAutoRedirect360, ContentType360, Referer360, UserAgent360, KeepAlive360, out chinaz360rank_url_responseStatus, out chinaz360rank_url_responseInfo, out chinaz360rank_url_LocationUrl, Proxy360, ResultReplace360, ProxyIP360, ProxyPort360, RequestHeaderItem360, cookiese360, no_redirect360, 模拟浏览器输出360, false, requestHeader360, out chinaz360rank_url_is_again_download, out chinaz360rank_url_stream);
                                break;
                            }
                            catch (WebException ex)
                            {
                                WriteError("读取网页" + chinaz360rank_url_address + "发生错误", ex.Message);
                                if (ex.Response != null)
                                {
                                    // As in the first handler, an exception thrown inside this
                                    // catch block leaves through the outer catch and returns
                                    // false.
                                    HttpWebResponse textReturnHttpWebResponse = ex.Response as HttpWebResponse;
                                    //获取操作之后的响应 状态码（这一步就获取到了响应状态码）   
                                    chinaz360rank_url_responseStatus = textReturnHttpWebResponse.StatusCode.ToString();

                                    MemoryStream textReturnMemoryStream = GZip.GetGzipStream(textReturnHttpWebResponse);
                                    Encoding chinaz360rank_url_encode;
                                    if (Encode360 == string.Empty)
                                    {
                                        chinaz360rank_url_encode = Net.DetectingEncoding(textReturnMemoryStream);
                                    }
                                    else
                                    {
                                        chinaz360rank_url_encode = Encoding.GetEncoding(Encode360);
                                    }
                                    StreamReader chinaz360rank_url_reader = new StreamReader(textReturnMemoryStream, chinaz360rank_url_encode);
                                    chinaz360rank_url_result = chinaz360rank_url_reader.ReadToEnd();
                                }
                                else
                                {
                                    chinaz360rank_url_responseStatus = ex.Status.ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteError("读取网页" + chinaz360rank_url_address + "发生错误", ex.Message);
                            }
                        }
                        if (output_html360 > 0)//需要输出网页
                        {
                            // The 360 text is kept in chinaz360rank_url_html even on a non-OK
                            // status, but it is only parsed when the status is OK.
                            chinaz360rank_url_html = chinaz360rank_url_result;
                        }
                        if (cookie_mode360 > 0)
                        {
                            // The container goes back to the shared field before the outbound-link
                            // step reads it again.
                            cookies = cookieContainer360;
                        }
                        if (cookie_mode360 <= 2)//该模式下流用于读取网页内容已经结束，要关闭
                        {
                            if (chinaz360rank_url_stream != null)
                            {
                                chinaz360rank_url_stream.Close(); chinaz360rank_url_stream.Dispose();
                            }
                        }
                        #endregion
                        // A non-OK 360 status leaves china_br_360 at the placeholder. Execution
                        // still continues to the outbound-link step, which does not depend on this
                        // result.
                        if (chinaz360rank_url_responseStatus.ToLower() == "ok")//正常返回
                        {
                            #region 抓取html并分析========================================================抓取chinaz360rank_url_html
                            // The pattern expects a response of the form ({"br360":"digits"}), for
                            // example ({"br360":"3"}), which sets china_br_360 to "3". Because \d*
                            // may match nothing, an empty digit string sets the field to an empty
                            // string instead of the placeholder.
                            string china_br_360_regexp = @"\({""br360"":""(?<china_br_360>\d*)""}\)";
                            int ResultItem360 = 0;
                            int ExportType360 = 2;
                            dynamic ExportValue360 = null;
                            MatchCollection mc360 = null;
                            // rx_i is reset here because the earlier regex loop left it at -1, and
                            // this loop reads it before Matches sets it to 0.
                            rx_i = -1;
                            Regex rx360 = null;
                            RegexOptions regexOptions360 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
                            is_try = true;
                            while (true)
                            {
                                try
                                {
                                    rx360 = new Regex(china_br_360_regexp, regexOptions360);//用来查找的正则表达式           //正则表达式的构造函数
                                }
                                catch (Exception ex)
                                {
                                    WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(chinaz360rank_url_html));
                                    return false;
                                }
                                bool is_show_error360 = true;
                                if (ExportType360 > 2)
                                {
                                    is_show_error360 = ExportValue360;
                                }
                                if (is_try == true)
                                {
                                    try
                                    {   //调用Regex类的Matches方法，把字符串传进去和它一个要进行查的正则表达式,作用找到匹配对象集合 
                                        mc360 = rx360.Matches(chinaz360rank_url_html.ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteError("AnalyzeText分析时出错1", ex.Message);
                                        return false;
                                    }
                                    if (mc360 == null)
                                    {
                                        if (is_show_error360)
                                        {
                                            WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", china_br_360_regexp + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(chinaz360rank_url_html));
                                        }
                                        is_try = false;
                                        break;
                                    }
                                    else
                                    {
                                        rx_i = 0;
                                    }
                                }
                                // Same pass-per-match scheme as the first regex loop. Several
                                // matches overwrite china_br_360 in turn, and the last one wins.
                                if (mc360 != null && rx_i < mc360.Count)
                                {
                                    try
                                    {
                                        Match me = mc360[rx_i]; rx_i++;
                                        for (int me_i = 1; me_i < me.Groups.Count; me_i++)
                                        {
                                            string me_group_name = rx360.GroupNameFromNumber(me_i).Trim();
                                            if (me_group_name != string.Empty)
                                            {
                                                // The group name china_br_360 resolves through
                                                // reflection to the field of that name. A missing
                                                // field ends Process with false.
                                                this.GetType().GetField(me_group_name).SetValue(this, me.Groups[me_i].Value);
                                            }
                                        }
                                        if (ResultItem360 > 1)
                                        {
                                            string matchResult = me.Value;//输出匹配字符串
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteError("AnalyzeText 分析时出错2", ex.Message);
                                        return false;
                                    }
                                    is_try = false;
                                }
                                else
                                {
                                    mc360 = null;
                                    rx_i = -1;
                                    rx360 = null;
                                    is_try = false;
                                    break;
                                }
                            }
                            mc360 = null;
                            rx_i = -1;
                            rx360 = null;
                            #endregion
                        }
                        //外链
                        #region 外链逻辑变量======================================================
                        enkey = "";
                        #endregion

                        // The key is searched for in the first page's text, chinaz_url_html, not
                        // in the 360 response. The dekey value is stored in the enkey field
                        // because the group is named enkey.
                        string enkey_regexp = @"var dekey='(?<enkey>[^']*)'";
                        int ResultItem2 = 0;
                        int ExportType2 = 2;
                        dynamic ExportValue2 = null;
                        MatchCollection mc2 = null;
                        rx_i = -1;
                        Regex rx2 = null;
                        RegexOptions regexOptions2 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
                        bool is_try2 = true;
                        // This step has no loop: the regex is built once and at most one match is
                        // used.
                        try
                        {
                            rx2 = new Regex(enkey_regexp, regexOptions2);//用来查找的正则表达式           //正则表达式的构造函数
                        }
                        catch (Exception ex)
                        {
                            WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(chinaz_url_html));
                            return false;
                        }
                        bool is_show_error2 = true;
                        if (ExportType2 > 2)
                        {
                            is_show_error2 = ExportValue2;
                        }
                        // is_try2 is always true at this point, so Matches runs once and rx_i
                        // becomes 0 whenever a collection is returned.
                        if (is_try2 == true)
                        {
                            try
                            {   //调用Regex类的Matches方法，把字符串传进去和它一个要进行查的正则表达式,作用找到匹配对象集合 
                                mc2 = rx2.Matches(chinaz_url_html.ToString());
                            }
                            catch (Exception ex)
                            {
                                WriteError("AnalyzeText分析时出错1", ex.Message);
                                return false;
                            }
                            if (mc2 == null)
                            {
                                if (is_show_error2)
                                {
                                    WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", enkey_regexp + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(chinaz_url_html));
                                }
                                is_try2 = false;
                            }
                            else
                            {
                                rx_i = 0;
                            }
                        }
                        // Only the first match is read. With no match, enkey stays at its empty
                        // reset value, the outbound-link request below is skipped, and
                        // external_link keeps the placeholder.
                        if (mc2 != null && rx_i < mc2.Count)
                        {
                            try
                            {
                                Match me2 = mc2[rx_i]; rx_i++;
                                for (int me_i = 1; me_i < me2.Groups.Count; me_i++)
                                {
                                    string me_group_name = rx2.GroupNameFromNumber(me_i).Trim();
                                    if (me_group_name != string.Empty)
                                    {
                                        // Sets the enkey field, which is then concatenated into
                                        // the outbound-link address.
                                        this.GetType().GetField(me_group_name).SetValue(this, me2.Groups[me_i].Value);
                                    }
                                }
                                if (ResultItem2 > 1)
                                {
                                    string matchResult = me2.Value;//输出匹配字符串
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteError("AnalyzeText 分析时出错2", ex.Message);
                                return false;
                            }
                            is_try2 = false;

                            try
                            {
                                // Milliseconds since the Unix epoch, rounded to a whole number by
                                // the "0" format. For example, 1.5 seconds after the epoch gives
                                // "1500". The value goes into the address as the "_" query
                                // argument.
                                js_time = (DateTime.UtcNow - DateTime.Parse("1970-01-01 0:0:0")).TotalMilliseconds.ToString("0");
                            }
                            catch (Exception ex)
                            {
                                WriteError("获取js中的秒级时间发生错误", ex.Message);
                                return false;
                            }
                            // The address carries three query arguments in this order: the scraped
                            // key, the domain and the millisecond value just computed.
                            external_link_url = "http://outlink.chinaz.com/oc.ashx?enkey=" + enkey + "&h=" + domain + "&_=" + js_time;
                            string external_link_url_address = external_link_url.ToString();
                            int output_html_ext = 1;
                            int cookie_mode_ext = 1;
                            int param_count_ext = 6;
                            dynamic Referer_ext_value = null;
                            dynamic UserAgent_ext_value = null;
                            dynamic KeepAlive_ext_value = null;
                            dynamic Proxy_ext_value = null;
                            dynamic ResultReplace_ext_value = null;
                            dynamic ProxyIP_ext_value = null;
                            dynamic ProxyPort_ext_value = null;
                            dynamic RequestHeaderItem_ext_value = null;
                            dynamic cookiese_ext_value = null;
                            dynamic no_redirect_ext_value = null;
                            dynamic 模拟浏览器输出_ext_value = null;
                            dynamic request_header_ext = null;
                            int Links_ext = 1;
                            long Timeout_ext = 30000;
                            string Encode_ext = "";
                            if (param_count_ext > 3)
                            {
                                Encode_ext = Encode_ext == "auto" ? "" : "utf-8";
                            }
                            bool AllowAutoRedirect_ext = false;
                            if (param_count_ext > 4)
                            {
                                AllowAutoRedirect_ext = true;
                            }
                            string ContentType_ext = "";
                            if (param_count_ext > 5)
                            {
                                // As with the 360 request, the domain's SEO page address fills the
                                // content-type slot; the other options resolve as in the first
                                // request.
                                ContentType_ext = chinaz_url.ToString();
                            }
                            string Referer_ext = "";
                            if (param_count_ext > 6)
                            {
                                Referer_ext = Referer_ext_value.ToString();
                            }
                            string UserAgent_ext = "";
                            if (param_count_ext > 7)
                            {
                                UserAgent_ext = UserAgent_ext_value.ToString();
                            }
                            bool KeepAlive_ext = true;
                            if (param_count_ext > 8)
                            {
                                KeepAlive_ext = KeepAlive_ext_value;
                            }
                            string Proxy_ext = "";
                            if (param_count_ext > 9)
                            {
                                Proxy_ext = Proxy_ext_value.ToString();
                            }
                            string ResultReplace_ext = "";
                            if (param_count_ext > 10)
                            {
                                ResultReplace_ext = ResultReplace_ext_value.ToString();
                                if (ResultReplace_ext.Trim() != string.Empty)
                                {
                                    ResultReplace_ext = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResultReplace_ext);
                                }
                            }
                            string ProxyIP_ext = "";
                            string ProxyPort_ext = "";
                            if (param_count_ext > 11)
                            {
                                ProxyIP_ext = ProxyIP_ext_value.ToString();
                                ProxyPort_ext = ProxyPort_ext_value.ToString();
                            }
                            string RequestHeaderItem_ext = "";
                            if (param_count_ext > 13)
                            {
                                RequestHeaderItem_ext = RequestHeaderItem_ext_value.ToString();
                            }
                            string cookiese_ext = "";
                            if (param_count_ext > 14)
                            {
                                cookiese_ext = cookiese_ext_value.ToString();
                            }
                            bool no_redirect_ext = false;
                            if (param_count_ext > 15)
                            {
                                no_redirect_ext = no_redirect_ext_value;
                            }
                            bool 模拟浏览器输出_ext = false;
                            if (param_count_ext > 16)
                            {
                                模拟浏览器输出_ext = 模拟浏览器输出_ext_value;
                            }
                            CookieContainer cookieContainer_ext = null;
                            if (cookie_mode_ext > 0)
                            {
                                // cookies now holds the container written back after the 360
                                // request, or after the first request if nothing else replaced it.
                                if (cookies != null)
                                {
                                    cookieContainer_ext = cookies as CookieContainer;
                                }
                                else
                                {
                                    cookieContainer_ext = new CookieContainer();
                                }
                            }
                            Dictionary<string, string> requestHeader_ext = null;
                            if (cookie_mode_ext > 1)
                            {
                                if (request_header_ext != null)
                                {
                                    requestHeader_ext = request_header_ext as Dictionary<string, string>;
                                }
                            }
                            string external_link_url_result = string.Empty;
                            string external_link_url_LocationUrl = string.Empty;
                            // Starts non-OK so that a failure which assigns no status keeps
                            // external_link at the placeholder.
                            string external_link_url_responseStatus = "Error";
                            string external_link_url_responseInfo = string.Empty;

                            int external_link_url_i = 0;

                            #region 下载============================给external_link_url_result赋值
                            bool external_link_url_is_again_download = false;
                            System.IO.Stream external_link_url_stream = null;
                            while (external_link_url_i < Links_ext)
                            {
                                external_link_url_i++;
                                try
                                {
                                    // One attempt with the outbound-link address. Errors are
                                    // logged here and do not end Process.
                                    external_link_url_result = Net.ReadHtmlFromURL(external_link_url_address, Timeout_ext, cookieContainer_ext, Encode_ext, AllowAutoRedirect_ext, ContentType_ext, Referer_ext, UserAgent_ext, KeepAlive_ext, out external_link_url_responseStatus, out external_link_url_responseInfo, out external_link_url_LocationUrl, Proxy_ext, ResultReplace_ext, ProxyIP_ext, ProxyPort_ext, RequestHeaderItem_ext, cookiese_ext, no_redirect_ext, 模拟浏览器输出_ext, false, requestHeader_ext, out external_link_url_is_again_download, out external_link_url_stream);
                                    break;
                                }
                                catch (WebException ex)
                                {
                                    WriteError("读取网页" + external_link_url_address + "发生错误", ex.Message);
                                    if (ex.Response != null)
                                    {
                                        HttpWebResponse textReturnHttpWebResponse = ex.Response as HttpWebResponse;
                                        //获取操作之后的响应 状态码（这一步就获取到了响应状态码）   
                                        external_link_url_responseStatus = textReturnHttpWebResponse.StatusCode.ToString();

                                        MemoryStream textReturnMemoryStream = GZip.GetGzipStream(textReturnHttpWebResponse);
                                        Encoding external_link_url_encode;
                                        if (Encode_ext == string.Empty)
                                        {
                                            external_link_url_encode = Net.DetectingEncoding(textReturnMemoryStream);
                                        }
                                        else
                                        {
                                            external_link_url_encode = Encoding.GetEncoding(Encode_ext);
                                        }
                                        StreamReader external_link_url_reader = new StreamReader(textReturnMemoryStream, external_link_url_encode);
                                        external_link_url_result = external_link_url_reader.ReadToEnd();
                                    }
                                    else
                                    {
                                        external_link_url_responseStatus = ex.Status.ToString();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteError("读取网页" + external_link_url_address + "发生错误", ex.Message);
                                }
                            }
                            #endregion

                            if (output_html_ext > 0)//需要输出网页
                            {
                                // The response text is kept in external_link_url_html for the
                                // regex below, even when the status is not OK.
                                external_link_url_html = external_link_url_result;
                            }
                            if (cookie_mode_ext > 0)
                            {
                                // Writing the container back keeps the shared cookies current for
                                // the next run.
                                cookies = cookieContainer_ext;
                            }
                            if (cookie_mode_ext <= 2)//该模式下流用于读取网页内容已经结束，要关闭
                            {
                                if (external_link_url_stream != null)
                                {
                                    external_link_url_stream.Close(); external_link_url_stream.Dispose();
                                }
                            }
                            // Only an OK response is parsed. Any other status leaves external_link
                            // at the placeholder, and Process still goes on to write the outputs.
                            if (external_link_url_responseStatus.ToLower() == "ok")//正常返回
                            {
                                #region 抓取html并分析========================================================抓取external_link_url_html
                                // The pattern takes the quoted text after result:. For example,
                                // result:"120" sets external_link to "120". Quotes cannot appear
                                // inside the captured value.
                                string external_link_regexp = @"result:""(?<external_link>[^""]*)""";
                                int ResultItem3 = 0;
                                int ExportType3 = 2;
                                dynamic ExportValue3 = null;
                                MatchCollection mc3 = null;
                                rx_i = -1;
                                Regex rx3 = null;
                                RegexOptions regexOptions3 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
                                bool is_try3 = true;
                                // Same pass-per-match loop as the earlier steps, so the last match
                                // decides external_link.
                                while (true)
                                {
                                    try
                                    {
                                        rx3 = new Regex(external_link_regexp, regexOptions3);//用来查找的正则表达式           //正则表达式的构造函数
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(external_link_url_html));
                                        return false;
                                    }
                                    bool is_show_error3 = true;
                                    if (ExportType3 > 2)
                                    {
                                        is_show_error3 = ExportValue3;
                                    }
                                    if (is_try3 == true)
                                    {
                                        try
                                        {   //调用Regex类的Matches方法，把字符串传进去和它一个要进行查的正则表达式,作用找到匹配对象集合 
                                            mc3 = rx3.Matches(external_link_url_html.ToString());
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteError("AnalyzeText分析时出错1", ex.Message);
                                            return false;
                                        }
                                        if (mc3 == null)
                                        {
                                            if (is_show_error3)
                                            {
                                                WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", external_link_regexp + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(external_link_url_html));
                                            }
                                            is_try3 = false;
                                            break;
                                        }
                                        else
                                        {
                                            rx_i = 0;
                                        }
                                    }
                                    if (mc3 != null && rx_i < mc3.Count)
                                    {
                                        try
                                        {
                                            Match me = mc3[rx_i]; rx_i++;
                                            for (int me_i = 1; me_i < me.Groups.Count; me_i++)
                                            {
                                                string me_group_name = rx3.GroupNameFromNumber(me_i).Trim();
                                                if (me_group_name != string.Empty)
                                                {
                                                    // The group name external_link must name a public
                                                    // field, as with the other groups. A missing field
                                                    // returns false.
                                                    this.GetType().GetField(me_group_name).SetValue(this, me.Groups[me_i].Value);
                                                }
                                            }
                                            if (ResultItem3 > 1)
                                            {
                                                string matchResult = me.Value;//输出匹配字符串
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteError("AnalyzeText 分析时出错2", ex.Message);
                                            return false;
                                        }
                                        is_try3 = false;
                                    }
                                    else
                                    {
                                        mc3 = null;
                                        rx_i = -1;
                                        rx3 = null;
                                        is_try3 = false;
                                        break;
                                    }
                                }
                                mc3 = null;
                                rx_i = -1;
                                rx3 = null;

                                #endregion
                            }
                        }
                        // Clears the dekey step's locals whether or not a key was found.
                        mc2 = null;
                        rx_i = -1;
                        rx2 = null;
                    }
                }
                else
                {
                    // The failing status name, such as NotFound or Timeout, is passed as the error
                    // detail, and no output variables are written.
                    WriteError("从chinaz获取权重信息发生错误", chinaz_url_responseStatus);
                    return false;
                }
                //获取返回结果并输出
                base.Variables[OutParamNames[0]] = chinaz_baidu_rank;
                base.Variables[OutParamNames[1]] = china_br_360;
                base.Variables[OutParamNames[2]] = external_link;
                base.Variables[OutParamNames[3]] = outlink;
                base.Variables[OutParamNames[4]] = innerlink;
                base.Variables[OutParamNames[5]] = ip_website;
                base.Variables[OutParamNames[6]] = website_ip;
                base.Variables[OutParamNames[7]] = website_ip_address;
                base.Variables[OutParamNames[8]] = domain_age;
                base.Variables[OutParamNames[9]] = domain_create_time;
                base.Variables[OutParamNames[10]] = domain_expire_time;
                base.Variables[OutParamNames[11]] = icp_no;
                base.Variables[OutParamNames[12]] = company_type;
                base.Variables[OutParamNames[13]] = company_name;
                base.Variables[OutParamNames[14]] = icp_date;
                // Called only after all fifteen variables have been assigned.
                base.FirstOutput();
                return true;
            }
            catch (Exception ex)
            {
                // Catches anything not handled inside, such as a missing first parameter, a short
                // output name list or a throw from inside a WebException handler. Any of these
                // ends the command with false.
                base.WriteError("从chinaz获取权重信息发生错误",ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Accepts every configuration without inspecting it.
        /// </summary>
        public override bool Check()
        {
            return true;
        }
        /// <summary>
        /// Returns null and shows no dialog; the input elements and command line are not read.
        /// </summary>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }
        /// <summary>
        /// Has no body. Process checks no flag that this method could set.
        /// </summary>
        public override void StopChild()
        {
        }
        
    }
}
