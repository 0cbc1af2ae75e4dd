/*
 * Looks up expiry details for one domain. Process builds a lookup URL from the first parameter and
 * fetches it with up to three attempts through CrazyRobotTools.Net.ReadHtmlFromURL. When the
 * status is OK and the page lacks a server-failure marker, it walks every regex match of a result
 * div in order. Each match is written by reflection into the public field named after the regex
 * group, cleaned of HTML, and routed by its 1-based position into one of six result fields.
 * Unfilled results keep a retry message before all six are copied to the output variables; the
 * cookie container persists in a field between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolsaRen;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Data.OleDb;
using CrazyRobotTools;
using System.Web;
using System.Security.Cryptography;
namespace CR_Plugin
{
    /// <summary>域名到期查询插件：抓取指定域名的年龄、状态、创建时间、到期时间、删除时间及删除倒计时。</summary>
    public class 域名到期查询 : SolsaRen.CRPlugin
    {
        /// <summary>
        /// Domain taken from the first input parameter and appended to the lookup URL's query
        /// string as given.
        /// </summary>
        public dynamic domain = default(object);
        public dynamic UserAgent = default(object);
        public dynamic tt = default(object);
        /// <summary>
        /// Placeholder text that every result field starts with, so any value the page does not
        /// yield is reported as this message.
        /// </summary>
        public dynamic no_message = default(object);
        /// <summary>
        /// These six result fields are filled by match position: first match to age, then status,
        /// creation time, expiry time, deletion time and deletion countdown.
        /// </summary>
        public dynamic doman_age = default(object);
        public dynamic doman_status = default(object);
        public dynamic doman_create_time = default(object);
        public dynamic doman_end_time = default(object);
        public dynamic doman_delete_time = default(object);
        public dynamic doman_delete_sort = default(object);
        public dynamic check_url = default(object);
        /// <summary>
        /// Text of the last fetched page; the regex runs against it and the failure-marker check
        /// reads it.
        /// </summary>
        public dynamic check_html = default(object);
        /// <summary>
        /// Holds the CookieContainer between Process calls on this instance; it is null until the
        /// first call stores one.
        /// </summary>
        public dynamic cookies = default(object);
        /// <summary>
        /// Pattern whose named group must equal the name of a public field of this class, because
        /// each group value is written to the field of that name by reflection.
        /// </summary>
        public dynamic domain_extime_values_exp = default(object);
        /// <summary>
        /// 1-based position of the current match, reset to 0 at the start of each parsing pass; it
        /// selects which result field receives the cleaned value.
        /// </summary>
        public dynamic isnum = default(object);
        /// <summary>
        /// Receives each match's group text by reflection, then is replaced by its HTML-cleaned
        /// form.
        /// </summary>
        public dynamic domain_extime_values = default(object);
        /// <summary>
        /// Usage text: one input domain and six output variables, in the same order the results are
        /// assigned to OutParamNames at the end of Process.
        /// </summary>
        public override string GetHelp
        {
            get
            {
                return "域名到期查询(\"待查询的域名\",输出到 域名年龄,输出到 域名状态,输出到 域名创建时间,输出到 域名到期时间,输出到 域名删除时间,输出到 删除倒计时);";
            }
        }
        /// <summary>
        /// No expression pattern is supplied; an empty string is returned.
        /// </summary>
        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }
        public override string PluginName
        {
            get
            {
                return "域名到期查询";
            }
        }
        public override string Intro
        {
            get
            {
                return "域名到期查询";
            }
        }
        /// <summary>
        /// Returns false on a setup, regex or unexpected error; returns true otherwise, including
        /// when the fetch failed and the outputs still hold the placeholder.
        /// </summary>
        protected override bool Process()
        {
            try
            {
                domain = ParamValues[0].toString();
                dynamic stripOption = null;
                dynamic noHtmlOption = null;
                int clearOptionCount = 1;
                dynamic tryingOption = null;
                int indexOutCount = 1;
                int analyzeOptionCount = 2;
                dynamic headerOption = null;
                dynamic clearJsOption = null;
                dynamic cookieModeOption = null;
                dynamic globalCookieOption = null;
                dynamic refererPatchOption = null;
                int saveHtmlCount = 1;
                int cookieOptionCount = 1;
                // With readOptionCount fixed at 14, the branches guarded by > 3 through > 13 run
                // and those guarded by > 14 and above are skipped, so the referer patch, global
                // cookie, cookie mode and clear-JS options keep their empty or false defaults.
                int readOptionCount = 14;
                string url;
                long TryTimes;
                long _timeout;
                string Encode;
                bool allowAutoRedirect;
                string Referer;
                string Method;
                string acceptLanguage;
                bool keepAlive;
                string X_Real_IP;
                string addMicrosecond;
                string CustomerAccept;
                string CustomerContentType;
                string userAgentText;
                string setReferer_patch;
                bool CookieIsUseGlobal;
                bool setCookieMode;
                bool isClearJsAndCss;
                // Sent as the request's user agent, since the > 13 branch copies it into
                // userAgentText.
                UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36";
                try
                {
                    tt = (DateTime.UtcNow - DateTime.Parse("1970-01-01 0:0:0")).TotalMilliseconds.ToString("0"); //取js里对应的毫时间
                }
                catch (Exception ex)
                {
                    WriteError("获取js中的秒级时间发生错误", ex.Message);
                    return false;
                }
                no_message = "获取失败,请重试...";
                doman_age = no_message;
                doman_status = no_message;
                doman_create_time = no_message;
                doman_end_time = no_message;
                doman_delete_time = no_message;
                doman_delete_sort = no_message;
                // The page address is kept in check_url so it can also serve as the Referer below.
                check_url = "http://tool.chinaz.com/DomainDel/?wd=" + domain;
                url = check_url.ToString();
                // Up to three attempts, each with a 30000 millisecond timeout.
                TryTimes = 3;
                _timeout = 30000;
                Encode = string.Empty;
                if (readOptionCount > 3)
                {
                    // Encode is empty rather than "auto", so this yields "utf-8"; the error-body
                    // reader below then uses UTF-8 instead of detecting the encoding.
                    Encode = (Encode == "auto" ? string.Empty : "utf-8".ToString());
                }
                allowAutoRedirect = false;
                if (readOptionCount > 4)
                {
                    allowAutoRedirect = true;
                }
                Referer = string.Empty;
                if (readOptionCount > 5)
                {
                    // The Referer is the lookup URL itself.
                    Referer = check_url.ToString();
                }
                Method = string.Empty;
                if (readOptionCount > 6)
                {
                    Method = "".ToString();
                }
                acceptLanguage = string.Empty;
                if (readOptionCount > 7)
                {
                    acceptLanguage = "".ToString();
                }
                // Keep-alive is true whether or not the branch runs.
                keepAlive = true;
                if (readOptionCount > 8)
                {
                    keepAlive = true;
                }
                X_Real_IP = string.Empty;
                if (readOptionCount > 9)
                {
                    X_Real_IP = "".ToString();
                }
                addMicrosecond = string.Empty;
                if (readOptionCount > 10)
                {
                    addMicrosecond = "".ToString();
                    // An empty value is left as is; only a non-empty one is turned into a path
                    // under the application base directory.
                    if (addMicrosecond.Trim() != string.Empty)
                    {
                        addMicrosecond = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, addMicrosecond);
                    }
                }
                CustomerAccept = string.Empty;
                CustomerContentType = string.Empty;
                if (readOptionCount > 11)
                {
                    CustomerAccept = "".ToString();
                    CustomerContentType = "".ToString();
                }
                userAgentText = string.Empty;
                if (readOptionCount > 13)
                {
                    userAgentText = UserAgent.ToString();
                }
                setReferer_patch = string.Empty;
                if (readOptionCount > 14)
                {
                    setReferer_patch = refererPatchOption.ToString();
                }
                CookieIsUseGlobal = false;
                if (readOptionCount > 15)
                {
                    CookieIsUseGlobal = globalCookieOption;
                }
                setCookieMode = false;
                if (readOptionCount > 16)
                {
                    setCookieMode = cookieModeOption;
                }
                isClearJsAndCss = false;
                if (readOptionCount > 17)
                {
                    isClearJsAndCss = clearJsOption;
                }
                // Reuses the container stored by an earlier call; if the stored object is not a
                // CookieContainer, the as cast gives null.
                CookieContainer cookieCode = null;
                if (cookieOptionCount > 0)
                {
                    if (cookies != null)
                    {
                        cookieCode = cookies as System.Net.CookieContainer;
                    }
                    else
                    {
                        cookieCode = new System.Net.CookieContainer();
                    }
                }
                // With cookieOptionCount at 1 this branch is skipped, so no extra header
                // dictionary is passed.
                Dictionary<string, string> dictionaty = null;
                if (cookieOptionCount > 1)
                {
                    if (headerOption != null)
                    {
                        dictionaty = headerOption as System.Collections.Generic.Dictionary<string, string>;
                    }
                }
                string responseText = string.Empty;
                string responseUrl = string.Empty;
                string status = "Error";
                string statusDescription = string.Empty;
                int attempt = 0;
                bool success = false;
                System.IO.Stream responseStream = null;
                // Exits on the first call that returns without throwing; each exception is logged
                // and another attempt made, so after three failures responseText holds the last
                // error body or stays empty.
                while (attempt < TryTimes)
                {
                    attempt++;
                    try
                    {
                        responseText = CrazyRobotTools.Net.ReadHtmlFromURL(url, _timeout, cookieCode, Encode, allowAutoRedirect, Referer, Method, acceptLanguage, keepAlive, out status, out statusDescription, out responseUrl, X_Real_IP, addMicrosecond, CustomerAccept, CustomerContentType, userAgentText, setReferer_patch, CookieIsUseGlobal, setCookieMode, isClearJsAndCss, dictionaty, out success, out responseStream);

                        break; //正确返回后直接结束循环
                    }
                    catch (WebException webex)
                    {
                        WriteError("读取网页" + url + "发生错误", webex.Message);
                        if (webex.Response != null)
                        {
                            // An HTTP error response still carries a body: the status becomes the
                            // status code name and the gzip-aware stream is read so the error page
                            // ends up in check_html.
                            HttpWebResponse resp0 = webex.Response as HttpWebResponse;
                            status = resp0.StatusCode.ToString();
                            System.IO.MemoryStream rs0 = CrazyRobotTools.GZip.GetGzipStream(resp0);
                            Encoding _encoding0;
                            if (Encode == string.Empty)
                            {
                                _encoding0 = CrazyRobotTools.Net.DetectingEncoding(rs0);
                            }
                            else
                            {
                                _encoding0 = Encoding.GetEncoding(Encode);
                            }
                            System.IO.StreamReader sr = new System.IO.StreamReader(rs0, _encoding0);
                            responseText = sr.ReadToEnd();
                        }
                        else
                        {
                            // Without a response, such as on a timeout or DNS failure, the status
                            // is the WebExceptionStatus name, which never equals "ok".
                            status = webex.Status.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteError("读取网页" + url + "发生错误", ex.Message);
                    }
                }
                if (saveHtmlCount > 0)
                {
                    check_html = responseText;
                }
                if (cookieOptionCount > 0)
                {
                    // Stores the container back so cookies set by this response are sent on the
                    // next call.
                    cookies = cookieCode;
                }
                // cookieOptionCount is 1, so any response stream returned by the reader is closed
                // here.
                if (cookieOptionCount <= 2 && responseStream != null)
                {
                    responseStream.Close();
                    responseStream.Dispose();
                }
                // Compared in lower case, so an "OK" status from the reader or an HttpStatusCode
                // name passes.
                if (status.ToLower() == "ok")
                {
                    // A page containing this failure marker is not parsed, leaving every output at
                    // the placeholder.
                    if (!check_html.Contains("服务器请求失败"))
                    {
                        // Matches a div whose class starts with "fr zTContrig", capturing lazily
                        // up to the first closing div; a nested div inside it would end the
                        // capture early.
                        domain_extime_values_exp = @"<div class=""fr zTContrig[^""]*?"">(?<domain_extime_values>[\S|\s]*?)</div>";
                        MatchCollection matches = null;
                        int index = -1;
                        Regex reg = null;
                        RegexOptions regOptions = (RegexOptions.IgnoreCase) | (RegexOptions.Multiline) | (RegexOptions.ECMAScript);
                        bool firstLoop = true;//首次循环
                        // Each pass handles one match and advances index; the loop ends only
                        // through a break once the matches run out.
                        while (true)
                        {
                            if (indexOutCount > 0)
                            {
                                isnum = 0;
                            }
                            try
                            {
                                reg = new Regex(System.Convert.ToString(domain_extime_values_exp), regOptions);//new正则实例时可以传入正则选项参数
                            }
                            catch (Exception ex)
                            {
                                WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + System.Convert.ToString(check_html));
                                return false;//如果直接使用new Regex传入如下的选项：RegexOptions.ECMAScript，此选项不能与 RefexOptions.IgnorePatternWhitespace 结合使用，则会抛出异常
                            }
                            // analyzeOptionCount is 2, so isTrying stays true and a missing match
                            // would be logged.
                            bool isTrying = true;
                            if (analyzeOptionCount > 2)
                            {
                                isTrying = tryingOption;
                            }
                            // Matches are computed once on the first pass; later passes reuse the
                            // same collection and move index forward.
                            if (firstLoop)
                            {
                                try
                                {
                                    matches = reg.Matches(check_html.ToString());//可传入匹配开始位置的参数
                                }
                                catch (Exception ex)
                                {
                                    WriteError("AnalyzeText分析时出错1", ex.Message);
                                    return false;
                                }
                                if (matches == null)
                                {
                                    if (isTrying)
                                    {
                                        WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", System.Convert.ToString(domain_extime_values_exp) + "\r\n-------------------------------------------------------\r\n" + System.Convert.ToString(check_html));
                                    }
                                    firstLoop = false;
                                    break;
                                }
                                index = 0;
                                if (indexOutCount > 0)
                                {
                                    isnum = 1;
                                }
                            }
                            // Trace: pass one takes match 0, index becomes 1, isnum 1 goes to
                            // doman_age; pass two gives isnum 2 for doman_status; pass six fills
                            // doman_delete_sort. A seventh or later match is cleaned but reaches
                            // no result field.
                            if (matches != null && index < matches.Count)
                            {
                                try
                                {
                                    Match mc = matches[index];
                                    index++;
                                    //命名组匹配
                                    for (int i = 1; i < (mc.Groups.Count); i++)
                                    {
                                        // Group 0 is the whole match, so the loop starts at 1; if
                                        // a group name has no matching public field, GetField
                                        // returns null and the exception path returns false.
                                        string groupName = reg.GroupNameFromNumber(i).Trim();
                                        if (groupName != string.Empty)
                                        {
                                            this.GetType().GetField(groupName).SetValue(this, mc.Groups[i].Value);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteError("AnalyzeText 分析时出错2", ex.Message);
                                    return false;
                                }
                                if (indexOutCount > 0)
                                {
                                    isnum = index;
                                }
                                firstLoop = false;
                            }
                            else
                            {
                                // index has reached matches.Count, so parsing state is reset and
                                // the loop ends with all found values already assigned.
                                if (indexOutCount > 0)
                                {
                                    isnum = index;
                                }
                                matches = null;
                                index = -1;
                                reg = null;
                                firstLoop = false;
                                break;
                            }
                            bool nohtml = false;
                            // clearOptionCount is 1, so nohtml stays false and stripFlag stays
                            // true, sending every value through ClearHtml with stripping on.
                            if (clearOptionCount > 1)
                            {
                                nohtml = noHtmlOption;
                            }
                            bool stripFlag = true;
                            if (clearOptionCount > 2)
                            {
                                stripFlag = stripOption;
                            }
                            string tags = domain_extime_values.ToString();
                            if (nohtml)
                            {
                                tags = ClearHtml.ClearHtmlClass.HtmlStripTags(tags, true, true, stripFlag);
                                domain_extime_values = tags;
                            }
                            else
                            {
                                domain_extime_values = ClearHtml.ClearHtmlClass.ClearHtml(tags, stripFlag);
                            }
                            if (isnum == 1)
                            {
                                doman_age = domain_extime_values;
                            }
                            if (isnum == 2)
                            {
                                doman_status = domain_extime_values;
                            }
                            if (isnum == 3)
                            {
                                doman_create_time = domain_extime_values;
                            }
                            if (isnum == 4)
                            {
                                doman_end_time = domain_extime_values;
                            }
                            if (isnum == 5)
                            {
                                doman_delete_time = domain_extime_values;
                            }
                            if (isnum == 6)
                            {
                                doman_delete_sort = domain_extime_values;
                            }
                        }
                    }
                }
                // Results are copied to the caller's variables in the order of the help text;
                // unfilled ones still carry the placeholder.
                Variables[OutParamNames[0]] = doman_age;
                Variables[OutParamNames[1]] = doman_status;
                Variables[OutParamNames[2]] = doman_create_time;
                Variables[OutParamNames[3]] = doman_end_time;
                Variables[OutParamNames[4]] = doman_delete_time;
                Variables[OutParamNames[5]] = doman_delete_sort;
                FirstOutput();
                return true;
            }
            catch (Exception ex)
            {
                // Any error not handled above, such as a null cookie or HTML field during parsing,
                // is logged and reported as failure.
                WriteError("域名到期查询发生错误", ex.Message);
                return false;
            }
        }
        /// <summary>
        /// No argument validation is done; every call is accepted.
        /// </summary>
        public override bool Check()
        {
            return true;
        }
        /// <summary>
        /// The plugin has no configuration dialog, so null is returned.
        /// </summary>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }
        public override void StopChild()
        {

        }
    }
}
