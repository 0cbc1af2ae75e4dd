/*
 * Fetches a public domain-deletion lookup page for one domain and turns its info blocks into six
 * output variables. Process sets fixed request options, tries the download up to three times, and
 * keeps the page text and the cookie container in fields. If the status is "ok" and the page lacks
 * the failure text, it matches each info div in page order. It strips the markup from each
 * captured block and stores it in age, status, creation, expiry, deletion or countdown by
 * position. The six values then go to the caller's output variables. Most failures are logged
 * through WriteError and make Process return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SolsaRen;
using CrazyRobotTools;
using System.Text;
using System.Net;
using System.Web;

namespace CR_Plugin
{
    public class 域名过期查询 : CRPlugin
    {
		public dynamic domain;//待查询的域名
		public dynamic UserAgent;
		public dynamic tt;//获取秒级时间
		public dynamic doman_age;//域名年龄
		public dynamic doman_status;//域名状态(启用Client)
		public dynamic doman_create_time; //域名创建时间
		public dynamic doman_end_time; //域名到期时间
		public dynamic doman_delete_time; //域名删除时间
		public dynamic doman_delete_sort; //删除倒计时
		public dynamic check_url;//域名到期查询
		public dynamic check_html;//检查到的html
		public dynamic cookies;//cookies
		public dynamic domain_extime_values_exp;//匹配数据正则表达式
		/// <summary>
		/// Holds how many regex matches have been used so far; values 1 to 6 pick which output
		/// field gets the current block.
		/// </summary>
		public dynamic isnum;

		/// <summary>
		/// Filled by reflection, because the regex's named group has this exact field name;
		/// renaming either one breaks parsing.
		/// </summary>
		public dynamic domain_extime_values;//原始数据源
		public override string GetHelp { get { return "域名过期查询(\"待查询的域名\",输出到 域名年龄,输出到 域名状态,输出到 域名创建时间,输出到 域名到期时间,输出到 域名删除时间,输出到 删除倒计时);"; } }

		public override string ExpressionReg { get { return ""; } }

		public override string PluginName { get { return "域名过期查询"; } }

		public override string Intro { get { return "域名到期查询"; } }

		protected override bool Process()
		{
			try
			{
				domain = ParamValues[0].toString();//待查询的域名

				dynamic readcookies_forreturn = null;
				dynamic saveCookies_forsave = null;
				int clearOptionCount = 1;
				dynamic setcookies_forindex = null;
				int analyzeOptionCount = 2;
				dynamic finalbodyhex = null;
				dynamic finalbody = null;
				dynamic finalheader = null;
				dynamic finaldesc = null;
				dynamic finalstatus = null;

				int indexOutCount = 1;
				int cookieMode = 1;
				// Fixed at 14, this gates the option blocks below: every check from "> 3" through
				// "> 13" passes, while "> 14" and higher fail, so contentType, body reading,
				// formatting and ignore-error keep their defaults.
				int psizegetintvalue = 14;
				this.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36";
				try
				{
					TimeSpan NowTime = DateTime.UtcNow - DateTime.Parse("1970-01-01 0:0:0");
					double intTime = NowTime.TotalMilliseconds;
					tt = intTime.ToString("0");
				}
				catch (Exception ex)
				{
					WriteError("获取js中的秒级时间发生错误", ex.Message);
					return false;
				}
				doman_age = "";
				doman_status = "";
				doman_create_time = "";
				doman_end_time = "";
				doman_delete_time = "";
				doman_delete_sort = "";
				// The domain is appended to the query string exactly as given, with no encoding.
				check_url = "http://tool.chinaz.com/DomainDel/?wd=" + domain;
				string webUrl = check_url.ToString();


				int reTryTimes = 3;        //发生异常时重复发送消息次数（0，1，2，...)
				int TimeOut = 30000;       //超时 (毫秒)
				string strResponseEncoding = string.Empty;
				if (psizegetintvalue > 3)
				{
					//指定返回页面编码（空或auto为自动识别）可设置为（charset=gb2312）这样的值
					strResponseEncoding = strResponseEncoding == "auto" ? string.Empty : "utf-8".ToString();
				}
				bool boolAllowAutoRedirect = false;
				if (psizegetintvalue > 4)
				{
					boolAllowAutoRedirect = true; //自动跟踪跳转
				}
				string referer = string.Empty;
				if (psizegetintvalue > 5)
				{
					referer = check_url.ToString(); //Referer来源地址
				}
				string reserved7 = string.Empty;
				if (psizegetintvalue > 6)
				{
					reserved7 = "".ToString();
				}
				string acceptLanguage = string.Empty;
				if (psizegetintvalue > 7)
				{
					acceptLanguage = "".ToString(); //Accept-Language
				}
				bool boolKeepAlive = true;
				if (psizegetintvalue > 8)
				{
					boolKeepAlive = true; //使用keepalive
				}
				string proxy = string.Empty;
				if (psizegetintvalue > 9)
				{
					proxy = "".ToString();
				}
				string saveFile = string.Empty;
				if (psizegetintvalue > 10)
				{
					saveFile = "".ToString(); //保存文件地址
					if (saveFile.Trim()!=string.Empty)
					{
						saveFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, saveFile);
					}
				}
				string username = string.Empty;
				string password = string.Empty;
				if (psizegetintvalue > 11)
				{
					username = "".ToString(); //代理用户名
					password = "".ToString(); //代理用户密码
				}

				string UserAgent = string.Empty;
				if (psizegetintvalue > 13)
				{
					UserAgent = this.UserAgent.ToString();
				}
				string contentType = string.Empty;
				if (psizegetintvalue > 14)
				{
					contentType = finalstatus.ToString();
				}
				bool YouShowMeBody = false;
				if (psizegetintvalue > 15)
				{
					YouShowMeBody = finaldesc; //是否读取正文
				}
				bool HtmlToText = false;
				if (psizegetintvalue > 16)
				{
					HtmlToText = finalheader; //使用格式化
				}
				bool IgnoreHttpError = false;
				if (psizegetintvalue > 17)
				{
					IgnoreHttpError = finalbody; //忽略错误
				}
				// With cookieMode 1, a container kept from an earlier Process on this instance is
				// reused; the first run creates a new one.
				CookieContainer mycookies = null;
				if (cookieMode > 0)
				{
					if (cookies != null)
					{
						mycookies = cookies as CookieContainer;
					}
					else
					{
						mycookies = new CookieContainer();
					}
				}
				// Extra headers need cookieMode above 1, so this stays null and no headers are
				// added.
				Dictionary<string, string> inAddHeaders_val = null;
				if (cookieMode > 1)
				{
					if (finalbodyhex != null)
					{
						inAddHeaders_val = finalbodyhex as Dictionary<string, string>;
					}
				}


				string returnStr = string.Empty;
				string returnUrl = string.Empty;
				string returnStatus = "Error";
				string returnStatusDescription = string.Empty;
				int reTryTime = 0;
				bool okValue = false;
				Stream responseStream = null;

				// At most reTryTimes (3) attempts: a successful read breaks at once, and each
				// exception is logged before the next try. After three failures returnStatus keeps
				// the last error status, so parsing is skipped.
				while (true)
				{
					//发生异常时重复执行次数
					if (reTryTime >= reTryTimes)
					{
						break;
					}
					reTryTime++;
					try
					{
						returnStr = Net.ReadHtmlFromURL(webUrl,TimeOut, mycookies, strResponseEncoding, boolAllowAutoRedirect, referer, reserved7, acceptLanguage,
						 boolKeepAlive, out returnStatus, out returnStatusDescription, out returnUrl, proxy, saveFile,
						 username, password,
						  UserAgent, contentType, YouShowMeBody, HtmlToText,
						  IgnoreHttpError, inAddHeaders_val, out okValue, out responseStream);
						break;
					}
					catch (WebException webex)
					{
						WriteError("读取网页" + webUrl + "发生错误", webex.Message);
						// On an HTTP error response the body is still read, but
						// returnStatus becomes the status code name, such as
						// "NotFound". The "ok" test later then skips parsing.
						if (webex.Response != null)
						{
							HttpWebResponse webresponse = webex.Response as HttpWebResponse;
							returnStatus = webresponse.StatusCode.ToString();
							Stream content = GZip.GetGzipStream(webresponse);
							Encoding encoding = null;
							if (strResponseEncoding == string.Empty)
							{
								encoding = Net.DetectingEncoding(content);
							}
							else
							{
								encoding = Encoding.GetEncoding(strResponseEncoding);
							}
							StreamReader streamReader = new StreamReader(content, encoding);
							returnStr = streamReader.ReadToEnd();
						}
						else
						{
							returnStatus = webex.Status.ToString();
						}
					}
					catch (Exception ex)
					{
						WriteError("读取网页" + webUrl + "发生错误", ex.Message);
					}
				}
				// Storing the container back in the cookies field lets later calls on this
				// instance send the cookies gathered here.
				if (cookieMode > 0)
				{
					check_html = returnStr;
				}
				if (cookieMode > 0)
				{
					cookies = mycookies;
				}
				if (cookieMode <= 2)
				{
				if (responseStream != null)
				{
					responseStream.Close();
					responseStream.Dispose();
				}
				}



				// The comparison ignores case, so "OK" and "ok" both count as success.
				if (returnStatus.ToLower() == "ok")
				{
					if (!check_html.Contains("服务器请求失败"))
					{
						// Lazily captures the inner content of each div whose class begins with
						// "fr zTContrig" into the group domain_extime_values. The group name must
						// stay equal to the field of that name.
						domain_extime_values_exp = "<div class=\"fr zTContrig[^\"]*?\">(?<domain_extime_values>[\\S|\\s]*?)</div>";
						MatchCollection tempmc = null;
						int match_idx = -1;
						Regex myregexp = null;
						RegexOptions regOption = (RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript);
						bool firstLoop = true;
						// Each pass takes one match from the collection, which is built on the
						// first pass only, and fills one output slot; the loop ends when match_idx
						// reaches the match count.
						while (true)
						{
						    if (indexOutCount > 0)
                            {
								isnum = 0;
							}
							try
							{
								myregexp = new Regex(Convert.ToString(domain_extime_values_exp), regOption);
							}
							catch (Exception ex)
							{
								WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + "" + Convert.ToString(check_html));
								return false;
							}
							bool reportNoMatch = true;
							if (analyzeOptionCount > 2)
							{
								// analyzeOptionCount is 2, so reportNoMatch stays true and a null
								// collection is always reported.
								reportNoMatch = setcookies_forindex;
							}
							if (firstLoop)
							{
								try
								{
									tempmc = myregexp.Matches(check_html.ToString());
								}
								catch (Exception ex)
								{
									WriteError("AnalyzeText分析时出错1", ex.Message);
									return false;
								}
								if (tempmc == null)
								{
									if (reportNoMatch)
									{
										WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(domain_extime_values_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(check_html));
									}
									firstLoop = false;
									break;
								}
								match_idx = 0;
								if (indexOutCount > 0)
                                {
									isnum = 1;
								}
							}
							// With zero matches, match_idx 0 is not below Count 0, so the else
							// branch ends the loop with isnum 0 and all outputs stay empty
							// strings.
							if (tempmc != null && match_idx < tempmc.Count)
							{
								try
								{
									Match m = tempmc[match_idx];
									// Advancing before the store means the first match leaves
									// isnum at 1, so slot numbers start at 1.
									match_idx++;
									// Group 0 is the whole match, so the loop starts at 1; for
									// this pattern group 1 is the named group. A group name with
									// no public field of that name throws and ends Process with
									// "分析时出错2".
									for (int ii = 1; ii < m.Groups.Count; ii++)
									{
										string gname = myregexp.GroupNameFromNumber(ii).Trim();
										if (gname != string.Empty)
										{
											this.GetType().GetField(gname).SetValue(this, m.Groups[ii].Value);
										}
									}
									if (indexOutCount > 1)
                                    {
										string mvalue = m.Value;
									}
								}
								catch (Exception ex)
								{
									WriteError("AnalyzeText 分析时出错2", ex.Message);
									return false;
								}
								if (indexOutCount > 0)
                                {
									// Example: the third div leaves isnum at 3, and its cleaned
									// text is stored in doman_create_time below.
									isnum = match_idx;
								}
								firstLoop = false;
							}
							else
							{
								if (indexOutCount > 0)
                                {
									isnum = match_idx;
								}
								tempmc = null;
								match_idx = -1;
								myregexp = null;
								firstLoop = false;
								break;
							}

							bool nohtml = false;
							// clearOptionCount is 1, so the ClearHtml branch runs with
							// IgnoreDomDtd true, and HtmlStripTags is not used.
							if (clearOptionCount > 1)
							{
								nohtml = saveCookies_forsave;
							}



							bool IgnoreDomDtd = true;
							if (clearOptionCount > 2)
							{
								IgnoreDomDtd = readcookies_forreturn;
							}
							// domain_extime_values holds the raw inner HTML just set by
							// reflection; it is replaced by its cleaned text before the slot is
							// chosen.
							string domain_extime_text = domain_extime_values.ToString();
							if (nohtml)
							{
								domain_extime_text = ClearHtml.ClearHtmlClass.HtmlStripTags(domain_extime_text, true, true, IgnoreDomDtd);
								domain_extime_values = domain_extime_text;
							}
							else
							{
								domain_extime_values = ClearHtml.ClearHtmlClass.ClearHtml(domain_extime_text, IgnoreDomDtd);
							}
							// Only matches 1 to 6 are stored; later matches are cleaned and then
							// dropped, and with fewer than six matches the remaining outputs stay
							// empty strings.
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
							if (isnum ==4)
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

				// Output order follows GetHelp: age, status, creation time, expiry time, deletion
				// time and countdown, so OutParamNames needs at least six entries.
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
				// Any exception not caught inside, such as a failure while the HTML is cleaned,
				// ends here with false, and no output variables are written.
				WriteError("域名到期查询发生错误", ex.Message);
				return false;
			}
		}

        public override bool Check()
        {
			// Always reports the plugin as ready; no parameters are checked here.
			return true;
		}




        /// <summary>
        /// Returns null because the plugin has no settings dialog to build a command line from.
        /// </summary>
        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            //如果有设置窗口返回设置命令行，否则返回null
            return null;
        }

        public override void StopChild()
        {
            //用于停止时的操作 如断开连接等
        }
	}
}
