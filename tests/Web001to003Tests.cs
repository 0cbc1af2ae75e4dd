/*
 * Tests of the rank and site-information modules against the sites set up by the shared websites
 * fixture, plus unit tests of Net.GetRealDomain, Net.DetectingEncoding and ClearHtmlClass.
 */
using System.IO;
using System.Text;
using ClearHtml;
using CrazyRobotTools;
using SolsaRen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// S1-S6 against the sites' stand-in (search.json: "网上购物" lists example-shop.com at ranks 3
    /// and 12, gift-shop.cn at 11), and the rules of the web helpers the modules rely on.
    /// </summary>
    [Collection("websites")]
    public class Web001to003Tests
    {
        /// <summary>
        /// The fixture is taken only so that xUnit sets it up before these tests; nothing keeps it.
        /// </summary>
        public Web001to003Tests(WebSites sites) { }

        /// <summary>
        /// Unlike the job tests' Run, this fails on any output at all.
        /// </summary>
        private static CRVariable Run(string script)
        {
            string output;
            CRVariable v = ScriptHost.Run(script, out output);
            Assert.True(output.Trim().Length == 0, output);
            return v;
        }

        [Fact]
        public void S1_360Rank()
        {
            var v = Run("获取360pc即时排名(\"网上购物\",\"www.example-shop.com\",输出到 数量,输出到 第一);\n获取360pc即时排名(\"无此词\",\"example-shop.com\",输出到 无,输出到 无1);");
            Assert.Equal(new object[] { 2, 3, "未获取到排名" }, new[] { v["数量"], v["第一"], v["无"] });
        }

        [Fact]
        public void S2_SogouMobileRankCountsPage2From11()
        {
            // The scheme and trailing slash are dropped. gift-shop.cn's only hit is on page 2 and
            // counts as 11, so ranks on page 2 start at 11.
            var v = Run("获取搜狗移动即时排名(\"网上购物\",\"https://www.gift-shop.cn/\",输出到 数量,输出到 第一);");
            Assert.Equal(new object[] { 1, 11 }, new[] { v["数量"], v["第一"] });
        }

        [Fact]
        public void S3_SogouSiteInfo()
        {
            var v = Run("从搜狗获取site信息(\"www.example-shop.com\",输出到 a1,输出到 a2,输出到 a3,输出到 a4,输出到 a5,输出到 a6);\n" +
                        "从搜狗获取site信息(\"example-blog.net\",输出到 b1,输出到 b2,输出到 b3,输出到 b4,输出到 b5,输出到 b6);");
            Assert.Equal(new object[] { "6", "2016-05-20", "2027-05-20", "示例商城", "示例商城网络科技有限公司", "京ICP备16012345号-1" },
                         new[] { v["a1"], v["a2"], v["a3"], v["a4"], v["a5"], v["a6"] });
            // A site with fewer details still fills all six outputs, using 未获取 for the missing
            // ones.
            Assert.Equal(new object[] { "2", "未获取", "未获取" }, new[] { v["b1"], v["b2"], v["b6"] });
            string output;
            // When the sites cannot be reached, the module writes its error and sets none of its
            // outputs.
            v = WebSites.RunUnreachable("从搜狗获取site信息(\"example-shop.com\",输出到 c1,输出到 c2,输出到 c3,输出到 c4,输出到 c5,输出到 c6);", out output);
            Assert.Contains("从搜狗site指令中获取站长信息发生错误", output);
            Assert.False(v.ContainsKey("c1"));
        }

        [Fact]
        public void S4_S5_BaiduRanks()
        {
            var v = Run("获取百度PC即时排名(\"网上购物\",\"example-shop.com\",输出到 pc,输出到 pc1);\n获取百度移动即时排名(\"网上购物\",\"www.example-shop.com\",输出到 m,输出到 m1);");
            // Baidu gives all ranks joined with 、 plus the first rank, both as strings, unlike the
            // int results of the 360 module.
            Assert.Equal(new object[] { "3、12", "3", "3、12", "3" }, new[] { v["pc"], v["pc1"], v["m"], v["m1"] });
        }

        [Fact]
        public void S6_BaiduSiteCount()
        {
            var v = Run("site百度收录量(\"example-shop.com\",输出到 a);\nsite百度收录量(\"unknown-site.org\",输出到 b);");
            // A known site's count comes back as the string 12345, while an unknown site gives the
            // int 0.
            Assert.Equal(new object[] { "12345", 0 }, new[] { v["a"], v["b"] });
            string output;
            // The failed fetch ends the chain, so the following GetFileExt does not run either.
            v = WebSites.RunUnreachable("site百度收录量(\"example-shop.com\",输出到 c);\nGetFileExt(\"a.txt\", out after);", out output);
            Assert.Contains("site百度收录量发生错误", output);
            Assert.False(v.ContainsKey("c") || v.ContainsKey("after"));
        }

        [Fact]
        public void GetRealDomainKeepsTheRegistrableDomain()
        {
            // Scheme, port, path, query and letter case are dropped, and the host is cut down to
            // its registrable part.
            Assert.Equal("example-shop.com", Net.GetRealDomain("https://WWW.Example-Shop.com:8443/a/b?c=d"));
            Assert.Equal("example-shop.com", Net.GetRealDomain("mall.example-shop.com/list\u00A0"));
            // com.cn counts as one suffix, so three labels remain.
            Assert.Equal("shop-guide.com.cn", Net.GetRealDomain("www.shop-guide.com.cn/"));
            // The user part before @ is dropped, and applying the function a second time changes
            // nothing.
            Assert.Equal("shop-guide.com.cn", Net.GetRealDomain(Net.GetRealDomain("user@a.b.shop-guide.com.cn")));
            // An IP address is kept whole rather than cut like a domain.
            Assert.Equal("127.0.0.1", Net.GetRealDomain("http://127.0.0.1:8080/x"));
        }

        [Fact]
        public void DetectingEncodingReadsMarkAndMetaAndRewinds()
        {
            // The position starts in the middle of the byte-order mark, yet the mark is still
            // found, and the stream is rewound to 0 afterwards.
            var bom = new MemoryStream(new byte[] { 0xEF, 0xBB, 0xBF, 0x61 }) { Position = 2 };
            Assert.Equal(Encoding.UTF8.WebName, Net.DetectingEncoding(bom).WebName);
            Assert.Equal(0, bom.Position);
            var gb = new MemoryStream(Encoding.ASCII.GetBytes("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\" />"));
            // A meta charset of gb2312 maps to code page 936.
            Assert.Equal(936, Net.DetectingEncoding(gb).CodePage);
            // With neither a mark nor a meta tag, UTF-8 text is detected as UTF-8.
            Assert.Equal(Encoding.UTF8.WebName, Net.DetectingEncoding(new MemoryStream(Encoding.UTF8.GetBytes("<p>网上购物</p>"))).WebName);
        }

        [Fact]
        public void ClearHtmlKeepsTextAndPunctuation()
        {
            // Tags and surrounding whitespace go, while the text and its comma stay.
            Assert.Equal("12,345", ClearHtmlClass.ClearHtml(" <b style=\"color:#333\">12,345</b>\r\n", true));
            Assert.Equal("www.example-shop.com/", ClearHtmlClass.ClearHtml("www.<b>example-shop</b>.com/&nbsp;", true));
            // The script element is removed along with its content, and &amp; is decoded to &.
            Assert.Equal("网上购物指南 - a@b.cn & more", ClearHtmlClass.ClearHtml("<em>网上购物</em>指南 -&nbsp; a@b.cn<script>x()</script> &amp; more", false));
            // br and div become a single line break, and the spaces between them are dropped.
            Assert.Equal("a\nb", ClearHtmlClass.ClearHtml("a<br/>  <div>b</div>", true));
            // The flag decides &nbsp;: true keeps it as U+00A0, false turns it into a plain space.
            Assert.Equal(new[] { "a\u00A0b", "a b" }, new[] { ClearHtmlClass.ClearHtml("a&nbsp;b", true), ClearHtmlClass.ClearHtml("a&nbsp;b", false) });
            // HtmlStripTags joins the parts with one space instead of a line break.
            Assert.Equal("a b", ClearHtmlClass.HtmlStripTags("a<br/>\n<div>b</div>", true, true, true));
        }
    }
}
