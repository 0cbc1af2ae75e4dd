/*
 * Looks up one domain on a web whois page and turns the returned HTML into nine output variables.
 * Process builds the page address from the first parameter and sets every result field to a
 * failure placeholder. It then fetches the page in up to three attempts, keeping cookies in an
 * instance field between runs. If the final status is OK, one regex walks each label/value row and
 * writes the named groups into the key and value fields by reflection. Each value is cleaned and
 * copied into the field whose label it equals, and all fields are written to the output names in
 * the order GetHelp lists.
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
    /// <summary>
    /// Each run overwrites the public dynamic fields. Apart from cookies and check_html being
    /// reused, one instance should not run two lookups at the same time.
    /// </summary>
    public class whois信息查询 : CRPlugin
    {
        public override string GetHelp
        {
            // Describes one input and nine outputs. Their order matches OutParamNames indexes 0 to
            // 8, which Process fills at the end, so changing one means changing the other.
            get { return "whois信息查询(\"待查询的域名\",输出到 域名,输出到 注册商,输出到 联系人,输出到 联系邮箱,输出到 联系电话,输出到 创建时间,输出到 过期时间,输出到 DNS,输出到 状态);"; }
        }

        public override string ExpressionReg
        {
            // An empty pattern is returned here. The call format is documented only through
            // GetHelp.
            get { return ""; }
        }

        public override string PluginName
        {
            get { return "whois信息查询"; }
        }

        public override string Intro
        {
            get { return "whois信息查询"; }
        }

        /// <summary>
        /// The regex named groups key and value are written into the fields of the same name with
        /// GetType().GetField. Renaming key or value, or adding a group with no matching public
        /// field, makes the extraction step fail.
        /// </summary>
        public dynamic domain, UserAgent, tt, ip, locadat, check_url1, no_message, key, value, reg_Company, contact, email, telphone,
            create_time, end_time, DNS, domain_status, check_html, cookies, domain_exp;
        protected override bool Process()
        {
            try
            {
                #region 变量赋值

                // _Noneobject and _Nothing both hold the empty string. The encoding check below
                // compares against _Automatic, so these values decide which branch runs.
                var _Noneobject = "";
                var _Automatic = "auto";
                var _UTF8 = "utf-8";
                var _Nothing = "";

                #endregion
                // The domain is taken as given and appended to the lookup address without
                // escaping.
                domain = ParamValues[0].toString();

                // These fixed settings pick the branches of the fetch and extraction code below.
                // With the values here, _AnalyzeMatch 4 means a plain replace,
                // _WhileParameterIsObject 3 means a regex replace, _PluralityMatches 1 leaves the
                // key options at their defaults, and cookieMode 1 keeps cookies but sends no extra
                // headers.
                const int _AnalyzeSrc = 3;
                const int _AnalyzeMatch = 4;
                dynamic _PluralityMatchsstr = null;
                var _WhileParameterIsObject = 3;
                dynamic _PluralityMatchstr = null;
                dynamic _PluralityMatch = null;
                var _PluralityMatches = 1;
                dynamic reportNoMatchOption = null;
                var analyzeMode = 2;
                dynamic _PluralityMatches2str = null;
                dynamic _PluralityMatch2str = null;
                dynamic _PluralityMatch2strs = null;
                dynamic _PluralityMatch2strss = null;
                dynamic _PluralityHost = null;
                var saveHtml = 1;
                var cookieMode = 1;
                const int readOptionCount = 14;
                UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36";

                try
                {
                    // Gives milliseconds since 1970 as a whole-number string, even though the
                    // error text says seconds. For example, a difference of 1234.6 ms formats as
                    // "1235".
                    tt = ((((DateTime.UtcNow - DateTime.Parse("1970-01-01 0:0:0")).TotalMilliseconds)).ToString("0"));
                }
                catch (Exception ss)
                {
                    WriteError("获取js中的秒级时间发生错误", ss.Message);
                    return false;
                }

                ip = "";

                locadat = "";

                check_url1 = ("http://whois.chinaz.com/" + domain);

                // Every output starts as this placeholder, so any label the page does not provide
                // is still reported with a readable value instead of null.
                no_message = "获取失败,请重试...";
                key = no_message;
                value = no_message;
                reg_Company = no_message;
                contact = no_message;
                email = no_message;
                telphone = no_message;
                create_time = no_message;
                end_time = no_message;
                DNS = no_message;
                domain_status = no_message;

                string url = check_url1.ToString();

                #region 参数

                var tryCount = 3;
                var timeout = 30000;
                var encoding = _Nothing;
                // readOptionCount is the constant 14, so every block guarded by "> 3" through "> 13"
                // runs and those from "> 14" upward never do. Raising it turns on reserved18 to
                // reserved21, which read variables that are still null.
                if (readOptionCount > 3)
                {
                    // encoding starts empty, which is not equal to "auto", so it always becomes
                    // "utf-8". This means the error path below always decodes with UTF-8 and never
                    // calls DetectingEncoding.
                    encoding = (encoding == _Automatic ? _Nothing : _UTF8.ToString());
                }

                var autoRedirect = false;
                if (readOptionCount > 4)
                {
                    // Redirects are followed because readOptionCount is above 4.
                    autoRedirect = true;
                }

                var referer = _Noneobject;
                if (readOptionCount > 5)
                {
                    // The lookup page is sent as its own Referer.
                    referer = check_url1.ToString();
                }

                var reserved7 = _Nothing;
                if (readOptionCount > 6)
                {
                    reserved7 = (_Nothing).ToString();
                }

                var acceptLanguage = _Noneobject;
                if (readOptionCount > 7)
                {
                    acceptLanguage = (_Nothing).ToString();
                }

                var keepAlive = true;
                if (readOptionCount > 8)
                {
                    // keepAlive is true whether or not this block runs.
                    keepAlive = true;
                }

                var proxy = _Nothing;
                if (readOptionCount > 9)
                {
                    proxy = (_Nothing).ToString();
                }

                var savePack = _Nothing;
                if (readOptionCount > 10)
                {
                    // savePack is empty, so IsNullOrWhiteSpace is true and no path under the
                    // application folder is built.
                    savePack = (_Nothing).ToString();
                    if (!string.IsNullOrWhiteSpace(savePack))
                    {
                        savePack = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, savePack);
                    }
                }

                var username = _Noneobject;
                var password = _Noneobject;
                if (readOptionCount > 11)
                {
                    username = (_Nothing).ToString();
                    password = (_Nothing).ToString();
                }

                var userAgent = _Nothing;
                if (readOptionCount > 13)
                {
                    // The fixed browser user agent set above is passed through here.
                    userAgent = (UserAgent).ToString();
                }

                var reserved18 = _Noneobject;
                if (readOptionCount > 14)
                {
                    reserved18 = (_PluralityHost).ToString();
                }

                var reserved19 = false;
                if (readOptionCount > 15)
                {
                    reserved19 = _PluralityMatch2strss;
                }

                var reserved20 = false;
                if (readOptionCount > 16)
                {
                    reserved20 = _PluralityMatch2strs;
                }

                var reserved21 = false;
                if (readOptionCount > 17)
                {
                    reserved21 = _PluralityMatch2str;
                }

                var cookieContainer = default(CookieContainer);
                // cookieMode is 1, so a container is always present. It is kept in the cookies field
                // after the request, so a later run on the same instance reuses the cookies the
                // site set.
                if (cookieMode > 0)
                {
                    if ((cookies != null))
                    {
                        cookieContainer = cookies as CookieContainer;
                    }
                        //如果是CookieContainer型，则直接读取该值，否则新建
                    else
                    {
                        cookieContainer = new CookieContainer();
                    }
                }

                var header = default(Dictionary<string, string>);
                // With cookieMode at 1, this block is skipped and no extra headers are passed.
                if (cookieMode > 1)
                {
                    if ((_PluralityMatches2str != null))
                    {
                        header = _PluralityMatches2str as Dictionary<string, string>;
                    }
                }

                #endregion

                #region 变量

                // outstatus starts as "Error", so if all three attempts throw without a response,
                // the OK check fails and only placeholders are output.
                var html = string.Empty;
                var responseUrl = string.Empty;
                var outstatus = "Error";
                var statusDescription = string.Empty;
                var times = 0;
                var success = false;
                Stream responseStream = null;

                #endregion

                // The loop stops on the first call that returns without throwing. An exception is
                // logged and the loop tries again, up to tryCount times, 3 here. html keeps
                // whatever the last attempt produced.
                while (times < tryCount)
                {
                    times++;

                    try
                    {
                        html = Net.ReadHtmlFromURL(url, timeout, cookieContainer, encoding, autoRedirect,
                            referer, reserved7, acceptLanguage, keepAlive, out outstatus, out statusDescription,
                            out responseUrl, proxy, savePack, username, password, userAgent, reserved18,
                            reserved19, reserved20, reserved21, header,
                            out success, out responseStream);
                        break;
                    }
                    catch (WebException wex)
                    {
                        WriteError("读取网页" + url + "发生错误", wex.Message);

                        // An error response still carries a body. Its status code becomes
                        // outstatus and its text is read into html, so a later retry can replace
                        // both.
                        if (wex.Response != null)
                        {
                            var rsp = wex.Response as HttpWebResponse;
                            // ReSharper disable once PossibleNullReferenceException
                            outstatus = rsp.StatusCode.ToString();
                            // ReSharper disable once PossibleNullReferenceException
                            var rspstream = GZip.GetGzipStream(rsp);

                            //获取页面编码，如果str编码为空，则自动识别编码
                            Encoding contentencoding;
                            if (encoding == string.Empty)
                            {
                                contentencoding = Net.DetectingEncoding(rspstream);
                            }
                            else
                            {
                                contentencoding = Encoding.GetEncoding(encoding);
                            }

                            // ReSharper disable once AssignNullToNotNullAttribute
                            var myStreamReader = new StreamReader(rspstream, contentencoding);

                            html = myStreamReader.ReadToEnd();
                        }
                        else
                        {
                            outstatus = wex.Status.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteError("读取网页" + url + "发生错误", ex.Message);
                    }
                }

                // The fetched page is kept in check_html, and the extraction regex reads from that
                // field, not from html. Setting saveHtml to 0 would leave the regex running on the
                // previous run's page.
                if (saveHtml > 0)
                {
                    check_html = html;
                }

                if (cookieMode > 0)
                {
                    // Storing the container here is what lets the next Process call on this
                    // instance send the same cookies.
                    cookies = cookieContainer;
                }

                //续传读取状态
                if ((cookieMode <= 2) && (!(responseStream == null)))
                {
                    // ReSharper disable once PossibleNullReferenceException
                    responseStream.Close();
                    responseStream.Dispose();
                }

                // Extraction runs only when the status text equals "ok" ignoring case, as
                // HttpStatusCode.OK formats to "OK". For any other status, the fields keep the
                // placeholder.
                if (outstatus.ToLower() == ("OK".ToLower()))
                {
                    // Each match pairs the text of a left-hand div as key with the next right-hand
                    // div as value. [\S|\s]*? is lazy and matches any character including
                    // newlines, so a row can span lines without Singleline.
                    domain_exp = "<div class=\"fl WhLeList-left\">(?<key>[\\S|\\s]*?)</div>[\\S|\\s]*?<div class=\"fr WhLeList-right[^\"]*?\">(?<value>[\\S|\\s]*?)</div>";

                    #region 提取

                    MatchCollection matches = null;
                    var matchIndex = -1;

                    Regex regex = null;

                    // With ECMAScript, .NET allows only IgnoreCase and Multiline as extra options.
                    // Adding others makes the Regex constructor throw, which the catch below
                    // reports before returning false.
                    var options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;

                    var firstRound = true;

                    // In the first round the matches are collected once and matchIndex is set to
                    // 0. Each later pass handles one match, and the else branch ends the loop when
                    // the index reaches Count. An empty collection ends at once with no error
                    // logged, leaving the placeholders in place.
                    while (true)
                    {
                        try
                        {
                            // The regex is rebuilt from domain_exp on every pass, one pass per
                            // match.
                            regex = new Regex(Convert.ToString(domain_exp), options);
                        }
                        catch (Exception s)
                        {
                            WriteError("AnalyzeText 分析时出错(new Regex)", s.Message + "\r\n\r\n" +
                                                                         Convert.ToString(check_html));
                            return false;
                        }

                        var reportNoMatch = true;
                        // analyzeMode is 2, so reportNoMatch stays true.
                        if (analyzeMode > 2)
                        {
                            reportNoMatch = (reportNoMatchOption);
                        }

                        if (firstRound)
                        {
                            try
                            {
                                matches = regex.Matches(check_html.ToString());
                            }
                            catch (Exception s)
                            {
                                WriteError("AnalyzeText分析时出错1", s.Message);
                                return false;
                            }

                            if ((matches == null))
                            {
                                if (reportNoMatch)
                                {
                                    WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果",
                                        Convert.ToString(domain_exp) +
                                        "\r\n-------------------------------------------------------\r\n" +
                                        Convert.ToString(check_html));
                                }

                                firstRound = false;
                                break;
                            }

                            matchIndex = 0;
                        }

                        if ((matches != null) && (matchIndex < matches.Count))
                        {
                            try
                            {
                                var match = matches[matchIndex];
                                matchIndex += 1;

                                // Group 0 is the whole match, so the loop starts at 1. For this
                                // pattern, the named groups key and value are the ones copied into
                                // fields.
                                for (var i = 1; i < match.Groups.Count; i++)
                                {
                                    var groupName = regex.GroupNameFromNumber(i).Trim();
                                    if (groupName != string.Empty)
                                    {
                                        // GetField returns null when no public field has that
                                        // name. SetValue then throws, and the catch turns that
                                        // into an error and a false result.
                                        GetType().GetField((groupName)).SetValue(this, (match.Groups[i].Value));
                                    }
                                }
                            }
                            catch (Exception s)
                            {
                                WriteError("AnalyzeText 分析时出错2", s.Message);
                                return false;
                            }

                            firstRound = false;
                        }
                        else
                        {
                            matches = null;
                            matchIndex = -1;
                            regex = null;

                            firstRound = false;
                            break;
                        }

                        var wm = false;
                        // _PluralityMatches is 1, so wm stays false and wdjm stays true. The key
                        // therefore goes through ClearHtml with true instead of HtmlStripTags.
                        if (_PluralityMatches > 1)
                        {
                            wm = (_PluralityMatch);
                        }

                        var wdjm = true;
                        if (_PluralityMatches > 2)
                        {
                            wdjm = (_PluralityMatchstr);
                        }

                        string keyText = key.ToString();
                        if (wm)
                        {
                            keyText = ClearHtml.ClearHtmlClass.HtmlStripTags(keyText, true, true, wdjm);
                            key = keyText;
                        }
                        else
                        {
                            key = ClearHtml.ClearHtmlClass.ClearHtml(keyText, wdjm);
                        }

                        try
                        {
                            string valueText = value.ToString();

                            // _WhileParameterIsObject is 3, so the case-insensitive regex replace
                            // runs. For example, "ns1.a.com<br/>ns2.a.com" becomes
                            // "ns1.a.com,ns2.a.com".
                            if (_WhileParameterIsObject == 3 || (_WhileParameterIsObject == 4 && _PluralityMatchsstr == true))
                            {
                                const RegexOptions _Options = RegexOptions.IgnoreCase | RegexOptions.Multiline |
                                                              RegexOptions.ECMAScript;
                                value = Regex.Replace(valueText, "<br/>".ToString(), ",".ToString(), _Options);
                            }
                            else
                            {
                                value = valueText.Replace("<br/>".ToString(), ",".ToString());
                            }
                        }
                        catch (Exception s)
                        {
                            WriteError("替换文字出错", s.Message);
                            return false;
                        }

                        try
                        {
                            string valueText = value.ToString();

                            // _AnalyzeMatch is 4, so the literal text is removed with
                            // string.Replace. In the regex branch, the square brackets would form
                            // a character class and remove each of those characters one by one
                            // instead.
                            if (_AnalyzeMatch == 3)
                            {
                                const RegexOptions _Options = RegexOptions.IgnoreCase | RegexOptions.Multiline |
                                                              RegexOptions.ECMAScript;
                                value = Regex.Replace(valueText,
                                    (@"[whois反查]"),
                                    (_Nothing), _Options);
                            }
                            else
                            {
                                value = valueText.Replace(
                                    Convert.ToString(@"[whois反查]"),
                                    Convert.ToString(_Nothing));
                            }
                        }
                        catch (Exception s)
                        {
                            WriteError("替换文字出错", s.Message);
                            return false;
                        }

                        // _AnalyzeSrc is 3, so wm2 and wdjm2 both end up false, and the value goes
                        // through ClearHtml with false.
                        var wm2 = false;
                        if (_AnalyzeSrc > 1)
                        {
                            wm2 = false;
                        }

                        var wdjm2 = true;
                        if (_AnalyzeSrc > 2)
                        {
                            wdjm2 = false;
                        }

                        string valueHtml = value.ToString();
                        if (wm2)
                        {
                            valueHtml = ClearHtml.ClearHtmlClass.HtmlStripTags(valueHtml, true, true, wdjm2);
                            value = valueHtml;
                        }
                        else
                        {
                            value = ClearHtml.ClearHtmlClass.ClearHtml(valueHtml, wdjm2);
                        }


                        // The cleaned key must equal a label exactly. Rows with other labels are
                        // dropped, and if a label repeats, the later row overwrites the earlier
                        // value.
                        if (key == "注册商")

                        { reg_Company = value; }
                        if (key == "联系人")

                        { contact = value; }
                        if (key == "联系邮箱")

                        { email = value; }
                        if (key == "联系电话")

                        { telphone = value; }
                        if (key == "创建时间")

                        { create_time = value; }
                        if (key == "过期时间")

                        { end_time = value; }
                        if (key == "DNS")

                        { DNS = value; }
                        if (key == "状态")

                        { domain_status = value; }
                    }

                    #endregion
                }

                // Slot 0 echoes the input domain. Slots 1 to 8 hold either the extracted values or
                // the failure placeholder.
                Variables[OutParamNames[0]] = domain;
                Variables[OutParamNames[1]] = reg_Company;
                Variables[OutParamNames[2]] = contact;
                Variables[OutParamNames[3]] = email;
                Variables[OutParamNames[4]] = telphone;
                Variables[OutParamNames[5]] = create_time;
                Variables[OutParamNames[6]] = end_time;
                Variables[OutParamNames[7]] = DNS;
                Variables[OutParamNames[8]] = domain_status;

                FirstOutput();

                return true;
            }
            catch (Exception ss)
            {
                // Any exception not handled above is logged, and the step reports failure without
                // writing outputs.
                WriteError("whois信息查询发生错误", ss.Message);
                return false;
            }
        }



        /// <summary>
        /// No configuration is checked before a run.
        /// </summary>
        public override bool Check()
        {
            return true;
        }

        /// <summary>
        /// No configuration dialog is offered, and null is returned.
        /// </summary>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }


        /// <summary>
        /// There is no background work to stop. A lookup already running finishes its retries on
        /// its own.
        /// </summary>
        public override void StopChild()
        {
        }
    }
}
