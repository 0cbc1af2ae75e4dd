/*
 * Looks up where a given site appears in Sogou mobile web search results for a keyword, and
 * reports how often it appears and its first position. The keyword is URL-encoded, then result
 * pages are fetched one at a time, the first from the search list URL and later ones from the ajax
 * query URL, with up to three tries per page, one cookie container carried across requests and a
 * two-second pause between pages. Each page is scanned with a link regex whose named groups are
 * written into same-named fields by reflection. Titles are cleaned, the target address is pulled
 * out of each link, and every address containing the checked domain raises the counters. Scanning
 * stops at result checkrow or after the last page, and the two counts are written to the output
 * variables.
 */
using SolsaRen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Web;


namespace CR_Plugin
{
	public partial class 获取搜狗移动即时排名: SolsaRen.CRPlugin
	{
		/// <summary>
		/// Returns true after writing both outputs. Returns false when a regex, replace, trim or
		/// sleep step throws (after logging it), or when anything else throws into the outer catch.
		/// </summary>
		protected override bool Process() {
		
			try {

				// ParamValues must hold at least two entries: the keyword, and the address whose
				// domain is looked for in the results.
				keyword 			=	ParamValues[0].toString();	//关键词
				check_url 			=	ParamValues[1].toString();	//要查找的网址
				int cutDomainMode			=	1; //1.截取网址域名
				dynamic reportUrlNoMatch		=	null; //网址正则没有结果时是否记录错误
				int urlNoMatchSource			=	2; //大于2时使用reportUrlNoMatch
				dynamic trimChars			=	null; //Trim时要去除的字符，以;分隔
				int trimMode				=	1; //1.截断标题首尾的字符
				int trimCharsMode			=	1; //大于1时使用trimChars
				int clearHtmlMode			=	3; //清除html标记的方式
				int citeReplaceMode			=	4; //3或4时用正则清除cite代码
				int infoReplaceMode			=	4; //3或4时用正则清除info代码
				dynamic urlCharset			=	null; //转换网址使用的编码
				int urlCharsetMode			=	2; //大于等于3时使用urlCharset
				dynamic reportRankNoMatch		=	null; //排名正则没有结果时是否记录错误
				int rankNoMatchSource			=	2; //大于2时使用reportRankNoMatch
				dynamic headersValue			=	null; //请求头
				dynamic followTitleRefreshJumpValue	=	null;
				dynamic isMasterAddressValue		=	null;
				dynamic saveHtmlValue			=	null;
				dynamic acceptTypeValue		=	null;
				// With resultMode 2, both the page source (so_html) and the status text (status)
				// are kept. With cookieMode 1, cookies are reused across pages but the headers
				// dictionary is never passed.
				int resultMode				=	2; //大于0保存网页源码，大于1保存状态码
				int cookieMode				=	1; //大于0使用cookies，大于1使用请求头
				// requestParamCount 14 decides which request options below get a value. Options
				// gated by counts up to 13 are set, while those gated by 14 and higher (accept
				// type, save, master address, title refresh) keep their defaults, so the null
				// dynamic values behind them are never cast.
				int requestParamCount			=	14; //使用的浏览参数个数
				int keywordCharsetMode			=	3; //大于等于3时使用utf-8编码关键词
				// no_message replaces a zero first_rank or all_rank at the end, so a site that is
				// never found is reported as this text rather than as 0.
				no_message 		=	 "未获取到排名"; 	//无结果时显示的文本
				first_rank 		=	 0; 	//第一个网址的排名
				all_rank 		=	 0; 	//前100个网站出现的个数
				check_rank 		=	 0; 	//计数查找的排名
				// checkrow caps the scan at 100 counted results; with rn at 10 results per page,
				// that is at most 10 pages.
				checkrow 		=	 100; 	//检查到连续总排名位置
				rank 		=	 0; 	//累加排名个数
				UserAgent 		=	 "Mozilla/5.0 (iPhone; CPU iPhone OS 11_0 like Mac OS X) AppleWebKit/604.1.38 (KHTML, like Gecko) Version/11.0 Mobile/15A372 Safari/604.1";
				// The link must carry class="resultLink", placed either before or after href; both
				// alternatives use the group name jump_url, so either order fills the same field.
				// pagetitle takes the link's inner HTML, with [\S|\s]*? matching lazily across
				// newlines up to the first </a>.
				rank_regexp 		=	 "(?:<a[^>]*?class=\"resultLink\"[^>]*?href=\"(?<jump_url>[^>]*?)\"[^>]*?>|<a[^>]*?href=\"(?<jump_url>[^>]*?)\"[^>]*?class=\"resultLink\"[^>]*?>)(?<pagetitle>[\\S|\\s]*?)</a>";
				
				Encoding temp_Enc = null; //临时编码，用于转换关键词
				// Both branches give UTF-8, so the keyword is encoded as UTF-8 bytes either way.
				if (keywordCharsetMode >= 3) temp_Enc = Encoding.GetEncoding("utf-8"); else temp_Enc = Encoding.UTF8;
				
				// The literal comparison is always true, so the keyword is URL-encoded (a space
				// becomes +, non-ASCII text becomes %XX UTF-8 bytes), and keyword_en is the form
				// placed in the query string.
				if ("En".ToString().ToLower() == "en")
					keyword_en	=	HttpUtility.UrlEncode(keyword.ToString(), temp_Enc);
				else
					keyword_en	=	HttpUtility.UrlDecode(keyword.ToString(), temp_Enc); //要检查的关键词
				
				rn	=	10;
				pagesize		=	 1;//要读取的页数
				
				
				if (checkrow > rn) {
					// Example: checkrow 100 and rn 10 give (100-1)/10+1 = 10 pages; checkrow 95
					// gives 94/10+1 = 10 as well, so the integer division rounds up.
					pagesize		=	 (checkrow - 1) / rn + 1;
				}
				s_pager	=	1;//当前页
				
				
				do
				{
					
					if (s_pager > 1) {
						// Resets the running rank to the number of results on earlier pages, e.g.
						// page 3 starts at 3*10-10 = 20, so its first counted result is 21. This
						// assumes every page yields rn counted results.
						rank = s_pager * rn - rn;
					}
					
					// The first page comes from the full search list page, while later pages come
					// from the ajax endpoint with p set to the page number.
					if (s_pager == 1) {
						so_url		=	 String.Format("https://m.sogou.com/web/searchList.jsp?keyword={0}",  keyword_en);
					} else {
						so_url		=	 String.Format("https://m.sogou.com/web/search/ajax_query.jsp?type=1&keyword={0}&dp=1&v=5&p={1}&s_from=pagenext&showextquery=1",  keyword_en, s_pager);
					}
						
					
					so_reff 		=	 "https://m.sogou.com";
					string url	=	System.Convert.ToString(so_url);	//要浏览的地址
					long tryMax		=	3; // 浏览器失败之后重新浏览次数
					long timeout		=	10000; //浏览超时时长(毫秒)
					string webCharset	=	String.Empty;	//已知的网页编码格式
					if (requestParamCount > 3) {
					// webCharset starts empty and never equals "auto" here, so this sets "utf-8"
					// and responses are decoded as UTF-8 instead of being detected.
					webCharset	=	webCharset == "auto" ? String.Empty : "utf-8";
					}
					bool allowAutoRedirect	=	false;	//是否跟进HTTP请求的转向
					if (requestParamCount > 4) {
					allowAutoRedirect		=	true;
					}
					string fakeRef	=	String.Empty;	//伪造的引用页
					if (requestParamCount > 5) {
					fakeRef		=	System.Convert.ToString(so_reff);
					}
					string postDataStr	=	String.Empty;	//post数据字符串
					if (requestParamCount > 6) {
					postDataStr		=	"";
					}
					string acceptLanguage	=	String.Empty;	//请求语言
					if (requestParamCount > 7) {
					acceptLanguage		=	"zh-CN";
					}
					Boolean keepAlive	=	true;	//是否保持连接
					if (requestParamCount > 8) {
					keepAlive		=	true;
					}
					string encodingExceptions	=	String.Empty;	//需要的编码
					if (requestParamCount > 9) {
					encodingExceptions		=	"";
					}
								
					string sLine		=	String.Empty;
					
					
					if (requestParamCount > 10) {
						sLine		=	"";
						if (sLine.Trim() != string.Empty)
						{
							sLine = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sLine);
						}
					}
					
					
					string client_cert_p12	=	string.Empty;
					string cert_password	=	string.Empty;
					if (requestParamCount > 11) {
						client_cert_p12		=	"";
						cert_password		=	"";
						
					}
					
					string userAgent	=	String.Empty;
					if (requestParamCount > 13) {
					// Sends the iPhone browser string held in UserAgent with each request.
					userAgent		=		System.Convert.ToString(UserAgent);
					}
					
					string AcceptType	=	String.Empty;	//允许响应的类型
					if (requestParamCount > 14) {
					AcceptType		=		acceptTypeValue.ToString();
					}
					
					Boolean saveHtml	=	false;	//是否保存网页至本地
					if (requestParamCount > 15) {
					saveHtml		= (Boolean)saveHtmlValue;
					}
					
					Boolean isMasterAddress	=	false;	//是否是主站的地址
					if (requestParamCount > 16) {
					isMasterAddress		= (Boolean)isMasterAddressValue;
					}
					
					Boolean followTitleRefreshJump	=	false;	//是否跟进title中包含refresh的URL
					if (requestParamCount > 17) {
					followTitleRefreshJump		=		(Boolean)followTitleRefreshJumpValue;
					}
					
					
					CookieContainer cookies	=	null;	//使用的cookies
					// A container shared through this.cookies is reused, or created on the first
					// page. It is stored back after the fetch, so the next page sends the same
					// cookies.
					if (cookieMode > 0) {
						if (this.cookies != null) {
						cookies	=	this.cookies as CookieContainer;
						} else {
						cookies	=	new CookieContainer();
						}
					}
					
					Dictionary<string, string> Headers	=	null;	//请求头
					if (cookieMode > 1) {
						if (headersValue != null) {
						Headers	=	headersValue as Dictionary<string, string>;
						}
					}
					
					string _html	=	String.Empty;
					string responseUrl	=	String.Empty;
					string statusCode	=		"Error";
					string statusDescription	=		String.Empty;
					int tries = 0;
					bool success = false;
					Stream BinaryStream	=	null;
					// A fetch is tried at most tryMax (3) times and stops at the first call that does
					// not throw. On a WebException that has a response, the status code and the
					// error page body are kept, so so_html holds that body instead of results.
					while (tries < tryMax)
					{
						tries++;
						try 
						{
							// ReadHtmlFromURL returns the page body and reports the status code,
							// status description, final URL, success flag and a binary stream
							// through out parameters.
							_html = CrazyRobotTools.Net.ReadHtmlFromURL(url, timeout, cookies, webCharset, allowAutoRedirect, fakeRef, postDataStr, acceptLanguage, keepAlive, out statusCode, out statusDescription, out responseUrl, encodingExceptions, sLine, client_cert_p12, cert_password, userAgent, AcceptType, saveHtml, isMasterAddress, followTitleRefreshJump, Headers, out success, out BinaryStream);
							break; //如果抓取成功，就退出循环
						} 
						catch(WebException wex) 
						{
							WriteError("读取网页" + url + "发生错误", wex.Message);
							if (wex.Response != null) {
								HttpWebResponse response	=	wex.Response as HttpWebResponse; //响应信息
								statusCode	=	System.Convert.ToString(response.StatusCode);
								// Even for an error status, the response body is read with gzip or
								// deflate unpacked; the charset is detected from the stream when
								// webCharset is empty, and taken from webCharset (here utf-8)
								// otherwise.
								Stream myResponseStream = CrazyRobotTools.GZip.GetGzipStream(response); //可支持gzip和deflate
								Encoding enc;
								if (webCharset == String.Empty) {
									enc	=	CrazyRobotTools.Net.DetectingEncoding(myResponseStream);
								} else {
									enc	=	Encoding.GetEncoding(webCharset);
								}
								StreamReader myStreamReader = new StreamReader(myResponseStream, enc);
								_html	=	myStreamReader.ReadToEnd();
							} else {
								// Without a response, the WebException status name stands in for
								// the HTTP code, so the page is not parsed below.
								statusCode	=	System.Convert.ToString(wex.Status);
							}
						}
						catch(Exception ex) 
						{
							WriteError("读取网页" + url + "发生错误", ex.Message);
						}
					}
					
					if (resultMode > 0) {
						so_html	=	_html; //网页源码
					}
					if (resultMode > 1) {
						status	=	statusCode; 	//http状态码
					}
					if (cookieMode > 0) {
						this.cookies	=	cookies;
					}
					// The binary stream is closed only when cookieMode is 2 or lower.
					if (cookieMode <= 2 && BinaryStream != null) {
						BinaryStream.Close();
						BinaryStream.Dispose();
					}
					
					bool rankFinished = false; //已检查到总排名位置
					// Parsing runs only when the status text equals "ok" in any case. Any other
					// status skips this page's results but still sleeps and moves on to the next
					// page.
					if (statusCode.ToLower() == "ok")
					{
						
						jump_url			=	 "";//获取到的网址
						realurl			=	 ""; //解码后的网址
						pagetitle 		=	 "" ; //检查到网址匹配 标题
						MatchCollection ret = null; //使用正则部分
						int i = -1;
						Regex regexrank = null;
						// .NET allows ECMAScript only together with IgnoreCase and Multiline;
						// adding any other option makes the Regex constructor throw.
						RegexOptions reOptionrank = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
						bool collectionOrMatch = true; //默认true 首次读取匹配集合
						
						// Each pass handles one match. The first pass runs Matches and sets the
						// cursor i to 0; later passes skip that step because collectionOrMatch is
						// false. The loop ends once i reaches ret.Count.
						while (true)
						{
							try
							{
								regexrank	= new Regex(Convert.ToString(rank_regexp), reOptionrank);
							}
							catch (Exception ex)
							{
								WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(so_html));
								return false;
							}
							
							bool reportNoMatch = true;
							if (rankNoMatchSource > 2) reportNoMatch = reportRankNoMatch;
							if (collectionOrMatch)
							{
								try
								{
									ret = regexrank.Matches(Convert.ToString(so_html));
								}
								catch (Exception ex)
								{
									WriteError("AnalyzeText分析时出错1", ex.Message);
									return false;
								}
								if (ret == null)
								{
									if (reportNoMatch)
									{
										WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(rank_regexp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(so_html));
									}
									collectionOrMatch = false;
									break;
								}
								else
								{
									i = 0; //集合的游标
								}
							}
							//这个单词的位置
							if (ret != null && i < ret.Count)
							{
								try
								{
									Match mh = ret[i];
									i++;
									// Group 0 is the whole match, so numbering starts at 1. Each
									// named group's value is written to the public field of the
									// same name on this object, which fills jump_url and
									// pagetitle. A group name with no such field throws, which is
									// logged and ends Process with false.
									for (int n1 = 1; n1 < mh.Groups.Count; n1++) {
										var groupName = regexrank.GroupNameFromNumber(n1).Trim();
									  if (groupName != string.Empty) this.GetType().GetField(groupName).SetValue(this, mh.Groups[n1].Value);
									}
								}
								catch (Exception ex)
								{
									WriteError("AnalyzeText 分析时出错2", ex.Message);
									return false;
								}
						        collectionOrMatch = false; //使用集合第一次跳出
							} else {
								ret = null; //清除
								i = -1;	//清除
								regexrank = null;
								collectionOrMatch = false;
								break;
							}
							
							
							// A WeChat result marked by this icon class gets a fixed title built
							// from the keyword instead of its markup.
							if (pagetitle.Contains("title-icon icon-wx")) {
								pagetitle = keyword + "的相关内容_搜狗微信";
							}
							//尝试先替换
							if ("De".ToString().ToLower() == "en")
								jump_url	=	HttpUtility.HtmlEncode(jump_url.ToString()).Replace(" ","&nbsp;").Replace(">","&lt;").Replace("<","&gt;").Replace("\"","&quot;");
							else
								jump_url 	=	HttpUtility.HtmlDecode(jump_url.ToString()).Replace("&nbsp;", " ").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"");
							Encoding encode;
							// Before this, the link was HTML-decoded (&amp; becomes &). Because
							// urlCharsetMode 2 is below 3, it is then URL-decoded as UTF-8, so the
							// &url= parameter below reads as a plain address.
							if (urlCharsetMode >= 3) encode = Encoding.GetEncoding(urlCharset.ToString()); else encode = Encoding.UTF8;
							//将错版页面修复成真实地址
							if ("De".ToString().ToLower() == "en")
								jump_url 	=	HttpUtility.UrlEncode(jump_url.ToString(),encode);
							else
								jump_url 	=	HttpUtility.UrlDecode(jump_url.ToString(),encode);
							try
							{
								//定义 替换网页上无用的html内容使用正则
								if (infoReplaceMode == 3 || infoReplaceMode == 4) {
									RegexOptions reOptioninfo = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
									// With infoReplaceMode 4, the regex path runs and cuts each
									// <div class="info"> block, up to its first closing </div>,
									// out of the title.
									pagetitle = Regex.Replace(Convert.ToString(pagetitle), "<div class=\"info\">[\\S|\\s]*?</div>", "", reOptioninfo);
								} else {
									pagetitle 	=	Convert.ToString(pagetitle).Replace("<div class=\"info\">[\\S|\\s]*?</div>","");
								}
							}
							catch (Exception ex)
							{
								WriteError("替换文字出错", ex.Message);
								return false;
							}
							//替换成我们需要的字符
							try
							{
								if (citeReplaceMode == 3 || citeReplaceMode == 4) {
									RegexOptions reOptioncite = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
									// With citeReplaceMode 4, each title-cite element is cut out
									// of the title in the same way before the HTML is cleared.
									pagetitle = Regex.Replace(Convert.ToString(pagetitle), "<cite class=\"title-cite\">[\\S|\\s]*?</cite>", "", reOptioncite);
								} else {
									pagetitle 	=	Convert.ToString(pagetitle).Replace("<cite class=\"title-cite\">[\\S|\\s]*?</cite>","");
								}
							}
							catch (Exception ex)
							{
								WriteError("替换文字出错", ex.Message);
								return false;
							}
							
							bool AgressiveTrim = false;
							if (clearHtmlMode > 1) {
								AgressiveTrim = false;
							}
							
							
							bool keepNoBreakSpace = true;
							if (clearHtmlMode > 2) {
								keepNoBreakSpace = false;
							}
							
							// With clearHtmlMode 3, AgressiveTrim stays false and keepNoBreakSpace
							// becomes false, so the title goes through ClearHtml without keeping
							// non-breaking spaces.
							string htmlText = pagetitle.ToString();
							if (AgressiveTrim) {
								htmlText = ClearHtml.ClearHtmlClass.HtmlStripTags(htmlText, true, true, keepNoBreakSpace);
								pagetitle = htmlText;
							} else {
								pagetitle	=	 ClearHtml.ClearHtmlClass.ClearHtml(htmlText, keepNoBreakSpace); //清除非字母、汉字、数字的非法字符和html标记
							}
							
							try
							{
								// 截断首尾的空白字符或指定字符
								if (trimMode == 1) {
									// trimCharsMode 1 selects the plain whitespace Trim. The split
									// path would need trimChars to be a ;-separated list of single
									// characters, since Convert.ToChar throws on any longer or
									// empty piece.
									if (trimCharsMode > 1) {
										//参数	说明
										//trimChar[]	一个数组，它包含要从当前字符串中移除的字符，或者为空引用（Nothing 在 Visual Basic 中）。
										string[] charStrings = (string[])trimChars.ToString().Split(';');
										char[] charArr = new char[charStrings.Length];
										for (int p = 0;p < charStrings.Length;p++) {
											charArr[p] = Convert.ToChar(charStrings[p]);
										}
										pagetitle = pagetitle.ToString().Trim(charArr);
									} else {
										pagetitle = pagetitle.ToString().Trim();
									}
								}
	
							}
							catch (Exception ex)
							{
								WriteError("Trim语句发生错误", ex.Message);
								return false;
							}
			
							readurl_exp = "&url=(?<realurl>[^>]*?)(?:$|&f=0|&vrid)";
							//要获取地址，可能也有不成功的结果，定义使用正则
							MatchCollection retrealurl = null;
							int readrealurls = -1;
							Regex regexrealurl = null;
							RegexOptions reOptionrealurl = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
							
							bool collectionOrMatchrealurl = true; //默认true 首次读取匹配集合
							
							// Uses the same cursor pattern as the result loop, here over the &url=
							// matches in jump_url. rank is raised once per such match, so a result
							// link with no &url= part ends this loop at once and is not counted.
							while (true)
							{
								try
								{
									regexrealurl	= new Regex(Convert.ToString(readurl_exp), reOptionrealurl);
								}
								catch (Exception ex)
								{
									WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(jump_url));
									return false;
								}
								
								bool reportNoMatchrealurl = true;
								if (urlNoMatchSource > 2) reportNoMatchrealurl = reportUrlNoMatch;
								if (collectionOrMatchrealurl)
								{
									try
									{
										retrealurl = regexrealurl.Matches(Convert.ToString(jump_url));
									}
									catch (Exception ex)
									{
										WriteError("AnalyzeText分析时出错1", ex.Message);
										return false;
									}
									if (retrealurl == null)
									{
										if (reportNoMatchrealurl)
										{
											WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(readurl_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(jump_url));
										}
										collectionOrMatchrealurl = false;
										break;
									}
									else
									{
										readrealurls = 0; //集合的游标
									}
								}
								//要获取的地址
								if (retrealurl != null && readrealurls < retrealurl.Count)
								{
									try
									{
										Match mhrealurl = retrealurl[readrealurls];
										readrealurls++;
										for (int n3 = 1; n3 < mhrealurl.Groups.Count; n3++) {
											var groupName = regexrealurl.GroupNameFromNumber(n3).Trim();
										  if (groupName != string.Empty) this.GetType().GetField(groupName).SetValue(this, mhrealurl.Groups[n3].Value);
										}
									}
									catch (Exception ex)
									{
										WriteError("AnalyzeText 分析时出错2", ex.Message);
										return false;
									}
							        collectionOrMatchrealurl = false; //使用集合第一次跳出
								} else {
									retrealurl = null; //清除
									readrealurls = -1;	//清除
									regexrealurl = null;
									collectionOrMatchrealurl = false;
									break;
								} 
							
							
								// Shopping results are replaced by a shop search address built
								// from the raw, unencoded keyword.
								if (realurl.Contains("gouwu.sogou")) {
									realurl = "https://gouwu.sogou.com/shop?query=" + keyword;
								}
								// When realurl is empty, pageurl keeps the value from the previous
								// result.
								if (realurl != "") {
									pageurl = realurl;
								}
							
								rank = rank + 1;
								try
								{
									if (cutDomainMode == 1) { 
										// check_url is reduced to its domain on each counted
										// result. A failure here is only logged, leaving check_url
										// as it was. The Contains test below is a substring match,
										// so any address containing that text counts.
										check_url 	=	CrazyRobotTools.Net.GetRealDomain(check_url.ToString()); //截取网址域名
									}
								}
								catch (Exception ex)
								{
									WriteError("GetDomain语句发生错误", ex.Message);
								}
								//查询此网址
								if (pageurl.Contains(check_url))
								{
									//check_rank==1等于这个搜索的第一个
									check_rank = check_rank + 1;
									// Example: if matches land at ranks 4 and 17, first_rank
									// becomes 4 and all_rank becomes 2.
									if (check_rank == 1) {
										first_rank = rank;
									}
									
									all_rank			=	 all_rank + 1; //前100个网站出现的个数
								}
								
								// Reaching rank checkrow (100) sets rankFinished, which breaks
								// this loop, the result loop and the page loop in turn, skipping
								// the final sleep.
								if (rank == checkrow) {
									rankFinished = true;
									break;//如果查到连续到总数后退出
								}
							} 
							if (rankFinished) break;
						} //循环结束 
						
					} 
					if (rankFinished) break;
					// so_reff records the URL just fetched before the pause and the move to the
					// next page.
					so_reff = so_url;
			//睡眠2秒钟
			try
			{
				//参数millisecondsTimeout 表示线程睡眠的毫秒数。 Int32.MaxValue(2147483647)表示无限期睡眠
				Thread.Sleep(2000);
			}
			catch (Exception ex)
			{
				WriteError("Sleep出错", ex.Message);
				return false;
			}
			s_pager++;
 						
		} while (s_pager <= pagesize);
				
					
				
					//第一个排名
					if (first_rank == 0) {
						first_rank = no_message;
					}
					if (all_rank == 0) {
						all_rank = no_message;
					}
					
					// OutParamNames must hold two names: the first receives the occurrence count
					// and the second the first rank, either of which may be the no_message text.
					// FirstOutput is then called.
					Variables[OutParamNames[0]] = this.all_rank;	//出现的个数
		            Variables[OutParamNames[1]] = this.first_rank;	//第一个排名
		            FirstOutput();
					return true; 
			} catch (System.Exception ex) {
				// Any exception not handled by the inner handlers lands here and is logged with
				// its message. Process then returns false without writing outputs.
				WriteError("获取搜狗移动即时排名，第一个关键词出现的位置和100名内所有的排名个数发生错误", ex.Message);
			}
			return false;
		}
		
		
	}
}
