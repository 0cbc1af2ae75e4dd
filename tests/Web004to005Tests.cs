using System.Linq;
using SolsaRen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// S7-S14 against the sites' stand-in (domains.json knows example-shop.com and the home pages of
    /// www.example-shop.com, gbk, and blog.example-shop.com); nosuch-domain.net is in no data.
    /// </summary>
    [Collection("websites")]
    public class Web004to005Tests
    {
        public Web004to005Tests(WebSites sites) { }

        private static object[] Run(string call, string outs, params string[] domains) => RunWithNotice("", call, outs, domains);

        private static object[] RunWithNotice(string notice, string call, string outs, params string[] domains)
        {
            // For call "X", outs "t,k" and domains a,b this yields X("a",输出到 t0,输出到 k0); and
            // X("b",输出到 t1,输出到 k1);, one line per domain.
            string script = string.Concat(domains.Select((d, i) => call + "(\"" + d + "\"," +
                string.Join(",", outs.Split(',').Select(o => "输出到 " + o + i)) + ");\n"));
            string output;
            CRVariable v = ScriptHost.Run(script, out output);
            // The whole trimmed printed output must equal the notice, so Run fails if a command
            // prints anything at all.
            Assert.Equal(notice, output.Trim());
            // Values come out domain-major: with outs t,k it returns t0,k0,t1,k1.
            return domains.SelectMany((d, i) => outs.Split(',').Select(o => v[o + i])).ToArray();
        }

        private const string F = "获取失败,请重试...", N = "未获取";

        [Fact]
        public void S7_Whois()
        {
            // With nine outputs per domain, indices 9 to 17 belong to the second domain: its 域名
            // echoes the input, while 注册商 (10), 联系电话 (13) and 状态 (17) hold F.
            Assert.Equal(new object[] { "example-shop.com", "Example Registrar, Inc.", "admin@example-shop.com", "ns1.example-dns.com,ns2.example-dns.com",
                                        "clientDeleteProhibited,clientTransferProhibited", "nosuch-domain.net", F, F, F },
                         Run("whois信息查询", "域名,注册商,联系人,联系邮箱,联系电话,创建时间,过期时间,DNS,状态", "example-shop.com", "nosuch-domain.net")
                             .Where((x, i) => new[] { 0, 1, 3, 7, 8, 9, 10, 13, 17 }.Contains(i)));
        }

        [Fact]
        public void S8_MetaInGbkAndUtf8()
        {
            Assert.Equal(new object[] { "示例商城-正品低价", "示例商城,网上购物", "示例商城是一家综合网上购物商城。", "Example Shop Blog", "blog,shop", "News from the shop.", N, N, N },
                         Run("META信息获取", "t,k,d", "www.example-shop.com", "http://blog.example-shop.com", "nosuch-domain.net"));
        }

        [Fact]
        public void S9_5118Counts()
        {
            Assert.Equal(new object[] { "12", "30", "9", "25", "4", "11", "", "", "", "", "", "" },
                         Run("获取5118排名数", "a,b,c,d,e,f", "example-shop.com", "nosuch-domain.net"));
        }

        [Fact]
        public void S10_SubdomainsOneALine()
        {
            // Each subdomain is followed by \r\n, the last one included.
            Assert.Equal(new object[] { "www.example-shop.com\r\nm.example-shop.com\r\napi.example-shop.com\r\n", N },
                         Run("子域名列表查询", "l", "example-shop.com", "nosuch-domain.net"));
        }

        [Fact]
        public void S11_Icp()
        {
            Assert.Equal(new object[] { "示例商城网络科技有限公司", "企业", "京ICP备16012345号-1", "示例商城", "www.example-shop.com", F, F, F, F, F },
                         Run("备案信息查询", "a,b,c,d,e", "example-shop.com", "nosuch-domain.net"));
        }

        [Fact]
        public void S12_S13_DomainDeletion()
        {
            var found = new object[] { "9年6月3天", "正常", "2016-05-20", "2027-05-20", "2027-07-04", "412天" };
            Assert.Equal(found.Concat(Enumerable.Repeat((object)F, 6)), Run("域名到期查询", "a,b,c,d,e,f", "example-shop.com", "nosuch-domain.net"));
            // Both commands give the same values for a known domain; for an unknown one the 到期
            // query writes F and the 过期 query writes empty strings.
            Assert.Equal(found.Concat(Enumerable.Repeat((object)"", 6)), Run("域名过期查询", "a,b,c,d,e,f", "example-shop.com", "nosuch-domain.net"));
        }

        [Fact]
        public void S14_ChinazWeights()
        {
            Assert.Equal(new object[] { "6", "5", "1290", "37", "215", "3", "203.0.113.10", "北京市 电信", "9年6月3天", "2016年05月20日", "2027年05月20日",
                                        "京ICP备16012345号-1", "企业", "示例商城网络科技有限公司", "2019-08-02" }.Concat(Enumerable.Repeat((object)N, 15)),
                         RunWithNotice("暂时未能从chinaz获取到权重信息,如需反馈,请联系微信号：wx_example,感谢", "从chinaz获取权重信息", "a,b,c,d,e,f,g,h,i,j,k,l,m,n,o", "www.example-shop.com", "nosuch-domain.net"));
            string output;
            var v = WebSites.RunUnreachable("从chinaz获取权重信息(\"example-shop.com\"," + string.Join(",", Enumerable.Range(0, 15).Select(i => "输出到 x" + i)) + ");", out output);
            Assert.Contains("从chinaz获取权重信息发生错误", output);
            // When a site cannot be reached, the command prints an error and assigns no output,
            // unlike the N written for an unknown domain.
            Assert.False(v.ContainsKey("x0"));
        }
    }
}
