/*
 * Looks up a keyword on Baidu's mobile search and reports every position at which result links
 * belong to a given domain, plus the first such position. Process reads the keyword and domain
 * from ParamValues, builds one search URL per page and fetches each page with retries, reusing a
 * single cookie container across pages. It scans each page's HTML with a regex and counts matches
 * across all pages to get absolute positions. It compares each result's domain with the target and
 * writes both results to the two output variables. The public fields act as shared state, and some
 * are read or written by name through reflection.
 */
using SolsaRen;
using CrazyRobotTools;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;
using System.IO;
using System.Text.RegularExpressions;

namespace CR_Plugin
{
    public class 获取百度移动即时排名 : SolsaRen.CRPlugin
    {
        /// <summary>
        /// Fields are public because reflection finds them by name: check_keyword_en and pn are
        /// read when the URL is built, and order and pageurl are written from regex group names, so
        /// renaming any of them breaks those lookups.
        /// </summary>
        public dynamic check_keyword;
        public dynamic domain;
        public dynamic check_keyword_en;
        public dynamic baidu_index_url;
        public dynamic so_url;
        public dynamic user_agent;
        public dynamic checkrow;
        public dynamic pn;
        public dynamic rn;
        public dynamic pagesize;
        public dynamic check_result;
        public dynamic first_result;
        public dynamic item_all_count;
        public dynamic pager;
        public dynamic baidu_check_url;
        public dynamic baidu_check_url_html;
        public dynamic cookies;
        public dynamic rank_info_exp;
        public dynamic order;
        public dynamic pageurl;
        public override string GetHelp
        {
            get
            {
                // The sample call gives the keyword, the domain, then two output variables, in the
                // same order Process reads ParamValues[0..1] and writes OutParamNames[0..1].
                return "获取百度移动即时排名(\"长尾词挖掘\",\"www.5118.com\",输出到 所有百度移动排名位置,输出到 百度移动第一个排名位置);";
            }
        }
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
                return "获取百度移动即时排名";
            }
        }
        public override string Intro
        {
            get
            {
                return "获取指定关键词百度移动即时排名,输出所有排名位置并用逗号分割";
            }

        }
        /// <summary>
        /// Returns false after logging when URL building, regex parsing, the pause or trimming
        /// fails. A failed page fetch only skips that page's parsing.
        /// </summary>
        protected override bool Process()
        {
            try
            {
                // Both inputs are required: a missing index or a null value throws and is caught
                // by the outer handler.
                check_keyword = base.ParamValues[0].toString();
                domain = base.ParamValues[1].toString();
                // These locals are fixed switches that pick branches further down, such as
                // trimming by a character list, reducing each result URL to its domain and saving
                // the fetched HTML.
                int trimJudge = 1;
                int trimCharJudge = 2;
                int itemRealDomainJudge = 1;
                dynamic goNextValue = null;
                int goNextJudge = 2;
                dynamic Headers = null;
                dynamic setHeadersAfterCookieValue = null;
                dynamic keepCookieValue = null;
                dynamic contentEncodingValue = null;
                dynamic reserved18Value = null;
                int saveHtmlJudge = 1;
                int cookiesJudge = 1;
                int httpOptionLevel = 14;
                int stringFormatJudge = 2;
                dynamic keywordEncodingName = null;
                int config_Encoding = 2;
                int domainRealJudge = 1;
                try
                {
                    if (domainRealJudge == 1)
                    {

                        // The target is reduced to its domain here so it can be compared with
                        // result URLs reduced the same way at the match loop. If this throws, the
                        // raw input is kept and the error is only logged.
                        domain = CrazyRobotTools.Net.GetRealDomain(domain.ToString());
                    }
                }
                catch (System.Exception ex)
                {
                    WriteError("GetDomain语句发生错误", ex.Message);
                }
                Encoding IE = null;
                if (config_Encoding >= 3)
                {
                    IE = System.Text.Encoding.GetEncoding(keywordEncodingName.ToString());
                }
                else
                {
                    // config_Encoding is 2, so the keyword is percent-encoded as UTF-8.
                    IE = System.Text.Encoding.UTF8;
                }
                if ("En".ToLower() == "en")//如果缺省为En
                {
                    // The literal comparison is always true, so the keyword is always URL-encoded
                    // before it is put into the query string.
                    check_keyword_en = HttpUtility.UrlEncode(check_keyword.ToString(), IE);//对输入内容进行编码与解码
                }
                else
                {
                    check_keyword_en = HttpUtility.UrlDecode(check_keyword.ToString(), IE);
                }
                baidu_index_url = "https://m.baidu.com/";
                // {0} takes the encoded keyword and {1} the result offset pn; rn=10 in the URL
                // matches the rn field used to step pages.
                so_url = "https://m.baidu.com/s?word={0}&rn=10&pn={1}&bd_ck=0";
                user_agent = "Mozilla/5.0 (iPhone; CPU iPhone OS 10_3 like Mac OS X) AppleWebKit/602.1.50 (KHTML, like Gecko) CriOS/56.0.2924.75 Mobile/14E5239e Safari/602.1";
                checkrow = 100;
                pn = 0;//第几页实际首条
                rn = 10; //每页条目数
                pagesize = 1;
                if (checkrow > rn)//检查的总条数大于每页条目数
                {
                    // Integer division rounds the page count up: checkrow 100 with rn 10 gives
                    // (99/10)+1 = 10 pages; a checkrow of 95 would also give 10.
                    pagesize = (checkrow - 1) / rn + 1;
                }
                check_result = "";
                first_result = "";
                item_all_count = 0;
                pager = 0; //第几页
                do
                {
                    // The offset is the index of the page's first result: pager 0 gives 0, pager 3
                    // gives 30.
                    pn = pager * rn; //第几页实际首条
                    string check_url_before = String.Empty;
                    try
                    {
                        string check_url = String.Empty;
                        if (stringFormatJudge > 1)
                        {
                            // The names are read by reflection in this order, so they line up with
                            // {0} and {1}. If a name matches no public field, GetField returns
                            // null and the resulting exception is logged with that name before
                            // returning false.
                            String[] keyarr = "check_keyword_en;pn".Split(new char[] { ';' });
                            string[] keyvalues = new string[keyarr.Length];
                            for (int i = 0; i < keyarr.Length; i++)
                            {
                                check_url_before = keyarr[i];
                                // For pager 2 this yields the text "20" for pn.
                                keyvalues[i] = this.GetType().GetField(keyarr[i]).GetValue(this).ToString();
                            }
                            string url_format = so_url.ToString();
                            check_url = string.Format(url_format, (object[])keyvalues);
                        }
                        else
                        {
                            check_url = so_url.ToString();
                        }
                        baidu_check_url = check_url;
                    }
                    catch (System.Exception ex)
                    {
                        WriteError("StringFormat运行失败！", check_url_before + "变量" + ex.Message);
                        return false;
                    }
                    string url;//待处理的URL
                    url = baidu_check_url;
                    long ReadHtmlTryTime = 3; //重试次数
                    long HtmlTimeout = 30000; //超时时间
                    string strEncoding = string.Empty;
                    // httpOptionLevel is 14, so every block guarded by "> 13" or lower runs and the
                    // blocks guarded by "> 14" and higher are skipped.
                    if (httpOptionLevel > 3)
                    {
                        // strEncoding starts empty, so this always sets "utf-8", which also makes
                        // the error path below use a fixed encoding instead of detection.
                        strEncoding = (strEncoding == "auto" ? String.Empty : "utf-8");
                    }
                    bool AllowAutoRedirect = false;
                    if (httpOptionLevel > 4)
                    {
                        AllowAutoRedirect = true;
                    }
                    string Referer = string.Empty; //给服务器传递一个引导
                    if (httpOptionLevel > 5)
                    {
                        Referer = baidu_index_url.ToString();
                    }
                    string Accept = string.Empty; //内容接收格式
                    if (httpOptionLevel > 6)
                    {
                        Accept = string.Empty;
                    }
                    string AcceptLanguage = string.Empty; //接受的语言
                    if (httpOptionLevel > 7)
                    {
                        AcceptLanguage = "zh-CN";
                    }
                    bool KeepAlive = true; //设置为持久连接
                    if (httpOptionLevel > 8)
                    {
                        KeepAlive = true;
                    }
                    string PostContent = string.Empty; //Post内容
                    if (httpOptionLevel > 9)
                    {
                        PostContent = "";
                    }
                    string Certificate = string.Empty; //设置身份验证证书文件，如果没有则为空
                    if (httpOptionLevel > 10)
                    {
                        Certificate = @"";
                        if (Certificate.Trim() != String.Empty)
                        {
                            Certificate = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Certificate);
                        }
                    }
                    string Username = string.Empty; //文件验证的用户名
                    string Password = string.Empty; //密码
                    if (httpOptionLevel > 11)
                    {
                        Username = "";
                        Password = "";
                    }
                    string UserAgent = string.Empty;
                    if (httpOptionLevel > 13)
                    {
                        UserAgent = user_agent.ToString();
                    }
                    string Reserved18 = string.Empty;
                    if (httpOptionLevel > 14)
                    {
                        Reserved18 = reserved18Value.ToString();
                    }
                    bool ConntentEncoding = false;
                    if (httpOptionLevel > 15)
                    {
                        ConntentEncoding = contentEncodingValue;
                    }
                    bool KeepCookie = false;
                    if (httpOptionLevel > 16)
                    {
                        KeepCookie = keepCookieValue;
                    }
                    bool SetHeadersAfterCookie = false;
                    if (httpOptionLevel > 17)
                    {
                        SetHeadersAfterCookie = setHeadersAfterCookieValue;
                    }

                    CookieContainer cookieContainer = null;
                    // cookiesJudge is 1: a cookie container is always used, but the custom header
                    // block below is skipped.
                    if (cookiesJudge > 0)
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
                    Dictionary<string, string> Http_Headers = null;
                    if (cookiesJudge > 1)
                    {
                        if (Headers != null)
                        {
                            Http_Headers = Headers as Dictionary<string, string>;
                        }
                    }
                    ///发送Request和接收数据（正式发送请求）
                    string HttpReadData = string.Empty;
                    string strResponseUrl = string.Empty;
                    string strReadCode = "Error";
                    string HttpReadInfo = string.Empty;
                    int RetryNum = 0;
                    bool readSuccess = false; //判断是否读取成功
                    Stream MyResponseStream = null;
                    // Up to three attempts. The first call that returns without throwing ends the
                    // loop, so after three failures HttpReadData holds the last error body read,
                    // or stays empty.
                    while (RetryNum < ReadHtmlTryTime)
                    {
                        RetryNum++;
                        try
                        {
                            HttpReadData = CrazyRobotTools.Net.ReadHtmlFromURL(url, HtmlTimeout, cookieContainer, strEncoding, AllowAutoRedirect, Referer, Accept, AcceptLanguage, KeepAlive, out strReadCode, out HttpReadInfo, out strResponseUrl, PostContent, Certificate, Username, Password, UserAgent, Reserved18, ConntentEncoding, KeepCookie, SetHeadersAfterCookie, Http_Headers, out readSuccess, out MyResponseStream);
                            break;
                        }
                        catch (System.Net.WebException ex)
                        {
                            base.WriteError("读取网页" + url + "发生错误", ex.Message);
                            if (ex.Response != null)
                            {
                                // An HTTP error still carries a body, so it is decompressed and
                                // decoded here and the status name is kept in strReadCode, which
                                // decides below whether the page is parsed.
                                HttpWebResponse result = ex.Response as HttpWebResponse;
                                strReadCode = result.StatusCode.ToString();
                                MemoryStream data_after_Gzip = CrazyRobotTools.GZip.GetGzipStream(result);
                                Encoding theEncoding;
                                if (strEncoding == String.Empty)
                                {
                                    theEncoding = CrazyRobotTools.Net.DetectingEncoding(data_after_Gzip);
                                }
                                else
                                {
                                    theEncoding = Encoding.GetEncoding(strEncoding);
                                }
                                //StreamReader读取资源的内容
                                System.IO.StreamReader streamReader = new System.IO.StreamReader(data_after_Gzip, theEncoding);
                                HttpReadData = streamReader.ReadToEnd();
                            }
                            else
                            {
                                strReadCode = ex.Status.ToString();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            base.WriteError("读取网页" + url + "发生错误", ex.Message);
                        }
                    }
                    if (saveHtmlJudge > 0)
                    {
                        // The regex scan reads this field, not HttpReadData, so saving it is
                        // required for parsing.
                        baidu_check_url_html = HttpReadData;
                    }
                    if (cookiesJudge > 0)
                    {
                        // Storing the container means the next page's request reuses it, so
                        // cookies set by earlier pages are sent with later ones.
                        this.cookies = cookieContainer;
                    }
                    if (cookiesJudge <= 2 && MyResponseStream != null)
                    {
                        // The response stream is released before parsing so each page does not
                        // leave one open.
                        MyResponseStream.Close();
                        MyResponseStream.Dispose();
                    }
                    // Parsing runs only when the read code equals "ok" ignoring case. A status
                    // such as NotFound from the error path skips this page and adds nothing to the
                    // count.
                    if (strReadCode.ToLower() == "ok")
                    {
                        // Captures the order and mu values inside each data-log attribute as named
                        // groups order and pageurl, whose names match public fields so the group
                        // loop below can assign them.
                        rank_info_exp = "data-log=\"{[^<]+'order':'(?<order>[\\d]*?)'[^<]+'mu':'(?<pageurl>[^']*?)'[^<]*?}\">";
                        order = "";
                        pageurl = "";
                        MatchCollection rank_info_match = null;
                        int rank_info_count = -1;
                        Regex rank_info_match_r = null;
                        // .NET allows ECMAScript only together with IgnoreCase and Multiline, so
                        // adding another option here would throw when the Regex is built.
                        RegexOptions rank_info_option = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;

                        bool checkFor = true;
                        // Each pass handles one match. checkFor is true only on the first pass, so
                        // Matches runs once per page and later passes step through the stored
                        // collection by rank_info_count.
                        while (true)
                        {
                            try
                            {
                                rank_info_match_r = new Regex(Convert.ToString(rank_info_exp), rank_info_option);
                            }
                            catch (System.Exception ex)
                            {
                                WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(baidu_check_url_html));
                                return false;
                            }
                            bool goNext = true;

                            // goNextJudge is 2, so goNext stays true and an empty result is logged.
                            if (goNextJudge > 2)
                            {
                                goNext = goNextValue;
                            }
                            if (checkFor)
                            {
                                try
                                {
                                    // The whole saved page is searched. If nothing matches, Count
                                    // is 0 and the loop ends through the else branch below.
                                    rank_info_match = rank_info_match_r.Matches(baidu_check_url_html.ToString());
                                }
                                catch (System.Exception ex)
                                {
                                    base.WriteError("AnalyzeText分析时出错1", ex.Message);
                                    return false;
                                }
                                if (rank_info_match == null)
                                {
                                    if (goNext)
                                    {
                                        WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(rank_info_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(baidu_check_url_html));
                                    }
                                    checkFor = false;
                                    break;
                                }
                                else
                                {
                                    rank_info_count = 0;//开始检验匹配
                                }
                            }
                            if (rank_info_match != null && rank_info_count < rank_info_match.Count)
                            {
                                try
                                {
                                    // The counter is advanced before the groups are read, so a
                                    // failure on one match still moves past it.
                                    Match match = rank_info_match[rank_info_count];
                                    rank_info_count++;
                                    // Group 0 is the whole match, so the loop starts at 1. With no
                                    // unnamed groups, 1 and 2 are order and pageurl, and each
                                    // captured string is written into the field with that name.
                                    for (int i = 1; i < match.Groups.Count; i++)
                                    {
                                        string strTempGroupName = rank_info_match_r.GroupNameFromNumber(i).Trim();
                                        if (strTempGroupName != String.Empty)
                                        {
                                            //将相对应的变量进行配对
                                            this.GetType().GetField(strTempGroupName).SetValue(this, match.Groups[i].Value);
                                        }
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    base.WriteError("AnalyzeText 分析时出错2", ex.Message);
                                    return false;
                                }
                                checkFor = false;
                            }
                            else
                            {
                                rank_info_match = null;
                                rank_info_count = -1;
                                rank_info_match_r = null;
                                checkFor = false;
                                break;
                            }
                            // The count runs on across pages instead of resetting, so it is the
                            // absolute position. If page one yields 10 matches, the third match on
                            // page two becomes 13. It counts regex matches, not the captured order
                            // value.
                            item_all_count = item_all_count + 1;

                            try
                            {
                                if (itemRealDomainJudge == 1)
                                {
                                    // Reduces the result URL to its domain so it compares like the
                                    // target. On failure the full URL is kept and compared as is.
                                    this.pageurl = CrazyRobotTools.Net.GetRealDomain(pageurl.ToString());
                                }
                            }
                            catch (System.Exception ex)
                            {
                                base.WriteError("GetDomain语句发生错误", ex.Message);
                            }
                            // A substring test: with target example.com, a result domain
                            // sub.example.com also counts as a hit.
                            if (pageurl.Contains(domain))
                            {
                                // Positions are joined with a trailing "、" each, for example
                                // "3、13、". first_result keeps only the earliest hit, for example
                                // "3".
                                check_result = check_result + item_all_count + "、";
                                if (first_result == "")
                                {
                                    first_result = item_all_count.ToString();
                                }


                            }

                        }
                        rank_info_match = null;
                        rank_info_count = -1;
                        rank_info_match_r = null;
                    }
                    try
                    {
                        // Pauses half a second after every page, including the last, to space out
                        // requests.
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (System.Exception ex)
                    {
                        base.WriteError("Sleep出错", ex.Message);
                        return false;
                    }
                    pager++;
                } while (pager < pagesize);
                try
                {
                    if (trimJudge == 1)
                    {
                        if (trimCharJudge > 1)
                        {
                            // Splitting on ';' turns the list into single-character entries.
                            // Convert.ToChar throws on an entry that is not exactly one character,
                            // which is caught and returns false.
                            String[] trimTexts = "、".Split(new char[] { ';' });
                            char[] char_divs = new char[trimTexts.Length];
                            for (int i = 0; i < trimTexts.Length; i++)
                            {
                                char_divs[i] = System.Convert.ToChar(trimTexts[i]);
                            }
                            // Strips the trailing separator: "3、13、" becomes "3、13".
                            check_result = check_result.ToString().Trim(char_divs);
                        }
                        else
                        {
                            check_result = check_result.ToString().Trim();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    base.WriteError("Trim语句发生错误", ex.Message);
                    return false;
                }
                // With no hit on any page, both outputs get the same fixed placeholder text, so
                // callers never receive an empty value.
                if (check_result.ToString() == "")
                {
                    check_result = "暂无结果";
                    first_result = "暂无结果";
                }
                // Both outputs go to the variable names given by the caller in OutParamNames, all
                // positions first and the first position second.
                base.Variables[base.OutParamNames[0]] = check_result;
                base.Variables[base.OutParamNames[1]] = first_result;
                base.FirstOutput();
                return true;
            }
            catch (System.Exception ex)
            {
                // Catches anything not handled inside, including dynamic binding errors on the
                // fields, logs it and returns false without writing outputs.
                base.WriteError("获取指定关键词百度移动即时排名,输出所有排名位置并用逗号分割发生错误", ex.Message);
                return false;
            }
        }

        public override bool Check()
        {
            // Always reports the parameters as valid; missing values only surface when Process
            // reads them.
            return true;
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        /// <summary>
        /// Does nothing, and Process checks no stop flag, so a running lookup continues through all
        /// its pages.
        /// </summary>
        public override void StopChild()
        {
        }

    }
}
