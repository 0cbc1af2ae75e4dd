/*
 * Queries a remote SEO data endpoint for one domain and returns six ranking counts as plugin
 * output variables. Process builds the request URL from the first parameter and reads it with
 * CrazyRobotTools.Net.ReadHtmlFromURL in up to three attempts. Only when the status is "ok" does
 * it strip backslashes and surrounding double quotes from the reply and run one regex whose named
 * groups match six public fields. Each captured value is written into the field of the same name
 * by reflection, and those fields are then copied to OutParamNames 0 to 5 in order. The cookies
 * field keeps the CookieContainer between calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using SolsaRen;
using System.Net;
namespace CR_Plugin
{
    /// <summary>
    /// 自定义的插件类，插件类必须继承CRPlugin类
    /// </summary>
    public class 获取5118排名数 : SolsaRen.CRPlugin
    {
        /// <summary>
        /// 请在此处返回帮助信息
        /// </summary>
        public override string GetHelp
        {
            get
            {
                // The call form lists one input and six output names, and their order is the order
                // in which Process fills OutParamNames 0 to 5 at the end.
                return "获取5118排名数(\"待查询的域名\",输出到 百度PC前10,输出到 百度PC前20,输出到 百度移动前10,输出到 百度移动前20,输出到 好搜前10,输出到 好搜前20);";
            }
        }
        /// <summary>
        /// 如果表达式没有语法错误、匹配这个正则表达式则编译通过
        /// </summary>
        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }
        /// <summary>
        /// 插件名字
        /// </summary>
        public override string PluginName
        {
            get
            {
                return "获取5118排名数";
            }
        }
        /// <summary>
        /// 插件介绍
        /// </summary>
        public override string Intro
        {
            get
            {
                return "获取5118的百度PC、移动，360前10位，20位的排名个数";
            }
        }

        #region 自己定义的变量
        /// <summary>
        /// 这里可定义本插件的各种变量
        /// </summary>
        public Object check_domain; //待查询的域名
        /// <summary>
        /// These six field names must equal the named groups in top20_exp, because matched values
        /// are stored through GetField by group name. Renaming one without changing the pattern
        /// makes GetField return null, SetValue then throws, and Process returns false.
        /// </summary>
        public Object baidutPC1;//百度pc1
        public Object baiduPC2;//百度pc2
        public Object baiduMobile1;//百度手机1
        public Object baiduMobile2;//百度手机2
        public Object haosouTop1;//好搜1
        public Object haosouTop2;//好搜2

        public Object UserAgent;//user-agent
        public Object check_url;
        /// <summary>
        /// check_html first holds the reply body and is then rewritten in place by the backslash
        /// removal and quote trimming before matching.
        /// </summary>
        public Object check_html;

        //cookie信息
        public Object cookies;

        // 将 top10 和 top20 的正则表达式设置为类的成员变量
        public Object top20_exp;
        #endregion
        /// <summary>
        /// 插件的具体处理过程
        /// </summary>		
        /// <returns>成功返回 True，失败返回 False</returns>
        protected override bool Process()
        {
            try
            {
                // The domain is the first input parameter, and only index 0 of ParamValues is
                // read.
                check_domain = ParamValues[0].toString();
                //========================
                dynamic match_exp = null;
                // retry is 2, so the later retry > 2 test is false, try_pattern stays true and
                // match_exp is never read.
                int retry = 2;
                int is_trim = 1;
                int trim_mode = 2;
                dynamic match_options = null;
                int replaceMode = 3;
                dynamic Dic_header = null;
                dynamic postData = null;
                dynamic method = null;
                dynamic Cookies_flag = null;
                dynamic check_encoding = null;
                int is_check_html = 1;
                int cookieMode = 1;
                // This value controls which of the readOptionCount > N blocks below run. With 14,
                // every block up to "> 13" runs, so the user agent is set. The blocks at 14 and above
                // are skipped, so Accept, isRecvCookie, useSSL and isSendCookie keep their
                // defaults. Raising it to 15 or more would read check_encoding, Cookies_flag,
                // method or postData, which are all null here.
                int readOptionCount = 14;

                // The outputs start as empty strings. A non-ok status or a reply with no match
                // therefore still reaches the end and returns true with six empty outputs.
                baidutPC1 = "";
                baiduPC2 = "";
                baiduMobile1 = "";
                baiduMobile2 = "";
                haosouTop1 = "";
                haosouTop2 = "";
                UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36";
                #region 

                // The domain text is appended unchanged as the url query value.
                check_url = "https://sdk.5118.com/api/PopupSeoDataForSeoWhy?url=" + check_domain;
                String url = check_url.ToString();

                // maxAttempts is the maximum number of read attempts. timeOut is in milliseconds, so
                // 30000 is 30 seconds.
                long maxAttempts = 3;//最大尝试次数
                long timeOut = 30000; //超时时间

                String responseEncodeName = String.Empty;
                if (readOptionCount > 3)
                {
                    // responseEncodeName is still empty when this runs, so the "auto" test is
                    // false and the name becomes "utf-8".
                    responseEncodeName = (responseEncodeName == "auto") ? String.Empty : "utf-8".ToString();
                }

                Boolean allowAutoRedirect = false;

                String refer_header = String.Empty;
                if (readOptionCount > 5)
                {
                    refer_header = "".ToString();
                }

                String cookie_header = String.Empty;
                if (readOptionCount > 6)
                {
                    cookie_header = "".ToString();
                }

                String acceptLanguage = String.Empty;
                if (readOptionCount > 7)
                {
                    acceptLanguage = "".ToString();
                }

                Boolean useKeepAlive = true;
                if (readOptionCount > 8)
                {
                    useKeepAlive = true;
                }

                String responseURI = String.Empty;
                if (readOptionCount > 9)
                {
                    responseURI = "".ToString();
                }

                String RecvFileFullPath = String.Empty;
                if (readOptionCount > 10)
                {
                    RecvFileFullPath = "".ToString();
                    if (RecvFileFullPath.Trim() != String.Empty)
                    {
                        // A non-empty name would be resolved against the application base
                        // directory. With the empty value used here, no path is built.
                        RecvFileFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,RecvFileFullPath);
                    }

                }

                String ProxyServer = String.Empty;
                String UserPw = String.Empty;
                if (readOptionCount > 11)
                {
                    ProxyServer = "".ToString();
                    UserPw = "".ToString();

                }

                String userAgent = String.Empty;
                if (readOptionCount > 13)
                {
                    userAgent = UserAgent.ToString();
                }

                String Accept = String.Empty;
                if (readOptionCount > 14)
                {
                    Accept = check_encoding.ToString();
                }

                Boolean isRecvCookie = false;
                if (readOptionCount > 15)
                {
                    isRecvCookie = Cookies_flag;
                }

                Boolean useSSL = false;
                if (readOptionCount > 16)
                {
                    useSSL = method;

                }

                Boolean isSendCookie = false;
                if (readOptionCount > 17)
                {
                    isSendCookie = postData;

                }

                CookieContainer AssistantCookieContainer = null;
                // With cookieMode 1 a container is chosen here. It is the object saved in cookies
                // by an earlier call, cast with as, or a new one when cookies is null.
                if (cookieMode > 0)
                {
                    if (cookies != null)
                    {
                        AssistantCookieContainer = cookies as CookieContainer;
                    }
                    else
                    {
                        AssistantCookieContainer = new CookieContainer();
                    }

                }

                Dictionary<string, string> Dic = null;
                // cookieMode is 1, so this block is skipped and Dic stays null.
                if (cookieMode > 1)
                {
                    if (Dic_header != null)
                    {
                        Dic = Dic_header as Dictionary<string, string>;
                    }
                }

                #endregion


                #region 网页读取
                String html = String.Empty;
                String responseUrl = String.Empty;
                // status starts as "Error", which is the value the later "ok" test sees when no
                // attempt assigns it.
                String status = "Error";
                String statusDescription = String.Empty;
                Int32 attempt = 0;
                Boolean success = false;
                Stream responseStream = null;
                //允许失败后重新尝试三次
                while (attempt < maxAttempts)
                {
                    // A pass ends in break only when ReadHtmlFromURL returns without throwing.
                    // Each exception is logged and uses up one of the three attempts.
                    attempt++;
                    try
                    {
                        // The options passed are those set above: utf-8 decoding, no automatic
                        // redirect, the fixed user agent, empty referer, cookie header, proxy and
                        // file path, and the shared cookie container.
                        html = CrazyRobotTools.Net.ReadHtmlFromURL(url,timeOut, 
                                                          AssistantCookieContainer,
                                                          responseEncodeName,
                                                          allowAutoRedirect,
                                                          refer_header,cookie_header,
                                                          acceptLanguage,useKeepAlive,
                                                          out status,out statusDescription,
                                                          out responseUrl,responseURI,
                                                          RecvFileFullPath,ProxyServer,
                                                          UserPw,userAgent,
                                                          Accept,isRecvCookie,
                                                          useSSL,isSendCookie,Dic,
                                                          out success,out responseStream);//读取远程资源
                        break;
                    }
                    catch (WebException ex)
                    {
                        WriteError("读取网页" + url + "发生错误", ex.Message);
                        // A WebException with a response does not end the loop. Its body still
                        // replaces html and its status code replaces status, so after the last
                        // failed attempt html holds that error body.
                        if (ex.Response != null)
                        {
                            HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                            // status holds the HttpStatusCode name, for example "NotFound",
                            // so the later "ok" comparison only passes for a 200 reply.
                            status = errorResponse.StatusCode.ToString();
                            MemoryStream gizpStream = CrazyRobotTools.GZip.GetGzipStream(errorResponse);
                            Encoding charEncoding = null;
                            // An empty encoding name means the charset is detected from the body.
                            // Here responseEncodeName is "utf-8", because readOptionCount is greater than
                            // 3, so GetEncoding is used.
                            if (responseEncodeName == string.Empty)
                            {
                                charEncoding = CrazyRobotTools.Net.DetectingEncoding(gizpStream);
                            }
                            else
                            {
                                charEncoding = Encoding.GetEncoding(responseEncodeName);
                            }

                            StreamReader resposeData = new StreamReader(gizpStream, charEncoding);
                            //获取对方返回的数据
                            html = resposeData.ReadToEnd();
                            
                        }
                        else
                        {
                            // Without a response, status takes the WebExceptionStatus name, for
                            // example "Timeout".
                            status = ex.Status.ToString();
                        }

                    }
                    catch (Exception ex)
                    {
                        WriteError("读取网页" + url + "发生错误", ex.Message);
                        
                    }
                }
                //AnalyzeText 分析 html
                if (is_check_html > 0)
                {
                    // check_html receives the last body read, which may be an error body. The text
                    // processing below runs only when status is "ok".
                    check_html = html;
                }  
                
                if (cookieMode > 0)
                {
                    // Storing the container back in cookies makes the next Process call on this
                    // instance reuse the same container.
                    cookies = AssistantCookieContainer;
                }

                // The response stream, if any, is closed here. cookieMode is 1, so
                // this always applies.
                if (cookieMode <= 2 && responseStream != null)
                {
                    responseStream.Close();
                    responseStream.Dispose();
                }

                #endregion

                // ToLower makes the test case-insensitive, so "OK" also passes. Any other status
                // skips parsing and returns the empty outputs.
                if (status.ToLower() == "ok")
                {
                    #region 下列处理指链接html 字符串
                    // 替换 \ 为空
                    try
                    {
                        String temp1 = check_html.ToString();
                        // With replaceMode set to 3, the regex path always runs. The
                        // pattern "\\\\" in regex syntax matches a single backslash, so every
                        // backslash is removed. The plain Replace branch would instead look for
                        // two backslashes in a row.
                        if (replaceMode == 3 || (replaceMode == 4 && match_options == true))
                        {
                            RegexOptions replaceOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
                            check_html = Regex.Replace(temp1, "\\\\".ToString(), "".ToString(), replaceOptions);

                        }
                        else
                        {
                            check_html = temp1.Replace("\\\\".ToString(), "".ToString());
                        }

                    }
                    catch (Exception ex)
                    {

                        WriteError("替换文字出错", ex.Message);
                        // A failure here returns false before any output variable is set.
                        return false;
                    }

                    try
                    {
                        if (is_trim == 1)
                        {
                            if (trim_mode > 1)
                            {
                                // Splitting the one-character string on ';' yields one element, so
                                // RTrime holds only the double quote. Trim then removes double
                                // quotes from both ends, turning "\"{...}\"" into "{...}".
                                String[] strArr = "\"".ToString().Split(';');
                                char[] RTrime = new char[strArr.Length];
                                for (Int16 i = 0; i < strArr.Length; i++)
                                {
                                    RTrime[i] = Convert.ToChar(strArr[i]);
                                }
                                check_html = check_html.ToString().Trim(RTrime);

                            }
                            else
                            {
                                check_html = check_html.ToString().Trim();

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteError("Trim语句发生错误", ex.Message);
                        return false;
                    }
                    #endregion

                    #region 实现正则匹配
                    //获取排名最大的前10和20位个数
                    top20_exp = "\"baiduPCTop10\":\"(?<baidutPC1>[\\d]*?)\",\"baiduPCTop20\":\"(?<baiduPC2>[\\d]+)\"[\\S|\\s]*?\"baiduMobileTop10\":\"(?<baiduMobile1>[\\d]*?)\",\"baiduMobileTop20\":\"(?<baiduMobile2>[\\d]+)\"[\\S|\\s]*?\"haosouTop10\":\"(?<haosouTop1>[\\d]*?)\",\"haosouTop20\":\"(?<haosouTop2>[\\d]*?)\"";
                    // top20_exp captures six digit runs from keys in fixed order: the two PC keys,
                    // then after any text the two mobile keys, then the two haosou keys. The Top10
                    // groups and haosouTop20 may match nothing, while baiduPC2 and baiduMobile2
                    // need at least one digit. For "baiduPCTop10":"3","baiduPCTop20":"12",
                    // baidutPC1 gets "3" and baiduPC2 gets "12".
                    MatchCollection matches = null;
                    int index = -1;
                    Regex rx = null;
                    // ECMAScript makes \d match only the digits 0 to 9, and .NET allows that flag
                    // only together with IgnoreCase and Multiline, the other two used here.
                    RegexOptions regexoptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript ;
                    bool firstPass = true;
                    // Each pass rebuilds the Regex and copies one match into the fields. The first
                    // pass runs Matches and sets index to 0, and later passes take matches[index]
                    // until index reaches Count. With several matches, each later match overwrites
                    // the fields, so the values of the last one remain.
                    while (true)
                    {
                        try
                        {

                            // A pattern that fails to compile is logged together with the full
                            // text, and Process returns false.
                            rx = new Regex(Convert.ToString(top20_exp), regexoptions);
                        }
                        catch (Exception ex)
                        {

                            WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(check_html));
                            return false;
                        }


                        Boolean try_pattern = true;
                        if (retry > 2)
                        {
                            try_pattern = match_exp;
                        }

                        if (firstPass)
                        {
                            try
                            {
                                // Matching runs on the cleaned text, after backslashes and the
                                // outer double quotes are gone.
                                matches = rx.Matches(check_html.ToString());
                            }
                            catch (Exception ex)
                            {

                                WriteError("AnalyzeText分析时出错1", ex.Message);
                                return false;
                            }

                            if (matches == null)
                            {
                                if (try_pattern)
                                {
                                    WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(top20_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(check_html));
                                }

                                firstPass = false;
                                break;
                            }

                            index = 0;
                        }

                        // Only the first match is used, because firstPass is cleared after the first
                        // pass and index then passes Count. A second match in the reply is never
                        // read.
                        if (matches == null || index >= matches.Count)
                            break;
                        try
                        {
                            Match match = matches[index];
                            index++;
                            // Group 0 is the whole match, so the loop starts at 1. Every group in
                            // top20_exp is named, so each name read is a field name such as
                            // baidutPC1.
                            for (Int16 i = 1; i < match.Groups.Count; i++)
                            {
                                String mc1 = rx.GroupNameFromNumber(i).Trim();
                                if (mc1 != String.Empty)
                                {
                                    // GetField looks up a public field by that exact name. If none
                                    // exists it returns null, SetValue throws, and the catch below
                                    // returns false.
                                    GetType().GetField(mc1).SetValue(this, match.Groups[i].Value);

                                }
                            }

                        }
                        catch (Exception ex)
                        {

                            WriteError("AnalyzeText 分析时出错2", ex.Message );
                            return false;
                        }

                        firstPass = false;
                    }
                    #endregion
                }

                // OutParamNames needs at least six entries. They receive, in order, the PC top 10
                // and top 20, mobile top 10 and top 20, and haosou top 10 and top 20 counts as
                // strings.
                this.Variables[OutParamNames[0]] = baidutPC1;
                this.Variables[OutParamNames[1]] = baiduPC2;
                this.Variables[OutParamNames[2]] = baiduMobile1;
                this.Variables[OutParamNames[3]] = baiduMobile2;
                this.Variables[OutParamNames[4]] = haosouTop1;
                this.Variables[OutParamNames[5]] = haosouTop2;
                FirstOutput();
                return true;
            }
            catch (Exception ex)
            {
                
                // An exception not handled inside, such as too few ParamValues or OutParamNames,
                // ends here, and Process returns false.
                WriteError("获取5118的百度PC、移动，360前10位，20位的排名个数发生错误", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Check accepts every configuration without inspecting any parameter.
        /// </summary>
        public override bool Check()
        {
            return true;
        }
        /// <summary>
        /// No configuration dialog is offered, and null is returned for any input.
        /// </summary>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        { return null; }
        /// <summary>
        /// StopChild does nothing, and Process reads no stop flag.
        /// </summary>
        public override void StopChild()
        { }
    }
}
