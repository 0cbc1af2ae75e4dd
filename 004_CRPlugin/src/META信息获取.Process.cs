/*
 * Fetches the web page named by the plugin's first parameter and puts its title, meta keywords and
 * meta description into the plugin's three output variables. Process first probes the URL with
 * HttpWebRequest. Only if that request returns a response without throwing does it download the
 * page through CrazyRobotTools.Net.ReadHtmlFromURL, decoded as utf-8, and read the first charset
 * declaration from it. If a charset is found, the page is downloaded again with that charset, and
 * its title, meta tags and their content attributes are parsed with regular expressions. Captured
 * values reach the fields by reflection on named regex groups. Cookies are carried between
 * downloads in the cookies field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using CrazyRobotTools;
using SolsaRen;
using System.Text.RegularExpressions;
namespace CR_Plugin
{
//插件主类
//插件命名是：命名空间.类名,插件文件名 
public partial class META信息获取 : CRPlugin 
{
    /// <summary>
    /// Returns false when a regex step, a reflection write or any unexpected exception fails, and
    /// in that case no outputs are written. Otherwise it returns true, even when the page could not
    /// be fetched, and the placeholder values are output.
    /// </summary>
    protected override bool Process()//执行插件
    {
try
	{
		#region 从外部获取数据
		// The URL comes from the first plugin parameter, and every later request reads check_url
		// rather than a local copy.
		check_url = ParamValues[0].toString();
        #endregion

        // This browser string is what both page downloads send; the probe request below takes its
        // user agent from CRSetting.GetIEUserAgent instead.
        UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36";
        // Every output starts as this placeholder. A failed probe, a non-OK download, a missing
        // charset declaration or a tag with no match leaves the placeholder in the matching
        // output.
        no_message = "未获取";
        title = no_message;
        keywords = no_message;
        Description = no_message;
        // The default charset is never used for a download, because the second download only
        // happens after a regex match has overwritten charset.
        charset = "utf-8";
        // ischeck becomes 1 only when a charset declaration is found, and it gates the second
        // download and all title and meta parsing.
        ischeck = 0;

        if (!check_url.Contains("http"))
        {
            check_url = "http://" + check_url;
        }

        // Timeout is in milliseconds, so 30000 gives the probe 30 seconds.
        int probeTimeout = 30000;
        string urlPattern = string.Empty;
        string referer = string.Empty;
        string statusText = string.Empty;
        string proxy = string.Empty;
        string contentTypePattern = string.Empty;
        Int64 minContentLength = int.MinValue;

        string url = check_url.ToString();
        string redirectUrl = url;
        HttpWebResponse myResponse = null;
        Stream myStream = null;
        Int64 contentLength = 0;

        try
        {
            // The probe only checks that the server answers. Its body stream is opened and closed
            // without being read, so the Accept-Encoding header does not affect anything parsed
            // later.
            HttpWebRequest myRequest = WebRequest.Create(url) as HttpWebRequest;
            myRequest.UserAgent = CrazyRobotTools.CRSetting.GetIEUserAgent();
            myRequest.Timeout = probeTimeout;
            myRequest.Referer = referer;
            myRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
            myRequest.Headers.Add("UA-CPU", "x86");
            myRequest.KeepAlive = false;
            myRequest.Method = "Get";

            ServicePoint servicePoint = myRequest.ServicePoint;

            // proxy is empty here, so this branch is skipped; when no system default proxy is
            // configured, the request is told explicitly to use none.
            if (proxy != string.Empty)
            {
                WebProxy myProxy = new WebProxy(string.Format("http://{0}/", proxy), true);
                myRequest.Proxy = myProxy;
            }
            else if (WebRequest.DefaultWebProxy == null)
            {
                myRequest.Proxy = null;
            }

            // GetResponse throws WebException for protocol errors such as 404 or 500 as well as
            // for timeouts and name-resolution failures, so each of these goes to the catch below
            // and leaves isok false.
            myResponse = myRequest.GetResponse() as HttpWebResponse;
            myStream = myResponse.GetResponseStream();

            string responseUrl = myResponse.ResponseUri.ToString();

            if (myResponse.Headers != null && myResponse.Headers["Location"] != null)
            {
                redirectUrl = new Uri(myRequest.RequestUri, myResponse.Headers["Location"]).ToString();
            }

            bool urlMatched = true;
            // urlPattern, contentTypePattern and minContentLength are fixed above so that all three
            // flags stay true. As a result, isok is true exactly when GetResponse returns without
            // throwing.
            if (urlPattern != string.Empty)
            {
                Regex re = new Regex(urlPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript);

                Match m = re.Match(responseUrl);
                if (!m.Success)
                    urlMatched = false;

                Match m2 = re.Match(redirectUrl);
                if (!m2.Success)
                    urlMatched = false;
            }

            bool typeMatched = true;
            if (contentTypePattern != string.Empty)
            {
                Regex re = new Regex(contentTypePattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript);
                Match m = re.Match(myResponse.ContentType);
                if (!m.Success)
                    typeMatched = false;
            }
            bool lengthMatched = true;
            // ContentLength is -1 when the server sends no length header. Since -1 is not below
            // int.MinValue, such responses still pass.
            if (myResponse.ContentLength < minContentLength)
                lengthMatched = false;
            isok = (urlMatched && typeMatched && lengthMatched);
            statusText = myResponse.StatusCode.ToString();
            contentLength = myResponse.ContentLength;
        }
        catch (WebException ex)
        {
            isok = false;

            // A protocol error carries the server's response, so its status code name (for example
            // "NotFound") is kept and the response closed. Without a response, as on a timeout,
            // the exception message is kept instead.
            HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
            if (errorResponse != null)
            {
                statusText = errorResponse.StatusCode.ToString();
                errorResponse.Close();
            }
            else
            {
                statusText = ex.Message;
            }
        }
        catch (Exception ex)
        {
            statusText = ex.Message;
            isok = false;
        }
        finally
        {
            // Runs on success and on failure, so the probe's stream and response are released
            // before the page download starts.
            if (myStream != null) myStream.Close();
            if (myResponse != null) myResponse.Close();
        }

	// Only a probe that got a response leads to downloading; otherwise all three outputs keep the
	// placeholder.
	if (isok)
	{
		string urlfangwen = check_url.ToString();
        Int64 maxAttempts = 3;

        Int64 readTimeout = 3000;
        string charactorSet = string.Empty;
        // charactorSet is empty, not "auto", so the ternary yields "utf-8". This first download is
        // therefore decoded as utf-8 whatever the page declares, and the second download below
        // repeats it with the declared charset.
        charactorSet = charactorSet == "auto" ? string.Empty : "utf-8".ToString();

        bool autoRedirect = false;
        // autoRedirect ends up true and is passed to the downloader.
        autoRedirect = true;

        // Referer, start tag, language, post data, upload file and form values are all empty. With
        // an empty uploadFilePath, the Path.Combine below is skipped.
        string pageReferer = string.Empty;
        pageReferer = "".ToString();

        string startTag = string.Empty;
        startTag = "".ToString();

        string acceptLanguage = string.Empty;
        acceptLanguage = "".ToString();

        bool keepAlive = true;

        string postDataStr = string.Empty;
        postDataStr = "".ToString();

        string uploadFilePath = string.Empty;
        uploadFilePath = "".ToString();
        if (uploadFilePath.Trim() != string.Empty)
        {
            uploadFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, uploadFilePath);
        }

        string formField = string.Empty;
        string formFileMime = string.Empty;
        formField = "".ToString();
        formFileMime = "".ToString();

        string UserAgent1 = string.Empty;
        // The page downloads use the Chrome string set at the start, not the probe's user agent.
        UserAgent1 = UserAgent.ToString();

        string referer1 = string.Empty;

        bool iswrite = false;
        bool iswrite1 = false;
        bool iswrite2 = false;

        // A container already held in cookies is reused, so cookies set by one download are sent
        // with the next. A new container is created only when the field is null.
        CookieContainer cookiecon = null;
        if (cookies != null)
        {
            cookiecon = cookies as CookieContainer;
        }
        else
        {
            cookiecon = new CookieContainer();
        }

        Dictionary<string, string> headDic = null;

        string htmlform = string.Empty;
        string responseUrl = string.Empty;
        string status = "Error";
        string statusDescription = string.Empty;

        int i1 = 0;
        bool success = false;
        System.IO.Stream responseStream = null;

        // Makes up to three calls (maxAttempts) and leaves on the first call that returns without
        // throwing. A failed call is logged and retried, so after three failures htmlform and
        // status hold whatever the last attempt left.
        while (i1 < maxAttempts)
        {
            i1++;
            try
            {
                // Of the out parameters, status drives the "ok" test below and responseStream is
                // closed after the loop.
                htmlform = CrazyRobotTools.Net.ReadHtmlFromURL(urlfangwen, readTimeout, cookiecon, charactorSet, autoRedirect,
                                                             pageReferer,
                                                             startTag, acceptLanguage, keepAlive, out status, out statusDescription, out responseUrl,
                                                             postDataStr, uploadFilePath, formField, formFileMime, UserAgent1, referer1,
                                                             iswrite, iswrite1, iswrite2,
                                                             headDic, out success, out responseStream);
                break;
            }
            catch (WebException ex)
            {
                WriteError("读取网页" + urlfangwen + "发生错误", ex.Message);
                // On an HTTP error the error page body is still decoded into htmlform, and status
                // gets the code name such as "NotFound", which fails the "ok" test. The loop then
                // tries again.
                if (ex.Response != null)
                {
                    HttpWebResponse response = ex.Response as HttpWebResponse;
                    status = response.StatusCode.ToString();
                    MemoryStream ms = CrazyRobotTools.GZip.GetGzipStream(response);
                    Encoding encode;

                    // charactorSet is "utf-8" here, so the error body is decoded with
                    // GetEncoding("utf-8").
                    if (charactorSet == string.Empty)
                    {
                        //获取网页字符编码描述信息 decodeStream转换为string
                        encode = CrazyRobotTools.Net.DetectingEncoding(ms);
                    }
                    else
                    {
                        encode = System.Text.Encoding.GetEncoding(charactorSet);
                    }

                    StreamReader reader = new StreamReader(ms, encode);
                    htmlform = reader.ReadToEnd();
                }
                else
                {
                    // Without a response, status becomes the WebExceptionStatus name, for example
                    // "Timeout" or "NameResolutionFailure".
                    status = ex.Status.ToString();
                }
            }
            catch (Exception ex)
            {
                WriteError("读取网页" + urlfangwen + "发生错误", ex.Message);
            }
        }

        // check_html holds the last downloaded text, and it is what the charset regex scans.
        check_html = htmlform;

        // Written back so that the second download and later runs see cookies from this one.
        cookies = cookiecon;

        if (responseStream != null)
        {
            responseStream.Close();
            responseStream.Dispose();
        }

        // The comparison is lowercased, so a status of "OK" matches.
        if (status.ToLower() == "ok")
        {
            // Captures the text after "charset=", with an optional opening quote, up to the next
            // quote or apostrophe. content="text/html; charset=gbk" yields gbk, and <meta
            // charset="utf-8"> yields utf-8. An unquoted value is captured up to the next quote or
            // apostrophe found anywhere after it.
            charset_exp = "charset=(?:\"|')?(?<charset>[^\"]*?)(?:\"|')";

            MatchCollection ms1 = null;

            int mCount1 = -1;

            Regex reg1 = null;

            RegexOptions opts1 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;

            try
            {
                reg1 = new Regex(Convert.ToString(charset_exp), opts1);
            }
            catch (Exception ex1)
            {
                WriteError("AnalyzeText 分析时出错(new Regex)", ex1.Message + "\r\n\r\n" + Convert.ToString(check_html));
                return false;
            }

            // tempflag is always true here, so a null collection would be logged.
            bool tempflag = true;

            try
            {
                ms1 = reg1.Matches(check_html.ToString());
            }
            catch (Exception ex1)
            {
                this.WriteError("AnalyzeText分析时出错1", ex1.Message);
                return false;
            }
            // Regex.Matches returns an empty collection rather than null when nothing matches. A
            // page with no charset declaration therefore reaches the count test with Count 0, and
            // ischeck stays 0.
            if (ms1 == null)
            {
                if (tempflag)
                {
                    WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(charset_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(check_html));
                }
            }
            else
                mCount1 = 0;

            // Only the first match (index 0) is used; later charset declarations are ignored.
            if ((ms1 != null) && (mCount1 < ms1.Count))
            {
                Match m1;
                try
                {
                    m1 = ms1[mCount1];
                    mCount1++;
                    for (int i2 = 1; i2 < m1.Groups.Count; i2++)
                    {
                        // Group 1 is named "charset", so reflection writes the public field of
                        // that name. GetField(string) finds only public fields with the exact,
                        // case-sensitive name. If no such field exists, GetField returns null,
                        // SetValue throws, and Process returns false. The same rule holds for
                        // title, meta_info, keywords and Description below.
                        string name = reg1.GroupNameFromNumber(i2).Trim();
                        if (name != string.Empty)
                            this.GetType().GetField(name).SetValue(this, m1.Groups[i2].Value);
                    }
                }
                catch (Exception ex1)
                {
                    this.WriteError("AnalyzeText 分析时出错2", ex1.Message);
                    return false;
                }

                // The comparison is case-sensitive: "gbk" becomes "gb2312", but "GBK" is left as
                // it is.
                if (charset == "gbk")
                {
                    charset = "gb2312";
                }

                string charsetStr = charset.ToString();
                charset = ClearHtml.ClearHtmlClass.ClearHtml(charsetStr, true);
                // Marks that a charset was read, which enables the second download and all parsing
                // below.
                ischeck = 1;
            }

            ms1 = null;
            mCount1 = -1;
            reg1 = null;
        }

        // Downloads the same URL again, this time decoding with the charset just read. All tag
        // parsing works on this second text.
        if (ischeck == 1)
        {
            string urlfangwen1 = check_url.ToString();
            Int64 maxAttempts1 = 3;

            Int64 readTimeout1 = 3000;
            string charactorSet1 = string.Empty;
            // charactorSet1 is empty, not "auto", so it takes the detected charset, for example
            // "gb2312".
            charactorSet1 = charactorSet1 == "auto" ? string.Empty : charset.ToString();

            bool autoRedirect1 = false;
            autoRedirect1 = true;

            string pageReferer1 = string.Empty;
            pageReferer1 = "".ToString();

            string startTag1 = string.Empty;
            startTag1 = "".ToString();

            string acceptLanguage1 = string.Empty;
            acceptLanguage1 = "".ToString();

            bool keepAlive1 = true;

            string postDataStr1 = string.Empty;
            postDataStr1 = "".ToString();

            string uploadFilePath1 = string.Empty;
            uploadFilePath1 = "".ToString();
            if (uploadFilePath1.Trim() != string.Empty)
            {
                uploadFilePath1 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, uploadFilePath1);
            }

            string formField1 = string.Empty;
            string formFileMime1 = string.Empty;
            formField1 = "".ToString();
            formFileMime1 = "".ToString();

            string UserAgent2 = string.Empty;
            UserAgent2 = UserAgent.ToString();

            string referer2 = string.Empty;

            bool iswrite3 = false;
            bool iswrite4 = false;
            bool iswrite5 = false;

            // Reuses the container that the first download wrote back.
            CookieContainer cookiecon1 = null;
            if (cookies != null)
            {
                cookiecon1 = cookies as CookieContainer;
            }
            else
            {
                cookiecon1 = new CookieContainer();
            }

            Dictionary<string, string> headDic1 = null;

            string htmlform12 = string.Empty;
            string responseUrl1 = string.Empty;
            string status1 = "Error";
            string statusDescription1 = string.Empty;

            int i12 = 0;
            bool success1 = false;
            System.IO.Stream responseStream1 = null;

            // Same three-attempt retry as the first download; it leaves on the first call that
            // does not throw.
            while (i12 < maxAttempts1)
            {
                i12++;
                try
                {
                    htmlform12 = CrazyRobotTools.Net.ReadHtmlFromURL(urlfangwen1, readTimeout1, cookiecon1, charactorSet1, autoRedirect1,
                                                                 pageReferer1,
                                                                 startTag1, acceptLanguage1, keepAlive1, out status1, out statusDescription1, out responseUrl1,
                                                                 postDataStr1, uploadFilePath1, formField1, formFileMime1, UserAgent2, referer2,
                                                                 iswrite3, iswrite4, iswrite5,
                                                                 headDic1, out success1, out responseStream1);
                    break;
                }
                catch (WebException ex)
                {
                    WriteError("读取网页" + urlfangwen1 + "发生错误", ex.Message);
                    if (ex.Response != null)
                    {
                        HttpWebResponse response = ex.Response as HttpWebResponse;
                        status1 = response.StatusCode.ToString();
                        MemoryStream ms = CrazyRobotTools.GZip.GetGzipStream(response);
                        Encoding encode;

                        if (charactorSet1 == string.Empty)
                        {
                            //获取网页字符编码描述信息 decodeStream转换为string
                            encode = CrazyRobotTools.Net.DetectingEncoding(ms);
                        }
                        else
                        {
                            // Here the error body is decoded with the detected charset rather than
                            // utf-8.
                            encode = System.Text.Encoding.GetEncoding(charactorSet1);
                        }

                        StreamReader reader = new StreamReader(ms, encode);
                        htmlform12 = reader.ReadToEnd();
                    }
                    else
                    {
                        status1 = ex.Status.ToString();
                    }
                }
                catch (Exception ex)
                {
                    WriteError("读取网页" + urlfangwen1 + "发生错误", ex.Message);
                }
            }

            // Replaces the utf-8 text; the title and meta regexes below scan this text.
            check_html = htmlform12;

            cookies = cookiecon1;

            if (responseStream1 != null)
            {
                responseStream1.Close();
                responseStream1.Dispose();
            }

            // Parsing happens only if the second download reported OK; otherwise title, keywords
            // and Description keep the placeholder.
            if (status1.ToLower() == "ok")
            {
                // [\S|\s] matches any character including newlines, and the lazy quantifier stops
                // at the first following </title>, so each title element gives one match.
                title_exp = "<title>(?<title>[\\S|\\s]*?)</title>";

                MatchCollection ms1 = null;

                int mCount1 = -1;

                Regex reg1 = null;

                RegexOptions opts1 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;

                bool trans1 = true;

                // Loop used for each regex below. The first pass (trans1 true) builds the match
                // list. Each pass then takes the match at mCount1, writes its named groups into
                // fields and advances. The loop breaks once mCount1 reaches Count. With two
                // <title> elements the loop runs three times, and title ends up holding the second
                // one.
                while (true)
                {
                    try
                    {
                        reg1 = new Regex(Convert.ToString(title_exp), opts1);
                    }
                    catch (Exception ex1)
                    {
                        WriteError("AnalyzeText 分析时出错(new Regex)", ex1.Message + "\r\n\r\n" + Convert.ToString(check_html));
                        return false;
                    }

                    bool tempflag = true;

                    // Matches runs only on the first pass; later passes reuse ms1 and the index.
                    if (trans1)
                    {
                        try
                        {
                            ms1 = reg1.Matches(check_html.ToString());
                        }
                        catch (Exception ex1)
                        {
                            this.WriteError("AnalyzeText分析时出错1", ex1.Message);
                            return false;
                        }
                        if (ms1 == null)
                        {
                            if (tempflag)
                            {
                                WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(title_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(check_html));
                            }

                            trans1 = false;
                            break;
                        }
                        else
                            mCount1 = 0;
                    }

                    if ((ms1 != null) && (mCount1 < ms1.Count))
                    {
                        Match m1;
                        try
                        {
                            m1 = ms1[mCount1];
                            mCount1++;
                            for (int i2 = 1; i2 < m1.Groups.Count; i2++)
                            {
                                string name = reg1.GroupNameFromNumber(i2).Trim();
                                if (name != string.Empty)
                                    this.GetType().GetField(name).SetValue(this, m1.Groups[i2].Value);
                            }
                        }
                        catch (Exception ex1)
                        {
                            this.WriteError("AnalyzeText 分析时出错2", ex1.Message);
                            return false;
                        }
                        trans1 = false;
                    }
                    else
                    {
                        // No more matches: on a page without a <title>, title keeps the
                        // placeholder.
                        ms1 = null;
                        mCount1 = -1;
                        reg1 = null;
                        trans1 = false;
                        break;
                    }

                    // The cleaned value replaces the raw capture after every match, so the last
                    // match wins.
                    string titleStr = title.ToString();
                    title = ClearHtml.ClearHtmlClass.ClearHtml(titleStr, true);
                }

                ms1 = null;
                mCount1 = -1;
                reg1 = null;

                // Captures the attribute text of each <meta ...> tag up to the first '>'. A value
                // such as content="a > b" is therefore cut at the '>' and loses its closing quote.
                meta_info_exp = "<meta(?<meta_info>[^>]*?)>";
                meta_info = "";
                ms1 = null;

                mCount1 = -1;

                reg1 = null;

                opts1 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;

                trans1 = true;

                // Same match-by-match loop over every meta tag. For each tag, meta_info holds that
                // tag's attributes while the keyword and description checks run.
                while (true)
                {
                    try
                    {
                        reg1 = new Regex(Convert.ToString(meta_info_exp), opts1);
                    }
                    catch (Exception ex1)
                    {
                        WriteError("AnalyzeText 分析时出错(new Regex)", ex1.Message + "\r\n\r\n" + Convert.ToString(check_html));
                        return false;
                    }

                    bool tempflag = true;

                    if (trans1)
                    {
                        try
                        {
                            ms1 = reg1.Matches(check_html.ToString());
                        }
                        catch (Exception ex1)
                        {
                            this.WriteError("AnalyzeText分析时出错1", ex1.Message);
                            return false;
                        }
                        if (ms1 == null)
                        {
                            if (tempflag)
                            {
                                WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(meta_info_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(check_html));
                            }

                            trans1 = false;
                            break;
                        }
                        else
                            mCount1 = 0;
                    }

                    if ((ms1 != null) && (mCount1 < ms1.Count))
                    {
                        Match m1;
                        try
                        {
                            m1 = ms1[mCount1];
                            mCount1++;
                            for (int i2 = 1; i2 < m1.Groups.Count; i2++)
                            {
                                string name = reg1.GroupNameFromNumber(i2).Trim();
                                if (name != string.Empty)
                                    this.GetType().GetField(name).SetValue(this, m1.Groups[i2].Value);
                            }
                        }
                        catch (Exception ex1)
                        {
                            this.WriteError("AnalyzeText 分析时出错2", ex1.Message);
                            return false;
                        }
                        trans1 = false;
                    }
                    else
                    {
                        ms1 = null;
                        mCount1 = -1;
                        reg1 = null;
                        trans1 = false;
                        break;
                    }

                    try
                    {
                        // The lowercased copy is only for the word tests. The content regexes run
                        // on the original text, which needs no lowercasing because they use
                        // IgnoreCase.
                        meta_info_tolower = meta_info.ToString().ToLower();
                    }
                    catch (Exception ex1)
                    {
                        WriteError("转小写语句发生错误", ex1.Message);
                        return false;
                    }

                    // Looks for "keywords" anywhere in the tag, not only in the name attribute. A
                    // tag such as name="description" content="search keywords" passes both this
                    // test and the description test, so keywords and Description both get its
                    // content.
                    if (meta_info_tolower.Contains("keywords"))
                    {
                        // Only double-quoted content values match, so content='...' leaves the
                        // field unchanged. Every content="..." pair in the tag is visited, and the
                        // last one wins.
                        keywords_exp = "content=\"(?<keywords>[\\S|\\s]*?)\"";
                        MatchCollection ms3 = null;

                        int mCount3 = -1;

                        Regex reg3 = null;

                        RegexOptions opts3 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;

                        bool trans3 = true;

                        while (true)
                        {
                            try
                            {
                                reg3 = new Regex(Convert.ToString(keywords_exp), opts3);
                            }
                            catch (Exception ex1)
                            {
                                WriteError("AnalyzeText 分析时出错(new Regex)", ex1.Message + "\r\n\r\n" + Convert.ToString(meta_info));
                                return false;
                            }

                            bool tempflag3 = true;

                            if (trans3)
                            {
                                try
                                {
                                    // Runs on the current tag's attribute text, not on the whole
                                    // page.
                                    ms3 = reg3.Matches(meta_info.ToString());
                                }
                                catch (Exception ex1)
                                {
                                    this.WriteError("AnalyzeText分析时出错1", ex1.Message);
                                    return false;
                                }
                                if (ms3 == null)
                                {
                                    if (tempflag3)
                                    {
                                        WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(keywords_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(meta_info));
                                    }

                                    trans3 = false;
                                    break;
                                }
                                else
                                    mCount3 = 0;
                            }

                            if ((ms3 != null) && (mCount3 < ms3.Count))
                            {
                                Match m3;
                                try
                                {
                                    m3 = ms3[mCount3];
                                    mCount3++;
                                    for (int i3 = 1; i3 < m3.Groups.Count; i3++)
                                    {
                                        string name = reg3.GroupNameFromNumber(i3).Trim();
                                        if (name != string.Empty)
                                            this.GetType().GetField(name).SetValue(this, m3.Groups[i3].Value);
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    this.WriteError("AnalyzeText 分析时出错2", ex1.Message);
                                    return false;
                                }
                                trans3 = false;
                            }
                            else
                            {
                                ms3 = null;
                                mCount3 = -1;
                                reg3 = null;
                                trans3 = false;
                                break;
                            }

                            // Cleaned after each match. Across tags, the last meta tag that passes
                            // the test sets the final keywords value.
                            string keywordsText = keywords.ToString();
                            keywords = ClearHtml.ClearHtmlClass.ClearHtml(keywordsText, true);
                        }
                        ms3 = null;
                        mCount3 = -1;
                        reg3 = null;
                    }

                    // Independent of the keywords test, so one tag can feed both fields.
                    if (meta_info_tolower.Contains("description"))
                    {
                        // Reuses the keywords_exp field with a group named Description, so
                        // reflection writes the Description field.
                        keywords_exp = "content=\"(?<Description>[\\S|\\s]*?)\"";
                        MatchCollection ms3 = null;

                        int mCount3 = -1;

                        Regex reg3 = null;

                        RegexOptions opts3 = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;

                        bool trans3 = true;

                        while (true)
                        {
                            try
                            {
                                reg3 = new Regex(Convert.ToString(keywords_exp), opts3);
                            }
                            catch (Exception ex1)
                            {
                                WriteError("AnalyzeText 分析时出错(new Regex)", ex1.Message + "\r\n\r\n" + Convert.ToString(meta_info));
                                return false;
                            }

                            bool tempflag3 = true;

                            if (trans3)
                            {
                                try
                                {
                                    ms3 = reg3.Matches(meta_info.ToString());
                                }
                                catch (Exception ex1)
                                {
                                    this.WriteError("AnalyzeText分析时出错1", ex1.Message);
                                    return false;
                                }
                                if (ms3 == null)
                                {
                                    if (tempflag3)
                                    {
                                        WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(keywords_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(meta_info));
                                    }

                                    trans3 = false;
                                    break;
                                }
                                else
                                    mCount3 = 0;
                            }

                            if ((ms3 != null) && (mCount3 < ms3.Count))
                            {
                                Match m3;
                                try
                                {
                                    m3 = ms3[mCount3];
                                    mCount3++;
                                    for (int i3 = 1; i3 < m3.Groups.Count; i3++)
                                    {
                                        string name = reg3.GroupNameFromNumber(i3).Trim();
                                        if (name != string.Empty)
                                            this.GetType().GetField(name).SetValue(this, m3.Groups[i3].Value);
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    this.WriteError("AnalyzeText 分析时出错2", ex1.Message);
                                    return false;
                                }
                                trans3 = false;
                            }
                            else
                            {
                                ms3 = null;
                                mCount3 = -1;
                                reg3 = null;
                                trans3 = false;
                                break;
                            }

                            // As with keywords, the last qualifying meta tag decides the final
                            // Description.
                            string descriptionText = Description.ToString();
                            Description = ClearHtml.ClearHtmlClass.ClearHtml(descriptionText, true);
                        }
                        ms3 = null;
                        mCount3 = -1;
                        reg3 = null;
                    }
                }
                ms1 = null;
                mCount1 = -1;
                reg1 = null;
            }
        }
	}

// Output order is fixed: the first output name gets the title, the second the keywords and the
// third the description. Placeholders are output wherever a step found nothing.
Variables[OutParamNames[0]] = title;

Variables[OutParamNames[1]] = keywords;

Variables[OutParamNames[2]] = Description;

// Called only after all three output variables are set.
FirstOutput();
        return true;
		}
			catch (System.Exception ex)
			{
				// Any exception not handled by the inner catches ends here; no outputs are written
				// and false is returned.
				base.WriteError("获取网站的META信息,title、keywords、Description发生错误", ex.Message);
				return false;
			}
    }
}
}
