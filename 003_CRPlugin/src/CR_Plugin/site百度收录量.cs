/*
 * Reports how many pages a search engine lists for one domain. Process builds a site: query URL on
 * baidu.com from the first parameter and downloads the result page in up to three attempts. It
 * then reads the count out of the page text with a regular expression. The regex's named group is
 * written into the public field of the same name through reflection, then cleaned of HTML and
 * commas and stored in the first output variable. The cookie container is kept in the cookies
 * field between runs, so later calls on the same instance reuse it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolsaRen;
using CrazyRobotTools;
using System.Text.RegularExpressions;
//load Microsoft.JScript.dll
//load ClearHtmlClass.dll


namespace CR_Plugin
{
	public class site百度收录量 : CRPlugin
	{
		/// <summary>
		/// Domain text from the first input parameter, appended to the query URL without escaping.
		/// </summary>
		public dynamic check_domain;
		public dynamic UserAgent;
		public dynamic baidu_index_url;
		public dynamic baidu_check_url;
		public dynamic baidu_check_url_html;
		/// <summary>
		/// Holds the CookieContainer between calls. It is null on the first run, so Process makes a
		/// new one, and it is set back after each download.
		/// </summary>
		public dynamic cookies;
		/// <summary>
		/// Receives the count: 0 when the page has the no-result phrase, otherwise the regex group
		/// text written by reflection. The field name must therefore match the group name in
		/// so_count_exp.
		/// </summary>
		public dynamic so_count;
		public dynamic so_count_exp;
		#region 必须实现的属性
		public override string GetHelp
		{
			get
			{
				return @"site百度收录量(""待查询的域名"",输出到 百度收录量);";
			}
		}

		public override string ExpressionReg
		{
			get { return ""; }
		}

		public override string PluginName
		{
			get
			{
				return "site百度收录量";
			}

		}

		public override string Intro
		{
			get
			{
				return "site百度收录量";
			}
		}

		#endregion




		#region 必须实现的方法

		/// <summary>
		///实际生成代码的地方
		/// </summary>
		protected override bool Process()
		{
			try
			{
				check_domain = ParamValues[0].toString();
				dynamic replaceRegexFlag = null;
				// These fixed counts pick which optional settings below apply. With readParamCount
				// at 14, every branch up to the user-agent one runs and the last three do not.
				int replaceMode = 3;
				dynamic removeBlankValue = null;
				dynamic htmlToTextValue = null;
				int clearParamCount = 1;
				dynamic hasLoopValue = null;
				int matchParamCount = 0;
				int analyzeParamCount = 2;
				dynamic preHeaders = null;
				dynamic downloadEditorValue = null;
				dynamic getOneValue = null;
				dynamic keepCookiesValue = null;
				dynamic cookiesContainerValue = null;
				int htmlParamCount = 1;
				int cookieParamCount = 1;
				int readParamCount = 14;
				UserAgent = @"Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/55.0.2883.87 Safari/537.36";
				baidu_index_url = @"https://www.baidu.com/";
				// %3A is the escaped colon, so the query is site:<domain>. For example.com the URL
				// ends wd=site%3Aexample.com&nojc=1.
				baidu_check_url = @"https://www.baidu.com/s?wd=site%3A" + check_domain + "&nojc=1";
				string url = baidu_check_url.ToString();
				long retry_count = 3;
				long timeoutMs = 30000;
				string incoding = string.Empty;
				if (readParamCount > 3)
				{
					// incoding starts empty and so never equals auto, which makes it utf-8 here.
					// That value is used both for the request and to decode error bodies.
					incoding = incoding == "auto" ? string.Empty : "utf-8";
				}
				bool AutoRedirect = false;
				if (readParamCount > 4)
				{
					AutoRedirect = true;
				}
				string Referer = string.Empty;
				if (readParamCount > 5)
				{
					Referer = baidu_index_url.ToString();
				}
				string ContentType = string.Empty;
				if (readParamCount > 6)
				{
					ContentType = @"";
				}
				string Accept = string.Empty;
				if (readParamCount > 7)
				{
					Accept = @"";
				}
				bool KeepAlive = true;
				if (readParamCount > 8)
				{
					KeepAlive = true;
				}
				string postData = string.Empty;
				if (readParamCount > 9)
				{
					postData = @"";
				}
				string Proxy = string.Empty;
				if (readParamCount > 10)
				{
					Proxy = @"";
					// Proxy is empty here, so the path combine is skipped.
					if (Proxy.Trim() != string.Empty)
					{
						Proxy = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Proxy);
					}
				}
				string Timeout = string.Empty;
				string ReadWriteTimeout = string.Empty;
				if (readParamCount > 11)
				{
					Timeout = @"";
					ReadWriteTimeout = @"";
				}
				string requestUserAgent = string.Empty;
				if (readParamCount > 13)
				{
					// The user agent goes in the 17th argument of the request call.
					// The position of each argument in ReadHtmlFromURL decides what it means.
					requestUserAgent = UserAgent.ToString();
				}
				string CookiesContainer = string.Empty;
				if (readParamCount > 14)
				{
					CookiesContainer = cookiesContainerValue.ToString();
				}
				bool KeepCookies = false;
				if (readParamCount > 15)
				{
					KeepCookies = keepCookiesValue;
				}
				bool GetOne = false;
				if (readParamCount > 16)
				{
					GetOne = getOneValue;
				}
				bool DownloadEditor = false;
				if (readParamCount > 17)
				{
					DownloadEditor = downloadEditorValue;
				}
				System.Net.CookieContainer cookieContainer = null;
				if (cookieParamCount > 0)
				{
					if (cookies == null)
					{
						cookieContainer = new System.Net.CookieContainer();
					}
					else
					{
						cookieContainer = cookies as System.Net.CookieContainer;
					}
				}
				Dictionary<string, string> headers = null;
				// cookieParamCount is 1, so headers stays null.
				if (cookieParamCount > 1)
				{
					if (preHeaders != null)
					{
						headers = preHeaders as Dictionary<string, string>;
					}
				}
				string resultContext = string.Empty;
				string ResponseUrl = string.Empty;
				string ResultCode = "Error";
				string StatusDescription = string.Empty;
				int retryCounter = 0;
				bool success = false;
				System.IO.Stream stream = null;
				// A call that returns without throwing ends the loop whatever ResultCode it set.
				// Only exceptions lead to another attempt, up to retry_count.
				while (retryCounter < retry_count)
				{
					retryCounter++;
					try
					{
						// The stream is handed back open on success, so it is
						// closed after the loop.
						resultContext = CrazyRobotTools.Net.ReadHtmlFromURL(url, timeoutMs, cookieContainer, incoding, AutoRedirect, Referer, ContentType, Accept, KeepAlive, out ResultCode, out StatusDescription, out ResponseUrl, postData, Proxy, Timeout, ReadWriteTimeout, requestUserAgent, CookiesContainer, KeepCookies, GetOne, DownloadEditor, headers, out success, out stream);
						break;
					}
					catch (System.Net.WebException ex)
					{
						WriteError(@"读取网页" + url + @"发生错误", ex.Message);
						// With a response, its status name becomes ResultCode and the body is
						// decoded into resultContext, but the loop still retries. Without a
						// response, the WebExceptionStatus name is used.
						if (ex.Response != null)
						{
							System.Net.HttpWebResponse errwebResponse = ex.Response as System.Net.HttpWebResponse;
							ResultCode = errwebResponse.StatusCode.ToString();
							System.IO.MemoryStream tempStream = CrazyRobotTools.GZip.GetGzipStream(errwebResponse);
							Encoding enc;
							if (incoding == string.Empty)
							{
								enc = CrazyRobotTools.Net.DetectingEncoding(tempStream);
							}
							else
							{
								enc = System.Text.Encoding.GetEncoding(incoding);
							}
							System.IO.StreamReader reader_t = new System.IO.StreamReader(tempStream, enc);
							resultContext = reader_t.ReadToEnd();
						}
						else
						{
							ResultCode = ex.Status.ToString();
						}
					}
					catch (Exception ex)
					{
						WriteError(@"读取网页" + url + @"发生错误", ex.Message);
					}
				}
				if (htmlParamCount > 0)
				{
					baidu_check_url_html = resultContext;
				}
				if (cookieParamCount > 0)
				{
					// Storing the container back lets the next Process call on this instance send
					// the same cookies.
					cookies = cookieContainer;
				}
				if (cookieParamCount <= 2)
				{
					if (stream != null)
					{
						stream.Close();
						stream.Dispose();
					}
				}
				// The count is only parsed when the final attempt returned "OK". Any other result
				// is a failure: nothing is written out and the command reports it.
				if (ResultCode.ToLower() == "ok")
				{
					// Reset first, so a page with the no-result phrase outputs 0.
					so_count = 0;
					if (!baidu_check_url_html.Contains(@"很抱歉，没有找到与"))
					{
						// The lazy group takes the text between 该网站共有 and 个网页被百度收录. The \s* on
						// each side keeps surrounding whitespace out of the capture.
						so_count_exp = @"该网站共有\s*(?<so_count>[\S|\s]*?)\s*个网页被百度收录";
						MatchCollection mc = null;
						int c_col_count = -1;
						Regex baiduRegex = null;
						// ECMAScript can only be combined with IgnoreCase and Multiline; adding
						// any other option here would make the Regex constructor throw.
						RegexOptions baiduRegexOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
						bool firstPass = true;
						// Only the first match is used. After one pass, firstPass is false and
						// c_col_count is 1, so the next pass breaks unless the page matched more
						// than once, in which case the later match overwrites the earlier one.
						while (true)
						{
							try
							{
								baiduRegex = new Regex(Convert.ToString(so_count_exp), baiduRegexOptions);
							}
							catch (Exception ex)
							{
								WriteError(@"AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + Convert.ToString(baidu_check_url_html));
								return false;
							}
							bool HasLoop = true;
							// analyzeParamCount is 2, so HasLoop keeps its default of true.
							if (analyzeParamCount > 2)
							{
								HasLoop = hasLoopValue;
							}
							if (firstPass)
							{
								try
								{
									mc = baiduRegex.Matches(baidu_check_url_html.ToString());
								}
								catch (Exception ex)
								{
									WriteError(@"AnalyzeText分析时出错1", ex.Message);
									return false;
								}
								if (mc == null)
								{
									if (HasLoop)
									{
										WriteError(@"AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(so_count_exp) + "\r\n-------------------------------------------------------\r\n" + Convert.ToString(baidu_check_url_html));
									}
									firstPass = false;
									break;
								}
								else
								{
									c_col_count = 0;
								}
							}
							if (mc != null && c_col_count < mc.Count)
							{
								try
								{
									Match match = mc[c_col_count];
									c_col_count++;
									for (int i = 1; i < match.Groups.Count; i++)
									{
										string g_name = baiduRegex.GroupNameFromNumber(i).Trim();
										if (g_name != string.Empty)
										{
											// GetField finds the public field named like the
											// group, so the so_count group text lands in so_count.
											// A group with no matching field gives null here, and
											// the resulting exception ends in the catch below.
											GetType().GetField(g_name).SetValue(this, match.Groups[i].Value);
										}
									}
									if (matchParamCount > 1)
									{
										string matchstr = match.Value;
									}
								}
								catch (Exception ex)
								{
									WriteError(@"AnalyzeText 分析时出错2", ex.Message);
									return false;
								}
								firstPass = false;
							}
							else
							{
								mc = null;
								c_col_count = -1;
								baiduRegex = null;
								firstPass = false;
								break;
							}
							bool HtmlToText = false;
							// clearParamCount is 1, so HtmlToText is false and RemoveBlank true,
							// and the text goes through ClearHtml.
							if (clearParamCount > 1)
							{
								HtmlToText = htmlToTextValue;
							}
							bool RemoveBlank = true;
							if (clearParamCount > 2)
							{
								RemoveBlank = removeBlankValue;
							}
							string so_countTemp = so_count.ToString();
							if (HtmlToText)
							{
								so_countTemp = ClearHtml.ClearHtmlClass.HtmlStripTags(so_countTemp, true, true, RemoveBlank);
								so_count = so_countTemp;
							}
							else
							{
								so_count = ClearHtml.ClearHtmlClass.ClearHtml(so_countTemp, RemoveBlank);
							}
							try
							{
								string Otemp = so_count.ToString();
								// replaceMode is 3, so the regex branch runs and strips every
								// comma. A cleaned value of 1,234 becomes 1234.
								if ((replaceMode == 3) || (replaceMode == 4 ? replaceRegexFlag == true : false))
								{
									RegexOptions replaceOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
									so_count = Regex.Replace(Otemp, @",", @"", replaceOptions);
								}
								else
								{
									so_count = Otemp.Replace(@",", @"");
								}
							}
							catch (Exception ex)
							{
								WriteError(@"替换文字出错", ex.Message);
								return false;
							}
						}
						mc = null;
						c_col_count = -1;
						baiduRegex = null;
					}
				}
				else
				{
					// The error detail is the final ResultCode, such as an HTTP status name, a
					// WebExceptionStatus name or Error.
					WriteError(@"site百度收录量发生错误", ResultCode);
					return false;
				}
				// so_count is either the int 0 or the cleaned string. It is stored under the first
				// output name before FirstOutput is called.
				Variables[OutParamNames[0]] = so_count;
				FirstOutput();
				return true;
			}
			catch (Exception ex)
			{
				WriteError(@"site百度收录量发生错误", ex.Message);
				return false;
			}
		}

		public override bool Check()
		{
			return true;
		}

		/// <summary>
		/// No configuration dialog is offered; the method returns null.
		/// </summary>
		public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
		{
			return null;
		}

		public override void StopChild()
		{
		}

		#endregion
	}
}
