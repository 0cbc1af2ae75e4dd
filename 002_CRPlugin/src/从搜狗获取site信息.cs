/*
 * Looks up a domain on Sogou's webmaster page and turns the reply into six output values for the
 * host script. Process reads the domain from the first parameter, fetches the page with up to
 * three tries through CrazyRobotTools.Net.ReadHtmlFromURL, and on an OK status resets every result
 * field to the placeholder held in no_message. If the body is exactly "None", it fetches a second
 * rank page and extracts only the rank number; otherwise one long pattern pulls sixteen values
 * from the page. Each named capture group is copied by reflection into the public field of the
 * same name, so those fields are the shared state between parsing and output. The six outputs are
 * written only after parsing, and FirstOutput is called after them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using SolsaRen;
using System.IO;
using System.Net;

namespace CR_Plugin
{
    /// <summary>
    /// Plugin command; ParamValues, OutParamNames, Variables, WriteError and FirstOutput used by
    /// Process come from the inherited CRPlugin side, as they are not declared here.
    /// </summary>
    public class 从搜狗获取site信息 : CRPlugin
    {
        /// <summary>
        /// Domain text taken from the first parameter; it is appended as-is to both request URLs,
        /// with no URL encoding applied by this code.
        /// </summary>
        public dynamic domain;
        /// <summary>
        /// Site root URL, passed to the request helper in its referer slot for both requests.
        /// </summary>
        public dynamic sogou_index_url;
        public dynamic sogou_url;
        /// <summary>
        /// Body of the first request, including an error-page body read from a WebException
        /// response; the exact text "None" selects the rank-page path.
        /// </summary>
        public dynamic sogou_url_html;
        /// <summary>
        /// Placeholder copied into each result field before parsing; any field whose group never
        /// matches keeps it and is output as it stands.
        /// </summary>
        public dynamic no_message;
        /// <summary>
        /// The sixteen fields from site_name through company_address are filled by reflection.
        /// Type.GetField(string) finds only public fields, so each must stay public and be spelled
        /// exactly like its capture group name; otherwise GetField returns null, SetValue throws,
        /// and the command returns false.
        /// </summary>
        public dynamic site_name;
        public dynamic company_type;
        public dynamic sogourank;
        public dynamic company_business_period;
        public dynamic star_level;
        public dynamic domain_end_time;
        public dynamic company_registered_capital;
        public dynamic contact_info_service_phone;
        public dynamic company_name;
        public dynamic company_business_scope;
        public dynamic domain_type;
        public dynamic company_legal_representative;
        public dynamic contact_info_office_address;
        public dynamic site_icp;
        public dynamic domain_create_time;
        public dynamic company_address;
        /// <summary>
        /// Rank-page URL and its body, used only when the first body is exactly "None".
        /// </summary>
        public dynamic sogourank_url;
        public dynamic sogourank_url_html;
        /// <summary>
        /// Pattern text for whichever parse runs; the rank pattern and the full-info pattern both
        /// pass through it, and it is included in the no-match error detail.
        /// </summary>
        public dynamic sogou_rank_regexp;

        #region IPluginCS 成员

        public override string GetHelp
        {
            get
            {
                // Usage sample: a domain, then six output variables in the order Process writes
                // them: rank, domain creation time, domain expiry time, site name, company name
                // and filing number.
                return "从搜狗获取site信息(\"www.jd.com\",输出到 搜狗PC权重,输出到 搜狗域名创建时间,输出到 搜狗域名到期时间,输出到 搜狗网站名称,输出到 搜狗公司名称,输出到 搜狗网站备案号);";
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
                // Same text as the class name and as the call name shown in the usage sample.
                return "从搜狗获取site信息";
            }
        }

        public override string Intro
        {
            get
            {
                return "从搜狗site指令中获取站长信息";
            }
        }

        /// <summary>
        /// Returns true after writing the six outputs, or false after logging through WriteError;
        /// exceptions thrown inside are caught by the outer handler rather than passed to the
        /// caller.
        /// </summary>
        protected override bool Process()
        {
            try
            {

                // With no first parameter this line throws, and the outer catch logs it and
                // returns false.
                domain = ParamValues[0].toString();

                //全文
                dynamic reportInfoNoMatch = null;
                // With the value 2, the "NoMatchSource > 2" checks below never hold, so
                // reportInfoNoMatch is never read and the no-match message is always allowed.
                int infoNoMatchSource = 2;

                //站长PC权重
                dynamic reportRankNoMatch = null;
                // Plays the same role for the rank pass as infoNoMatchSource does for the
                // full-info pass.
                int rankNoMatchSource = 2;

                dynamic rank_cookies = null;
                dynamic rank_option17 = null;
                dynamic rank_option16 = null;
                dynamic rank_option15 = null;
                dynamic rank_option14 = null;
                dynamic rank_option13 = null;
                dynamic rank_option12 = null;
                dynamic rank_option11 = null;
                dynamic rank_option10 = null;
                dynamic rank_option9 = null;
                dynamic rank_option8 = null;
                dynamic rank_option7 = null;
                dynamic rank_option6 = null;
                // A value above zero stores the rank body in sogourank_url_html, which the rank
                // pattern then reads.
                int rank_output = 1;
                // Zero leaves the cookie container and cookie dictionary null for the rank request
                // and lets its response stream be closed afterwards.
                int rank_cookie_mode = 0;
                // With a count of 6, only the code page, auto-redirect flag and referer are set.
                // Every option above 5 keeps its default, so the null option objects are never
                // dereferenced.
                int rank_param_count = 6;

                // The url_ variables mirror the rank_ ones, but for the first request to the
                // webmaster page.
                dynamic url_cookies = null;
                dynamic url_option17 = null;
                dynamic url_option16 = null;
                dynamic url_option15 = null;
                dynamic url_option14 = null;
                dynamic url_option13 = null;
                dynamic url_option12 = null;
                dynamic url_option11 = null;
                dynamic url_option10 = null;
                dynamic url_option9 = null;
                dynamic url_option8 = null;
                dynamic url_option7 = null;
                dynamic url_option6 = null;
                int url_output = 1;
                int url_cookie_mode = 0;
                // The first request uses the same count of 6, with the same effect on which
                // settings are filled in.
                int url_param_count = 6;

                sogou_index_url = @"https://www.sogou.com";
                this.sogou_url = @"https://www.sogou.com/zhanzhang/" + domain;
                string sogou_url_str = this.sogou_url.ToString();
                // At most three attempts, each handed a timeout value of 30000.
                long tryMax_long = 3;
                long timeout = 30000;
                string CodePage_str = string.Empty;
                if (url_param_count > 3)
                {
                    // CodePage_str is still empty at this point, so the test against "auto" fails
                    // and the code page becomes "utf-8".
                    CodePage_str = (CodePage_str == "auto") ? string.Empty : "utf-8";
                }
                // Redirects are allowed because the count of 6 exceeds 4.
                bool allowAutoRedirect = false;
                if (url_param_count > 4)
                {
                    allowAutoRedirect = true;
                }
                string sogou_index_url_str = string.Empty;
                if (url_param_count > 5)
                {
                    sogou_index_url_str = sogou_index_url.ToString();
                }
                // Options 6 to 17 keep these defaults with a count of 6: empty strings, option8
                // true, options 15 to 17 false.
                string option6_str = string.Empty;
                if (url_param_count > 6)
                {
                    option6_str = url_option6.ToString();
                }
                string option7_str = string.Empty;
                if (url_param_count > 7)
                {
                    option7_str = url_option7.ToString();
                }
                bool option8_bool = true;
                if (url_param_count > 8)
                {
                    option8_bool = url_option8;
                }
                string option9_str = string.Empty;
                if (url_param_count > 9)
                {
                    option9_str = url_option9.ToString();
                }
                string option10_str = string.Empty;
                if (url_param_count > 10)
                {
                    option10_str = url_option10.ToString();
                    if (option10_str.Trim() != string.Empty)
                    {
                        option10_str = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, option10_str);
                    }
                }
                string option11_str = string.Empty;
                string option12_str = string.Empty;
                if (url_param_count > 11)
                {
                    option11_str = url_option11.ToString();
                    option12_str = url_option12.ToString();
                }
                string option13_str = string.Empty;
                if (url_param_count > 13)
                {
                    option13_str = url_option13.ToString();
                }
                string option14_str = string.Empty;
                if (url_param_count > 14)
                {
                    option14_str = url_option14.ToString();
                }
                bool option15_bool = false;
                if (url_param_count > 15)
                {
                    option15_bool = url_option15;
                }
                bool option16_bool = false;
                if (url_param_count > 16)
                {
                    option16_bool = url_option16;
                }
                bool option17_bool = false;
                if (url_param_count > 17)
                {
                    option17_bool = url_option17;
                }
                // No container is created in cookie mode 0, so no cookies are kept between
                // attempts or between the two requests.
                CookieContainer cookiecon = null;
                if (url_cookie_mode > 0)
                {
                    cookiecon = new CookieContainer();
                }
                // methodPars could only come from url_cookies in a mode above 1; in mode 0 it
                // stays null.
                Dictionary<string, string> methodPars = null;
                if (url_cookie_mode > 1)
                {
                    if (url_cookies != null)
                    {
                        methodPars = url_cookies as Dictionary<string, string>;
                    }
                }
                // Results of the last attempt. CurrentStatusCode starts as "Error", so if no
                // attempt sets it, the OK test below fails and that text is logged.
                string readHtmlString = string.Empty;
                string responseUrl = string.Empty;
                string CurrentStatusCode = "Error";
                string CurrentProtocolStatus = string.Empty;
                int tries = 0;
                bool success = false;
                // Response stream handed back by the helper; it is closed after the loop when the
                // cookie mode allows.
                System.IO.Stream ReponseStream = null;

                // Retry loop: a call that returns without throwing ends it, whatever status it
                // reports, while a thrown exception is logged and the next attempt starts until
                // tries reaches tryMax_long. Example: two WebExceptions and then a normal return
                // give three tries, and the third result is kept.
                while (true)
                {
                    if (tries >= tryMax_long)
                    {
                        break;
                    }
                    tries += 1;
                    try
                    {
                        readHtmlString = CrazyRobotTools.Net.ReadHtmlFromURL(
                            sogou_url_str,
                            timeout,
                            cookiecon,
                            CodePage_str,
                            allowAutoRedirect,
                            sogou_index_url_str,
                            option6_str,
                            option7_str,
                            option8_bool,
                            out CurrentStatusCode,
                            out CurrentProtocolStatus,
                            out responseUrl,
                            option9_str,
                            option10_str,
                            option11_str,
                            option12_str,
                            option13_str,
                            option14_str,
                            option15_bool,
                            option16_bool,
                            option17_bool,
                            methodPars,
                            out success,
                            out ReponseStream
                            );
                        break;
                    }
                    catch (WebException httpWebEx)
                    {
                        this.WriteError("读取网页" + sogou_url_str + "发生错误", httpWebEx.Message);
                        // When the server sent a response, its status name and body are kept, so
                        // an error page such as a 404 is read into readHtmlString, yet the loop
                        // still goes on to retry.
                        if (httpWebEx.Response != null)
                        {
                            System.Net.HttpWebResponse r = httpWebEx.Response as System.Net.HttpWebResponse;
                            CurrentStatusCode = r.StatusCode.ToString();
                            // The body is unpacked through the GZip helper before decoding; here
                            // the code page is the utf-8 set above.
                            System.IO.MemoryStream newstream = CrazyRobotTools.GZip.GetGzipStream(r);
                            Encoding code;
                            if (CodePage_str == string.Empty)
                            {
                                code = CrazyRobotTools.Net.DetectingEncoding(newstream);
                            }
                            else
                            {
                                code = Encoding.GetEncoding(CodePage_str);
                            }
                            System.IO.StreamReader streamReader1 = new System.IO.StreamReader(newstream, code);
                            readHtmlString = streamReader1.ReadToEnd();
                        }
                        else
                        {
                            // Without a response, the WebExceptionStatus name, such as Timeout,
                            // becomes the status; none of those names reads "ok".
                            CurrentStatusCode = httpWebEx.Status.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions are only logged before the next attempt.
                        this.WriteError("读取网页" + sogou_url_str + "发生错误", ex.Message);
                    }
                }

                // url_output is 1, so the body, even an error body, is stored for the parse below.
                if (url_output > 0)
                {
                    sogou_url_html = readHtmlString;
                }

                // The stream is closed only for cookie modes of 2 or lower; with mode 0 it is
                // closed whenever the helper handed one back.
                if (url_cookie_mode <= 2)
                {
                    if (ReponseStream != null)
                    {
                        ReponseStream.Close();
                        ReponseStream.Dispose();
                    }
                }

                // Status names are compared case-insensitively. Only "OK" goes on to parsing. Any
                // other status fails the command below, and nothing is written out.
                if (CurrentStatusCode.ToLower() == "ok")
                {
                    // Every result field gets the placeholder first, so the outputs hold it for
                    // any value the chosen pattern does not supply.
                    no_message = "未获取";
                    site_name = no_message;
                    company_type = no_message;
                    sogourank = no_message;
                    company_business_period = no_message;
                    star_level = no_message;
                    domain_end_time = no_message;
                    company_registered_capital = no_message;
                    contact_info_service_phone = no_message;
                    company_name = no_message;
                    company_business_scope = no_message;
                    domain_type = no_message;
                    company_legal_representative = no_message;
                    contact_info_office_address = no_message;
                    site_icp = no_message;
                    domain_create_time = no_message;
                    company_address = no_message;

                    // An exact "None" body sends the command to the separate rank page; on that
                    // path only sogourank can change, and the other five outputs keep the
                    // placeholder.
                    if (sogou_url_html == "None")
                    {
                        this.sogourank_url = @"https://www.sogou.com/sogourank?ur=http%3A%2F%2F" + domain + "%2F";
                        string sogourank_url_str = sogourank_url.ToString();
                        // The rank request rebuilds the same settings from the rank_ variables and
                        // resets every result variable, so the first request's status and body are
                        // not read as the second's.
                        tryMax_long = 3;
                        timeout = 30000;
                        CodePage_str = string.Empty;
                        if (rank_param_count > 3)
                        {
                            CodePage_str = (CodePage_str == "auto") ? string.Empty : "utf-8";
                        }
                        allowAutoRedirect = false;
                        if (rank_param_count > 4)
                        {
                            allowAutoRedirect = true;
                        }
                        sogou_index_url_str = string.Empty;
                        if (rank_param_count > 5)
                        {
                            sogou_index_url_str = sogou_index_url.ToString();
                        }
                        option6_str = string.Empty;
                        if (rank_param_count > 6)
                        {
                            option6_str = rank_option6.ToString();
                        }
                        option7_str = string.Empty;
                        if (rank_param_count > 7)
                        {
                            option7_str = rank_option7.ToString();
                        }
                        option8_bool = true;
                        if (rank_param_count > 8)
                        {
                            option8_bool = rank_option8;
                        }
                        option9_str = string.Empty;
                        if (rank_param_count > 9)
                        {
                            option9_str = rank_option9.ToString();
                        }
                        option10_str = string.Empty;
                        if (rank_param_count > 10)
                        {
                            option10_str = rank_option10.ToString();
                            if (option10_str.Trim() != string.Empty)
                            {
                                option10_str = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, option10_str);
                            }
                        }
                        option11_str = string.Empty;
                        option12_str = string.Empty;
                        if (rank_param_count > 11)
                        {
                            option11_str = rank_option11.ToString();
                            option12_str = rank_option12.ToString();
                        }
                        option13_str = string.Empty;
                        if (rank_param_count > 13)
                        {
                            option13_str = rank_option13.ToString();
                        }
                        option14_str = string.Empty;
                        if (rank_param_count > 14)
                        {
                            option14_str = rank_option14.ToString();
                        }
                        option15_bool = false;
                        if (rank_param_count > 15)
                        {
                            option15_bool = rank_option15;
                        }
                        option16_bool = false;
                        if (rank_param_count > 16)
                        {
                            option16_bool = rank_option16;
                        }
                        option17_bool = false;
                        if (rank_param_count > 17)
                        {
                            option17_bool = rank_option17;
                        }
                        cookiecon = null;
                        if (rank_cookie_mode > 0)
                        {
                            cookiecon = new CookieContainer();
                        }
                        methodPars = null;
                        if (rank_cookie_mode > 1)
                        {
                            if (rank_cookies != null)
                            {
                                methodPars = rank_cookies as Dictionary<string, string>;
                            }
                        }
                        readHtmlString = string.Empty;
                        responseUrl = string.Empty;
                        CurrentStatusCode = "Error";
                        CurrentProtocolStatus = string.Empty;
                        tries = 0;
                        success = false;
                        ReponseStream = null;

                        // Same retry and error handling as the first request's loop, now against
                        // sogourank_url_str.
                        while (true)
                        {
                            if (tries >= tryMax_long)
                            {
                                break;
                            }
                            tries += 1;
                            try
                            {
                                readHtmlString = CrazyRobotTools.Net.ReadHtmlFromURL(
                                    sogourank_url_str,
                                    timeout,
                                    cookiecon,
                                    CodePage_str,
                                    allowAutoRedirect,
                                    sogou_index_url_str,
                                    option6_str,
                                    option7_str,
                                    option8_bool,
                                    out CurrentStatusCode,
                                    out CurrentProtocolStatus,
                                    out responseUrl,
                                    option9_str,
                                    option10_str,
                                    option11_str,
                                    option12_str,
                                    option13_str,
                                    option14_str,
                                    option15_bool,
                                    option16_bool,
                                    option17_bool,
                                    methodPars,
                                    out success,
                                    out ReponseStream
                                    );
                                break;
                            }
                            catch (WebException httpWebEx)
                            {
                                this.WriteError("读取网页" + sogourank_url_str + "发生错误", httpWebEx.Message);
                                if (httpWebEx.Response != null)
                                {
                                    System.Net.HttpWebResponse r = httpWebEx.Response as System.Net.HttpWebResponse;
                                    CurrentStatusCode = r.StatusCode.ToString();
                                    System.IO.MemoryStream newstream = CrazyRobotTools.GZip.GetGzipStream(r);
                                    Encoding code;
                                    if (CodePage_str == string.Empty)
                                    {
                                        code = CrazyRobotTools.Net.DetectingEncoding(newstream);
                                    }
                                    else
                                    {
                                        code = Encoding.GetEncoding(CodePage_str);
                                    }
                                    System.IO.StreamReader streamReader1 = new System.IO.StreamReader(newstream, code);
                                    readHtmlString = streamReader1.ReadToEnd();
                                }
                                else
                                {
                                    CurrentStatusCode = httpWebEx.Status.ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                this.WriteError("读取网页" + sogourank_url_str + "发生错误", ex.Message);
                            }
                        }

                        // Stored so that the rank pattern reads this body rather than the first
                        // one.
                        if (rank_output > 0)
                        {
                            sogourank_url_html = readHtmlString;
                        }

                        if (rank_cookie_mode <= 2)
                        {
                            if (ReponseStream != null)
                            {
                                ReponseStream.Close();
                                ReponseStream.Dispose();
                            }
                        }

                        // A non-OK rank status is not treated as an error: the command still
                        // returns true and writes the placeholders.
                        if (CurrentStatusCode.ToLower() == "ok")
                        {
                            // \d* also matches an empty run, so "sogourank=" followed by a
                            // non-digit sets sogourank to an empty string; under ECMAScript, \d
                            // matches only the ASCII digits 0 to 9.
                            sogou_rank_regexp = "sogourank=(?<sogourank>\\d*)";
                            MatchCollection mcoll3 = null;
                            int curMatch3 = -1;
                            Regex reg3 = null;
                            // ECMAScript may only be combined with IgnoreCase and Multiline;
                            // adding any other option makes the Regex constructor throw, which the
                            // catch below turns into a false return.
                            RegexOptions ropts3 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
                            bool reg_b3 = true;
                            // Match walk: the first pass runs Matches and sets curMatch3 to 0,
                            // then each pass copies one match into the fields and advances, until
                            // curMatch3 reaches Count. Every match overwrites the fields, so the
                            // last one wins: "sogourank=3 … sogourank=5" leaves sogourank as "5".
                            // The Regex is rebuilt on every pass.
                            while (true)
                            {
                                try
                                {
                                    reg3 = new Regex(Convert.ToString(sogou_rank_regexp), ropts3);
                                }
                                catch (Exception ex)
                                {
                                    this.WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(sogourank_url_html));
                                    return false;
                                }

                                bool reportNoMatch = false;
                                if (rankNoMatchSource > 2)
                                {
                                    reportNoMatch = reportRankNoMatch;
                                }
                                else
                                {
                                    reportNoMatch = true;
                                }

                                if (reg_b3)
                                {
                                    try
                                    {
                                        mcoll3 = reg3.Matches(sogourank_url_html.ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteError("AnalyzeText分析时出错1", ex.Message);
                                        return false;
                                    }
                                    if (mcoll3 == null)
                                    {
                                        if (reportNoMatch)
                                        {
                                            WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(sogou_rank_regexp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(sogourank_url_html));
                                        }
                                        reg_b3 = false;
                                        break;
                                    }
                                    curMatch3 = 0;
                                }
                                // With no match the collection is empty with Count 0, so the loop
                                // ends at once and sogourank keeps the placeholder.
                                if (mcoll3 == null || curMatch3 >= mcoll3.Count)
                                {

                                    break;
                                }
                                try
                                {
                                    System.Text.RegularExpressions.Match m = mcoll3[curMatch3];
                                    curMatch3++;
                                    // Group 0 is the whole match and is skipped. An unnamed group
                                    // would report its number as its name, GetField would find no
                                    // such field, and the command would fail, so every group must
                                    // be named after a public field.
                                    for (int i3 = 1; i3 < m.Groups.Count; i3++)
                                    {
                                        string gname = reg3.GroupNameFromNumber(i3).Trim();
                                        if (gname != string.Empty)
                                        {
                                            //分配变量   
                                            this.GetType().GetField(gname).SetValue(this, m.Groups[i3].Value);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.WriteError("AnalyzeText 分析时出错2", ex.Message);
                                    return false;
                                }
                                // Clearing the flag stops later passes from running Matches again,
                                // so they walk the stored collection instead.
                                reg_b3 = false;
                            }
                            mcoll3 = null;
                            curMatch3 = -1;
                            reg3 = null;
                            reg_b3 = false;
                        }
                    }
                    else
                    {

                        // Matches a flat JSON run in the page: every key must appear in exactly
                        // this order, separated by ", " and ": ", with values free of double
                        // quotes. credit_record and media_report use the lazy [\S|\s]*?, so their
                        // values may contain quotes and end at the first point where the following
                        // key fits. Keys without a named group are matched but discarded. If the
                        // page reorders, adds or drops a key, nothing matches and all sixteen
                        // fields keep the placeholder.
                        sogou_rank_regexp = "\"map_picture_path\": \"[^\"]*\", \"domain\": \"[^\"]*\", \"site_name\": \"(?<site_name>[^\"]*)\", \"site_verification_type\": \"[^\"]*\", \"company_type\": \"(?<company_type>[^\"]*)\", \"contact_info_email\": \"[^\"]*\", \"site_license\": \"[^\"]*\", \"site_filing_time\": \"[^\"]*\", \"sogourank\": \"(?<sogourank>[^\"]*)\", \"company_business_period\": \"(?<company_business_period>[^\"]*)\", \"credit_accumulation\": \"[^\"]*\", \"contact_info_weixin_public_id\": \"[^\"]*\", \"star_level\": \"(?<star_level>[^\"]*)\", \"site_url\": \"[^\"]*\", \"domain_end_time\": \"(?<domain_end_time>[^\"]*)\", \"company_registered_capital\": \"(?<company_registered_capital>[^\"]*)\", \"contact_info_service_phone\": \"(?<contact_info_service_phone>[^\"]*)\", \"company_name\": \"(?<company_name>[^\"]*)\", \"company_industry\": \"[^\"]*\", \"contact_info_official_qq\": \"[^\"]*\", \"company_business_scope\": \"(?<company_business_scope>[^\"]*)\", \"contact_info_official_weibo\": \"[^\"]*\", \"credit_record\": \"[\\S|\\s]*?\", \"company_regist_status\": \"[^\"]*\", \"domain_type\": \"(?<domain_type>[^\"]*)\", \"company_legal_representative\": \"(?<company_legal_representative>[^\"]*)\", \"credit_risk_detail_info\": \"[^\"]*\", \"contact_info_office_address\": \"(?<contact_info_office_address>[^\"]*)\", \"media_report\": \"[\\S|\\s]*?\", \"site_icp\": \"(?<site_icp>[^\"]*)\", \"credit_risk\": \"[^\"]*\", \"site_business_scope\": \"[^\"]*\", \"domain_create_time\": \"(?<domain_create_time>[^\"]*)\", \"company_address\": \"(?<company_address>[^\"]*)\"";

                        MatchCollection mcoll2 = null;
                        int curMatch2 = -1;
                        Regex reg2 = null;
                        // Same options as the rank pass, under the same ECMAScript restriction.
                        RegexOptions ropts2 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
                        bool reg_b2 = true;
                        // Same walk as the rank pass, over sogou_url_html; the named groups fill
                        // the sixteen fields, and with several matches the last one wins.
                        while (true)
                        {
                            try
                            {
                                reg2 = new Regex(Convert.ToString(sogou_rank_regexp), ropts2);
                            }
                            catch (Exception ex)
                            {
                                // A pattern that fails to build logs the error together with the
                                // first page body and fails the command.
                                this.WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(sogou_url_html));
                                return false;
                            }

                            bool reportNoMatch = false;
                            if (infoNoMatchSource > 2)
                            {
                                reportNoMatch = reportInfoNoMatch;
                            }
                            else
                            {
                                reportNoMatch = true;
                            }

                            if (reg_b2)
                            {
                                try
                                {
                                    mcoll2 = reg2.Matches(sogou_url_html.ToString());
                                }
                                catch (Exception ex)
                                {
                                    WriteError("AnalyzeText分析时出错1", ex.Message);
                                    return false;
                                }
                                if (mcoll2 == null)
                                {
                                    if (reportNoMatch)
                                    {
                                        WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(sogou_rank_regexp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(sogou_url_html));
                                    }
                                    reg_b2 = false;
                                    break;
                                }
                                curMatch2 = 0;
                            }
                            if (mcoll2 == null || curMatch2 >= mcoll2.Count)
                            {

                                break;
                            }
                            try
                            {
                                System.Text.RegularExpressions.Match m = mcoll2[curMatch2];
                                curMatch2++;
                                // Group values are copied as strings into the dynamic fields,
                                // replacing the placeholder even when a value is empty.
                                for (int i2 = 1; i2 < m.Groups.Count; i2++)
                                {
                                    string gname = reg2.GroupNameFromNumber(i2).Trim();
                                    if (gname != string.Empty)
                                    {
                                        //分配变量   
                                        this.GetType().GetField(gname).SetValue(this, m.Groups[i2].Value);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                this.WriteError("AnalyzeText 分析时出错2", ex.Message);
                                return false;
                            }
                            reg_b2 = false;
                        }
                        mcoll2 = null;
                        curMatch2 = -1;
                        reg2 = null;
                        reg_b2 = false;
                    }
                }
                else
                {
                    // Any first-request status other than OK fails the command, with that status
                    // text as the detail, and no output variable is written.
                    WriteError("从搜狗site指令中获取站长信息发生错误", CurrentStatusCode);
                    return false;
                }
                // The six outputs follow the order of the usage sample; OutParamNames needs at
                // least six entries, since a shorter list throws here and the outer catch returns
                // false.
                Variables[OutParamNames[0]] = sogourank;
                Variables[OutParamNames[1]] = domain_create_time;
                Variables[OutParamNames[2]] = domain_end_time;
                Variables[OutParamNames[3]] = site_name;
                Variables[OutParamNames[4]] = company_name;
                Variables[OutParamNames[5]] = site_icp;
                // FirstOutput runs only after all six variables are set.
                FirstOutput();
                return true;
            }
            catch (Exception ex)
            {
                // Any other error, such as a missing parameter or output name, ends here with its
                // message logged and false returned.
                WriteError("从搜狗site指令中获取站长信息发生错误", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Accepts every call; no parameter count or format is checked before Process runs.
        /// </summary>
        public override bool Check()
        {
            return true;
        }

        /// <summary>
        /// Returns null for any input; InputElement and the command line are not read.
        /// </summary>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        /// <summary>
        /// Has no body, and Process checks no stop flag, so a running lookup carries on through its
        /// attempts regardless of this call.
        /// </summary>
        public override void StopChild()
        {
        }

        #endregion
    }
}
