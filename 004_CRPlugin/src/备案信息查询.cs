/*
 * Looks up a domain's website filing record by fetching its page on icp.chinaz.com and extracting
 * five values from the returned HTML. Process builds fixed request settings, fetches the page with
 * up to three attempts, and stores the HTML in check_html. If the status is OK, it runs one
 * regular expression over that HTML. Each named group is copied by reflection into the public
 * field of the same name. The five result fields, which start as a failure message, are then
 * written to the output variables in the order listed in the help text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolsaRen;  
using CrazyRobotTools;  
namespace CR_Plugin
{
	public class 备案信息查询 : CRPlugin
	{
		/// <summary>
		/// The help text gives the call shape: one domain argument, then five output names that map
		/// to OutParamNames[0] through [4] in this order.
		/// </summary>
		public override string GetHelp
		{
			get {return "备案信息查询(\"待查询的域名\",输出到 主办单位名称,输出到 主办单位性质,输出到 备案号,输出到 网站名称,输出到 网站首页);";}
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
				return "备案信息查询";
			}
		}
		public override string Intro
		{
			get
			{
				return "备案信息查询";
			}
		}
    /// <summary>
    /// Returns true whenever the page was fetched and parsed without an exception, even if nothing
    /// matched; the outputs then keep the failure message.
    /// </summary>
    protected override bool Process()
		{
			try
			{
				//参数1
				domain = ParamValues[0].toString();
				dynamic 提示无匹配 = null;
				int 提示级别 = 2;
				dynamic 附加参数表 = null;
				dynamic 内容是Html格式参数 = null;
				dynamic 自动登录参数 = null;
				dynamic 保存帐户参数 = null;
				dynamic 页面语言参数 = null;
				int 保存返回页面 = 1;
				int cookie模式 = 1;
				// 参数个数 is fixed at 14, so every settings branch below whose test is "> 13" or
				// lower runs, and the "> 14" through "> 17" branches are skipped. Page language
				// therefore stays empty and the three account/login/HTML flags stay false.
				int 参数个数 = 14;
				UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36";
				try
				{
					// Milliseconds since 1970, formatted with no decimals; a failure here aborts
					// the whole lookup.
					this.tt = (DateTime.UtcNow - DateTime.Parse("1970-01-01 0:0:0")).TotalMilliseconds.ToString("0");
				}
				catch (Exception ex)
				{
					this.WriteError("获取js中的秒级时间发生错误", ex.Message);
					return false;
				}
				this.ip = "";
				this.locadat = "";
				check_url1 = "http://icp.chinaz.com/"+domain;
				no_message = "获取失败,请重试...";
				// All five results start as the failure message, so any field the regex does not
				// fill still reports that message.
				main_company = no_message;
				main_property = no_message;
				main_filing = no_message;
				domain_name = no_message;
				domain_url = no_message;
				string check_url = (check_url1).ToString();
				long 重试次数 = 3;
				long 连接超时 = 30000L;
				string 返回页面编码 = string.Empty;
				if (参数个数 > 3)
				{
					// 返回页面编码 is still empty here, so it is not "auto", and the encoding becomes
					// "utf-8".
					返回页面编码 = ((返回页面编码 == "auto") ? string.Empty : "utf-8".ToString());
				}
				bool 允许自动转向 = false;
				if (参数个数 > 4)
				{
					允许自动转向 = true;
				}
				string 来源地址 = string.Empty;
				if (参数个数 > 5)
				{
					来源地址 = (check_url1).ToString();
				}
				string 内容开始处 = string.Empty;
				if (参数个数 > 6)
				{
					内容开始处 = "".ToString();
				}
				string 接受语言 = string.Empty;
				if (参数个数 > 7)
				{
					接受语言 = "".ToString();
				}
				bool 保持连接 = true;
				if (参数个数 > 8)
				{
					保持连接 = true;
				}
				string 代理服务器地址 = string.Empty;
				if (参数个数 > 9)
				{
					代理服务器地址 = "".ToString();
				}
				string 要写入的文件全路径 = string.Empty;
				if (参数个数 > 10)
				{
					要写入的文件全路径 = "".ToString();
					if (要写入的文件全路径.Trim() != string.Empty)
					{
						要写入的文件全路径 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, 要写入的文件全路径);
					}
				}
				string 代理用户名 = string.Empty;
				string 代理用户密码 = string.Empty;
				if (参数个数 > 11)
				{
					代理用户名 = "".ToString();
					代理用户密码 = "".ToString();
				}
				string User_Agent = string.Empty;
				if (参数个数 > 13)
				{
					User_Agent = (UserAgent).ToString();
				}
				string 页面语言 = string.Empty;
				if (参数个数 > 14)
				{
					页面语言 = (页面语言参数).ToString();
				}
				bool 保存帐户信息 = false;
				if (参数个数 > 15)
				{
					保存帐户信息 = 保存帐户参数;
				}
				bool 自动搜索登录表单并登录 = false;
				if (参数个数 > 16)
				{
					自动搜索登录表单并登录 = 自动登录参数;
				}
				bool 内容是Html格式 = false;
				if (参数个数 > 17)
				{
					内容是Html格式 = 内容是Html格式参数;
				}
				// Because cookie模式 is 1, a CookieContainer kept in this.cookies from an earlier
				// run is reused; otherwise a new one is created. The extra-parameter table needs
				// cookie模式 > 1, so it stays null.
				System.Net.CookieContainer cookies_container = null;
				if (cookie模式 > 0)
				{
					if (this.cookies != null)
					{
						cookies_container = ((this.cookies) as System.Net.CookieContainer);
					}
					else
					{
						cookies_container = new System.Net.CookieContainer();
					}
				}
				System.Collections.Generic.Dictionary<string,string> table = null;
				if (cookie模式 > 1)
				{
					if (附加参数表 != null)
					{
						table = ((附加参数表) as System.Collections.Generic.Dictionary<string,string>);
					}
				}
				string 返回页面 = string.Empty;
				string 响应地址 = string.Empty;
				string 返回状态 = "Error";
				string 状态描述 = string.Empty;
				int 尝试次数 = 0;
				bool 读取标志 = false;
				System.IO.Stream 响应流 = null;
				// Up to 3 attempts. A successful read breaks out at once, and any exception leads
				// to another try. After three failures 返回页面 is still empty, or it holds an error
				// body.
				while (尝试次数 < 重试次数)
				{
					尝试次数++;
					try
					{
						返回页面 = CrazyRobotTools.Net.ReadHtmlFromURL(check_url, 连接超时, cookies_container, 返回页面编码, 允许自动转向, 来源地址, 内容开始处, 接受语言, 保持连接, out 返回状态, out 状态描述, out 响应地址, 代理服务器地址, 要写入的文件全路径, 代理用户名, 代理用户密码, User_Agent, 页面语言, 保存帐户信息, 自动搜索登录表单并登录, 内容是Html格式, table, out 读取标志, out 响应流);
						break;
					}
					catch (System.Net.WebException webEx)
					{
						this.WriteError("读取网页" + check_url + "发生错误", webEx.Message);
						// An HTTP error that has a response body still yields a page and an HTTP
						// status name, such as NotFound. A transport failure with no response only
						// records the WebException status.
						if (webEx.Response != null)
						{
							System.Net.HttpWebResponse httpResponse = webEx.Response as System.Net.HttpWebResponse;
							返回状态 = httpResponse.StatusCode.ToString();
							var stream = CrazyRobotTools.GZip.GetGzipStream(httpResponse);
							System.Text.Encoding encoding;
							if (返回页面编码 == string.Empty)
							{
								encoding = CrazyRobotTools.Net.DetectingEncoding(stream);
							}
							else
							{
								encoding = System.Text.Encoding.GetEncoding(返回页面编码);
							}
							System.IO.StreamReader stmReader = new System.IO.StreamReader(stream, encoding);
							返回页面 = stmReader.ReadToEnd();
						}
						else
						{
							返回状态 = webEx.Status.ToString();
						}
					}
					catch (Exception ex)
					{
						this.WriteError("读取网页" + check_url + "发生错误", ex.Message);
					}
				}
				// check_html must be set before the regex step, which reads check_html and not the
				// local page string.
				if (保存返回页面 > 0)
				{
					this.check_html = 返回页面;
				}
				// The container is stored back so that cookies carry over to the next run of this
				// plugin.
				if (cookie模式 > 0)
				{
					this.cookies = cookies_container;
				}
				if (cookie模式 <= 2 && 响应流 != null)
				{
					响应流.Close();
					响应流.Dispose();
				}
				// Case-insensitive, so a status such as "OK" passes. Any other status skips
				// parsing and leaves the failure messages in place.
				if (返回状态.ToLower() == "ok")
				{
					// Five named groups, one for each result field: company name, company type,
					// filing number, site name and home-page URL. Each value is taken lazily
					// between the page's label markup.
					domain_exp = "<span>主办单位名称</span><p>(?<main_company>[\\S|\\s]*?)<a[^>]*?>使用高级查询纠正信息</a>[\\S|\\s]*?<span>主办单位性质</span><p><strong class=\"fl fwnone\">(?<main_property>[\\S|\\s]*?)</strong></p>[\\S|\\s]*?<span>网站备案/许可证号</span><p><font>(?<main_filing>[\\S|\\s]*?)</font>[\\S|\\s]*?<span>网站名称</span><p>(?<domain_name>[\\S|\\s]*?)</p>[\\S|\\s]*?span>网站首页网址</span><p class=\"Wzno\">(?<domain_url>[\\S|\\s]*?)</p>";
					System.Text.RegularExpressions.MatchCollection matches = null;
					int matchIndex = -1;
					System.Text.RegularExpressions.Regex regex = null;
					System.Text.RegularExpressions.RegexOptions regexOptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.ECMAScript;
					bool firstPass = true;
					// The first pass collects all matches. Each later pass consumes one match, and
					// the loop ends when matchIndex reaches matches.Count, so zero matches means
					// no fields are changed.
					while (true)
					{
						try
						{
							regex = new System.Text.RegularExpressions.Regex((Convert.ToString(domain_exp)) , regexOptions);
						}
						catch (Exception ex)
						{
							this.WriteError("AnalyzeText 分析时出错(new Regex)", ex.Message + "\r\n\r\n" + (Convert.ToString(check_html) ));
							return false;
						}
						bool reportNoMatch = true;
						// 提示级别 is 2, so reportNoMatch stays true.
						if (提示级别 > 2)
						{
							reportNoMatch = 提示无匹配;
						}
						if (firstPass)
						{
							try
							{
								matches = regex.Matches((check_html.ToString()));
							}
							catch (Exception ex)
							{
								this.WriteError("AnalyzeText分析时出错1", ex.Message);
								return false;
							}
							if (matches == null)
							{
								if (reportNoMatch)
								{
									this.WriteError("AnalyzeText使用正则表达式分析时没有找到任何匹配结果", (Convert.ToString(domain_exp)) + "\r\n-------------------------------------------------------\r\n" + (Convert.ToString(check_html) ));
								}
								firstPass = false;
								break;
							}
							matchIndex = 0;
						}
						if (matches == null || matchIndex >= matches.Count)
						{
							break;
						}
						try
						{
							System.Text.RegularExpressions.Match match = matches[matchIndex];
							matchIndex = matchIndex + 1;
							// Group 0 is the whole match and is skipped. Every capture in the
							// pattern is named, so groups 1–5 are the five names. With several
							// matches, each one overwrites the fields, and the last match wins.
							for (int groupIndex = 1; groupIndex < match.Groups.Count; groupIndex++)
							{
								string groupName = regex.GroupNameFromNumber(groupIndex).Trim();
								if (groupName != string.Empty)
								{
									// GetField finds the public field whose name equals the group
									// name, so renaming a group or one of the fields below breaks
									// this assignment.
									this.GetType().GetField(groupName).SetValue(this, (match.Groups[groupIndex].Value));
								}
							}
						}
						catch (Exception ex)
						{
							this.WriteError("AnalyzeText 分析时出错2", ex.Message);
							return false;
						}
						firstPass = false;
					}
					matches = null;
					matchIndex = -1;
					regex = null;
					firstPass = false;
				}

				// Output slots follow the help-text order.
				base.Variables[OutParamNames[0]] = main_company;
				base.Variables[OutParamNames[1]] = main_property;
				base.Variables[OutParamNames[2]] = main_filing;
				base.Variables[OutParamNames[3]] = domain_name;
				base.Variables[OutParamNames[4]] = domain_url;
				base.FirstOutput();

				return true;
			}
			catch (Exception ex)
			{
				this.WriteError("备案信息查询发生错误", ex.Message);
				return false;
			}
    }
		public override bool Check()
		{
			return true;
		}
		public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
		{
			return null;
		}
		public override void StopChild()
		{
		}
    public dynamic domain;
    public dynamic UserAgent;
    public dynamic tt;
    public dynamic ip;
    public dynamic locadat;
    public dynamic check_url1;
    public dynamic no_message;
    /// <summary>
    /// Result fields are assigned by reflection from regex group names and must stay public and
    /// keep the same names as those groups.
    /// </summary>
    public dynamic main_company;
    public dynamic main_property;
    public dynamic main_filing;
    public dynamic domain_name;
    public dynamic domain_url;
    public dynamic check_html;
    /// <summary>
    /// Holds the CookieContainer between runs and is shared by Process across calls on the same
    /// instance.
    /// </summary>
    public dynamic cookies;
    public dynamic domain_exp;
	
  }
}
