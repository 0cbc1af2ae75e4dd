/*
 * Looks up the subdomains of the domain given as the first plugin parameter and writes them, one
 * per line, to the first output variable. Process first sends a plain GET to the lookup API URL to
 * see whether it answers. Only if that succeeds does it post the URL-encoded domain, trying the
 * read up to three times. When the reply status reads "ok", the body is searched for a "domain":
 * [...] block; reflection puts the captured text into the public field domain_list, which is then
 * split on commas and trimmed of spaces and double quotes. If the check, the query or the match
 * fails, the output stays the placeholder held in no_message.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Net;
using SolsaRen;
using CrazyRobotTools;
namespace CR_Plugin
{
	/// <summary>
	/// All plugin state lives in public object fields, so the regex step can set a field whose name
	/// equals a named group, and cookies carry over to later calls on the same instance.
	/// </summary>
	public class 子域名列表查询: CRPlugin
	{
		public object check_domain = null;
		public object UserAgent = null;
		public object check_url = null;
		public object check_reff = null;
		public object no_message = null;
		/// <summary>
		/// Must stay public and keep exactly this name: the parsing step sets it by reflection from
		/// the regex group named domain_list, and GetField(string) finds only public fields.
		/// </summary>
		public object domain_list = null;
		public object all_domain_list = null;
		public object charset = null;
		public object ischeck = null;
		public object isok = null;
		public object postdata = null;
		public object check_html = null;
		/// <summary>
		/// Written back after each query, so a later Process call on the same instance reuses the
		/// cookies gathered before.
		/// </summary>
		public object cookies = null;
		public object domain_list_exp = null;
		public object domain_list_array = null;
		public object domain_list_length = null;
		public object index = null;
		public object domain = null;
		public override string GetHelp
		{
			get
			{
				// Usage text: the plugin takes the URL or domain to query and the name of the
				// output variable.
				return "子域名列表查询(\"待查询的URL\",输出到 子域名列表);";
			}
		}
		public override string ExpressionReg
		{
			get
			{
				return @"";
			}
		}
		public override string PluginName
		{
			get
			{
				return @"子域名列表查询";
			}
		}
		public override string Intro
		{
			get
			{
				return @"子域名列表查询";
			}
		}
		/// <summary>
		/// Returns false only when the regex, array or trim steps fail or an uncaught exception
		/// occurs; a failed check or query still writes the placeholder and returns true.
		/// </summary>
		protected override bool Process()
		{
			try
			{
				check_domain = ParamValues[0].toString();
				//变量定义
				int trimQuoteEnabled = 1;
				int trimQuoteMode = 2;
				object trimDomainChars = null;
				int trimDomainEnabled = 1;
				int trimDomainMode = 1;
				int arrayParam1 = 1;
				int arrayParam2 = 1;
				int arrayParam3 = 1;
				object reportNoMatch = null;
				int analyzeMode = 2;
				object sessionData = null;
				object readOption3 = null;
				object readOption2 = null;
				object readOption1 = null;
				object readProxy = null;
				int saveHtml = 1;
				int cookieMode = 1;
				// With 14, the read settings below guarded by readParamCount>3 through >13 apply
				// and those from >14 up do not, so the post uses utf-8, redirects, the referer,
				// the form body and the fixed user agent, but no proxy.
				int readParamCount = 14;
				object checkMinLength = null;
				object checkContentType = null;
				object checkProxy = null;
				object checkReferer = null;
				object checkTimeout = null;
				object checkUrlPattern = null;
				// At 1, none of the optional check settings below apply: no URL or content-type
				// pattern, no referer or proxy, a 30000 ms timeout and a minimum length far below
				// zero.
				int checkParamCount = 1;
				UserAgent = @"Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36";
				check_url = @"https://tools.bugscaner.com/api/subdomain/";
				check_reff = @"https://tools.bugscaner.com/subdomain/?";
				// Placeholder that stays in the output when the check, the query or the match
				// fails.
				no_message = @"未获取";
				domain_list = no_message;
				all_domain_list = no_message;
				charset = @"utf-8";
				ischeck = 0;
				//若包含http字符串
				if( ((object)check_url).ToString().Contains(@"http"))
				{
				}
				//不包含http字符串
				else
				{
					//非http://，设置地址为http://
					check_url = @"http://"+((object)check_url).ToString();
				}
				//检查网址是否可用
				int checkTimeoutValue = 30000;
				string checkPattern = string.Empty;
				string checkRefererValue = string.Empty;
				string checkStatus = string.Empty;
				string checkProxyValue = string.Empty;
				string checkTypePattern = string.Empty;
				// Lowest int value, so a response of unknown length (ContentLength -1) still
				// passes the length test.
				long checkMinLengthValue = -2147483648L;
				if(checkParamCount>1)
				{
					checkPattern = ((object)checkUrlPattern).ToString();
				}
				if(checkParamCount>2)
				{
					checkTimeoutValue = Convert.ToInt32(checkTimeout);
				}
				if(checkParamCount>3)
				{
					checkRefererValue = ((object)checkReferer).ToString();
				}
				if(checkParamCount>4)
				{
					checkProxyValue = ((object)checkProxy).ToString();
				}
				if(checkParamCount>5)
				{
					checkTypePattern = ((object)checkContentType).ToString();
				}
				if(checkParamCount>6)
				{
					checkMinLengthValue = Convert.ToInt64(checkMinLength);
				}
				string requestUrl = ((object)check_url).ToString();
				string redirectUrl = requestUrl;
				HttpWebResponse checkResponse = null;
				Stream checkStream = null;
				try
				{
					try
					{
						HttpWebRequest checkRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
						// The check uses the user agent from the tool settings; the UserAgent
						// field goes only to the later post.
						checkRequest.UserAgent = CrazyRobotTools.CRSetting.GetIEUserAgent();
						checkRequest.Timeout = checkTimeoutValue;
						checkRequest.Referer = checkRefererValue;
						checkRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
						checkRequest.Headers.Add("UA-CPU", "x86");
						checkRequest.KeepAlive = false;
						checkRequest.Method = "Get";
						if(checkProxyValue!=string.Empty)
						{
							checkRequest.Proxy = new WebProxy(string.Format("http://{0}/", checkProxyValue), true);
						}
						else if(WebRequest.DefaultWebProxy==null)
						{
							checkRequest.Proxy = null;
						}
						// GetResponse throws WebException for error status codes, so a 4xx or 5xx
						// answer lands in the catch below and sets isok to false.
						checkResponse = checkRequest.GetResponse() as HttpWebResponse;
						checkStream = checkResponse.GetResponseStream();
						string responseUrl = checkResponse.ResponseUri.ToString();
						if(checkResponse.Headers!=null && checkResponse.Headers["Location"]!=null)
						{
							// Location is resolved against the request URI, so a relative redirect
							// becomes an absolute URL before the pattern test.
							redirectUrl = new Uri(checkRequest.RequestUri, checkResponse.Headers["Location"]).ToString();
						}
						bool urlMatched = true;
						if(checkPattern!=string.Empty)
						{
							Regex urlRegex = new Regex(checkPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript);
							if(!urlRegex.Match(responseUrl).Success)
								urlMatched = false;
							if(!urlRegex.Match(redirectUrl).Success)
								urlMatched = false;
						}
						bool typeMatched = true;
						if(checkTypePattern!=string.Empty)
						{
							Regex typeRegex = new Regex(checkTypePattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript);
							if(!typeRegex.Match(checkResponse.ContentType).Success)
								typeMatched = false;
						}
						bool lengthMatched = true;
						if(checkResponse.ContentLength<checkMinLengthValue)
							lengthMatched = false;
						// isok is true only when the URL, type and length tests all pass; with the
						// settings above that means whenever the GET returns a success response.
						isok = !urlMatched || !typeMatched ? false : lengthMatched;
						checkStatus = checkResponse.StatusCode.ToString();
					}
					catch(WebException checkError)
					{
						isok = false;
						HttpWebResponse errorResponse = checkError.Response as HttpWebResponse;
						if(errorResponse!=null)
							checkStatus = errorResponse.StatusCode.ToString();
						else
							checkStatus = checkError.Message;
					}
					catch(Exception checkError)
					{
						checkStatus = checkError.Message;
						isok = false;
					}
				}
				finally
				{
					// Runs whether or not the check threw, so the stream and response are released
					// on every path.
					if(checkStream!=null)
						checkStream.Close();
					if(checkResponse!=null)
						checkResponse.Close();
				}
				//网址可用时发送查询
				if((dynamic)isok)
				{
					// The domain is URL-encoded, so a "&" or "=" in it stays part of the value.
					postdata = @"inputurl="+HttpUtility.UrlEncode(check_domain.ToString());
					string readUrl = ((object)check_url).ToString();
					long retryCount = 3L;
					long readTimeout = 3000L;
					string readCharset = string.Empty;
					if(readParamCount>3)
					{
						// readCharset is still empty at this point, so this yields "utf-8", which
						// also decides how an error body is decoded below.
						readCharset = readCharset=="auto" ? string.Empty : "utf-8";
					}
					bool readAutoRedirect = false;
					if(readParamCount>4)
					{
						readAutoRedirect = true;
					}
					string readReferer = string.Empty;
					if(readParamCount>5)
					{
						readReferer = ((object)check_reff).ToString();
					}
					string readParamA = string.Empty;
					if(readParamCount>6)
					{
						readParamA = "".ToString();
					}
					string readAcceptLanguage = string.Empty;
					if(readParamCount>7)
					{
						readAcceptLanguage = "".ToString();
					}
					bool readKeepAlive = true;
					if(readParamCount>8)
					{
						readKeepAlive = true;
					}
					string readPostData = string.Empty;
					if(readParamCount>9)
					{
						readPostData = ((object)postdata).ToString();
					}
					string readFilePath = string.Empty;
					if(readParamCount>10)
					{
						readFilePath = "".ToString();
						// The path is empty here, so it is not joined to the base directory.
						if(readFilePath.Trim()!="")
						{
							readFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, readFilePath);
						}
					}
					string readParamC = string.Empty;
					string readParamD = string.Empty;
					if(readParamCount>11)
					{
						readParamC = "".ToString();
						readParamD = "".ToString();
					}
					string readUserAgent = string.Empty;
					if(readParamCount>13)
					{
						readUserAgent = ((object)UserAgent).ToString();
					}
					string readProxyValue = string.Empty;
					if(readParamCount>14)
					{
						readProxyValue = ((object)readProxy).ToString();
					}
					bool readOptionC = false;
					if(readParamCount>15)
					{
						readOptionC = Convert.ToBoolean(readOption1);
					}
					bool readOptionD = false;
					if(readParamCount>16)
					{
						readOptionD = Convert.ToBoolean(readOption2);
					}
					bool readOptionE = false;
					if(readParamCount>17)
					{
						readOptionE = Convert.ToBoolean(readOption3);
					}
					CookieContainer readCookies = null;
					// With cookieMode 1, the container from an earlier call is reused or a new one
					// is made; the session dictionary needs cookieMode above 1 and so stays null.
					if(cookieMode>0)
					{
						if(cookies!=null)
							readCookies = cookies as CookieContainer;
						else
							readCookies = new CookieContainer();
					}
					Dictionary<string, string> readSession = null;
					if(cookieMode>1)
					{
						if(sessionData!=null)
							readSession = sessionData as Dictionary<string, string>;
					}
					string readHtml = string.Empty;
					string readResponseUrl = string.Empty;
					string readStatus = "Error";
					string readStatusDescription = string.Empty;
					int tryCount = 0;
					bool readFlag = false;
					Stream readStream = null;
					//读取网页，失败时重试
					while(tryCount<retryCount)
					{
						// A successful read breaks out at once, while any exception, including a
						// WebException whose error body was read, leads to another try; after
						// three failures readStatus holds the last error.
						tryCount++;
						try
						{
							readHtml = CrazyRobotTools.Net.ReadHtmlFromURL(readUrl, readTimeout, readCookies, readCharset, readAutoRedirect, readReferer, readParamA, readAcceptLanguage, readKeepAlive, out readStatus, out readStatusDescription, out readResponseUrl, readPostData, readFilePath, readParamC, readParamD, readUserAgent, readProxyValue, readOptionC, readOptionD, readOptionE, readSession, out readFlag, out readStream);
							break;
						}
						catch(WebException readError)
						{
							base.WriteError("读取网页"+readUrl+"发生错误", readError.Message);
							if(readError.Response!=null)
							{
								HttpWebResponse errorResponse = readError.Response as HttpWebResponse;
								readStatus = errorResponse.StatusCode.ToString();
								// The error body is decompressed and decoded with readCharset,
								// here utf-8, so a server error page ends up in readHtml and then
								// in check_html.
								MemoryStream errorStream = CrazyRobotTools.GZip.GetGzipStream(errorResponse);
								Encoding errorEncoding;
								if(readCharset==string.Empty)
									errorEncoding = CrazyRobotTools.Net.DetectingEncoding(errorStream);
								else
									errorEncoding = Encoding.GetEncoding(readCharset);
								StreamReader errorReader = new StreamReader(errorStream, errorEncoding);
								readHtml = errorReader.ReadToEnd();
							}
							else
							{
								readStatus = readError.Status.ToString();
							}
						}
						catch(Exception readError)
						{
							base.WriteError("读取网页"+readUrl+"发生错误", readError.Message);
						}
					}
					// Parsing reads check_html, not readHtml, so this copy must happen before the
					// match step.
					if(saveHtml>0)
					{
						check_html = readHtml;
					}
					if(cookieMode>0)
					{
						cookies = readCookies;
					}
					// cookieMode is 1, so any stream returned by the read is closed here.
					if(cookieMode<=2 && readStream!=null)
					{
						readStream.Close();
						readStream.Dispose();
					}
					//查询成功时分析结果
					if(readStatus.ToLower()=="ok")
					{
						// Captures the text between "domain": [ and the first ] after it; a body
						// with "domain": ["a.example.com", "b.example.com"] gives the group the
						// text "a.example.com", "b.example.com" with its quotes and space.
						domain_list_exp = "\"domain\": \\[(?<domain_list>[\\S|\\s]*?)\\]";
						MatchCollection matches = null;
						int matchIndex = -1;
						Regex domainRegex = null;
						RegexOptions regexOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ECMAScript;
						bool firstMatch = true;
						// Each pass takes the next match, and the loop ends when none is left;
						// with zero matches it breaks on the first pass and the output keeps the
						// placeholder.
						while(true)
						{
							try
							{
								domainRegex = new Regex(Convert.ToString(domain_list_exp), regexOptions);
							}
							catch(Exception ie)
							{
								WriteError("AnalyzeText 分析时出错(new Regex)", ie.Message+"\r\n\r\n"+Convert.ToString(check_html));
								return false;
							}
							bool reportNoMatchValue = true;
							if(analyzeMode>2)
							{
								reportNoMatchValue = Convert.ToBoolean(reportNoMatch);
							}
							if(firstMatch)
							{
								try
								{
									matches = domainRegex.Matches(((object)check_html).ToString());
								}
								catch(Exception ie)
								{
									WriteError("AnalyzeText分析时出错1", ie.Message);
									return false;
								}
								if(matches==null)
								{
									if(reportNoMatchValue)
										WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", Convert.ToString(domain_list_exp)+"\r\n-------------------------------------------------------\r\n"+Convert.ToString(check_html));
									break;
								}
								matchIndex = 0;
							}
							if(matches!=null && matchIndex<matches.Count)
							{
								try
								{
									Match match = matches[matchIndex];
									matchIndex++;
									for(int groupIndex=1;groupIndex<match.Groups.Count;groupIndex++)
									{
										// Group 0 is the whole match, so counting starts at 1;
										// each named group's value goes into the public field of
										// the same name, here domain_list.
										string groupName = domainRegex.GroupNameFromNumber(groupIndex).Trim();
										if(groupName!=string.Empty)
											base.GetType().GetField(groupName).SetValue(this, match.Groups[groupIndex].Value);
									}
								}
								catch(Exception ie)
								{
									WriteError("AnalyzeText 分析时出错2", ie.Message);
									return false;
								}
								firstMatch = false;
							}
							else
							{
								break;
							}
							// Reset for each match, so when the body holds several domain blocks
							// the output lists only the entries of the last one.
							all_domain_list = "";
							//数组分割
							try
							{
								// An empty block, "domain": [], gives one empty element, so the
								// output becomes a single empty line rather than the placeholder.
								domain_list_array = ((object)domain_list).ToString().Split(Convert.ToChar(@","));
							}
							catch(Exception ie)
							{
								WriteError("分割字符串语句发生错误", ie.Message);
							}//End Try
							//获取数组对象的长度
							try
							{
								domain_list_length = (domain_list_array as String[]).Length;
							}
							catch(Exception ie)
							{
								WriteError("获取数组长度时发生错误", ie.Message);
							}
							index = 0;
							//while循环
							while((dynamic)index<(dynamic)domain_list_length)
							{
								try
								{
									// All three array flags are 1, so the element at index is
									// read; the else branch aborts with an error.
									if(arrayParam1==1 && arrayParam3==1 && arrayParam2==1)
									{
										Array arrayMCI=domain_list_array as Array;
										domain = arrayMCI.GetValue((dynamic)index);
									}
									else
									{
										WriteError("获取数组中指定位置的值时发生错误", "参数不全");
										return false;
									}
								}
								catch(Exception ie)
								{
									WriteError("获取数组中指定位置的值时发生错误", ie.Message);
								}
								try
								{
									//去掉前后字符语句
									if( trimDomainEnabled==1 )
									{
										// trimDomainMode is 1, so only whitespace is trimmed here;
										// this must run before the quote trim, because the space
										// left after a comma would keep the quote from being at
										// the edge.
										if( trimDomainMode>1 )
										{
											//字符串分割
											System.String[] temp = ((object)trimDomainChars).ToString().Split(';');
											char[] trimChars = new char[temp.Length];
											for(int i=0;i<temp.Length;i++)
											{
												trimChars[i]=System.Convert.ToChar(temp[i]);
											}
											domain =  ((object)domain).ToString().Trim(trimChars);
										}//分支语句
										else
										{
											domain =  ((object)domain).ToString().Trim();
										}//分支语句
									}
								}
								catch(Exception ie)
								{
									WriteError("Trim语句发生错误", ie.Message);
									return false;
								}//End Try
								try
								{
									//去掉前后引号
									if( trimQuoteEnabled==1 )
									{
										// Splitting the quote character on ';' yields one element,
										// so trimChars holds only the double quote; for example, "
										// \"b.example.com\"" after the space trim becomes
										// b.example.com.
										if( trimQuoteMode>1 )
										{
											//字符串分割
											System.String[] temp = @"""".ToString().Split(new char[]{';'});
											char[] trimChars = new char[temp.Length];
											for(int i=0;i<temp.Length;i++)
											{
												trimChars[i]=System.Convert.ToChar(temp[i]);
											}
											domain =  ((object)domain).ToString().Trim(trimChars);
										}//分支语句
										else
										{
											domain =  ((object)domain).ToString().Trim();
										}//分支语句
									}
								}
								catch(Exception ie)
								{
									WriteError("Trim语句发生错误", ie.Message);
									return false;
								}//End Try
								//添加语句开始addsentence
								all_domain_list =  ((object)all_domain_list).ToString()+((object)domain).ToString()+"\r\n";
								//添加语句结束addsentence
								//自加语句开始autoJiaSentence
								index = (dynamic)index + 1;
								//自加语句结束autoJiaSentence
							}
							//while结束
						}
					}
				}
				// Every path that gets here writes the output variable, with either the joined
				// list or the placeholder.
				base.Variables[OutParamNames[0]] = all_domain_list;
				base.FirstOutput();
				return true;
			}
			//catch段落
			catch(Exception ie)
			{
				WriteError("子域名列表查询发生错误", ie.Message);
				return false;
			}
		}//Process
		/// <summary>
		/// Always reports the configuration as valid.
		/// </summary>
		public override bool Check()
		{
			return true;
		}
		/// <summary>
		/// Offers no configuration dialog and returns null.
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
	
	//类型定义结束
