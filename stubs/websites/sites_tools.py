"""Stand-in for the domain-tool sites that modules 004 and 005 read: whois.chinaz.com,
icp.chinaz.com, tool.chinaz.com/DomainDel, seo.chinaz.com (its page and the ajaxseo 360
weight), outlink.chinaz.com, sdk.5118.com's rank API, tools.bugscaner.com's subdomain API,
and the home pages of the sites in domains.json (for META信息获取). The pages carry the
markup the modules parse, filled from domains.json; a domain not in the data gets the
site's no-data page."""
import hashlib, json, os
from html import escape
from urllib.parse import parse_qs

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'domains.json'), encoding='utf-8') as f:
    DATA = json.load(f)

HTML, JS = 'text/html; charset=utf-8', 'application/json; charset=utf-8'


def _rec(domain):
    d = (domain or '').strip().lower()
    return DATA['domains'].get(d) or (DATA['domains'].get(d[4:]) if d.startswith('www.') else None)


def _args(query, body):
    if isinstance(body, bytes):
        body = body.decode('utf-8', 'replace')
    q = query if isinstance(query, dict) else parse_qs(query or '', keep_blank_values=True)
    q = {k: (v[0] if isinstance(v, list) else v) for k, v in q.items()}
    q.update({k: v[0] for k, v in parse_qs(body or '', keep_blank_values=True).items()})
    return q


def _page(title, inner):
    return ('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s</title></head><body>\n%s\n</body></html>'
            % (escape(title), inner)).encode('utf-8')


def _enkey(domain):
    return hashlib.md5(domain.encode('utf-8')).hexdigest()[:16]


def whois(domain, r):
    if not r:
        return _page(domain + ' whois', '<div class="WhoisNone">暂无该域名的whois信息</div>')
    w = r['whois']
    rows = [('域名', '<span>%s</span>' % domain)]
    for k, v in w.items():
        v = '<br/>'.join(v) if isinstance(v, list) else '<span>%s</span>' % escape(v)
        if k in ('注册商', '联系人', '联系邮箱'):
            v += '<a href="/reverse?host=%s&amp;ddlSearchMode=1" target="_blank">[whois反查]</a>' % domain
        rows.append((k, v))
    return _page(domain + ' whois', '<ul class="WhoisLi">\n' + '\n'.join(
        '<li class="clearfix bor-b1s"><div class="fl WhLeList-left">%s</div><div class="fr WhLeList-right block ball">%s</div></li>'
        % kv for kv in rows) + '\n</ul>')


def icp(domain, r):
    if not r:
        return _page(domain + ' 备案', '<div class="IcpMain02"><p>该域名未备案或者备案取消</p></div>')
    i = r['icp']
    return _page(domain + ' 备案', '<ul class="bor-t1s IcpMain01">\n'
                 '<li><span>主办单位名称</span><p>%s<a href="/Home/Correct?host=%s" target="_blank">使用高级查询纠正信息</a></p></li>\n'
                 '<li><span>主办单位性质</span><p><strong class="fl fwnone">%s</strong></p></li>\n'
                 '<li><span>网站备案/许可证号</span><p><font>%s</font><a href="/snapshot" target="_blank">查看截图</a></p></li>\n'
                 '<li><span>网站名称</span><p>%s</p></li>\n'
                 '<li><span>网站首页网址</span><p class="Wzno">%s</p></li>\n</ul>'
                 % (i['company'], domain, i['property'], i['filing'], i['name'], i['home']))


def domain_del(domain, r):
    if not r:
        return _page(domain + ' 删除时间', '<div class="zTContent"><p class="col-red">暂无该域名的删除信息</p></div>')
    names = ['域名年龄', '域名状态', '创建时间', '到期时间', '删除时间', '删除倒计时']
    return _page(domain + ' 删除时间', '<ul class="zTContent">\n' + '\n'.join(
        '<li class="clearfix"><div class="fl zTContleft">%s</div><div class="fr zTContrig w400"><span>%s</span></div></li>'
        % kv for kv in zip(names, r['del'])) + '\n</ul>')


def seo(domain, r):
    if not r:
        return _page(domain + ' SEO综合查询', '<div class="SeoNone">暂无数据</div>')
    s, w, i = r['seo'], r['whois'], r['icp']
    return _page(domain + ' SEO综合查询', (
        '<div class="SeoMaWr01"><span>百度权重：</span><a href="http://rank.chinaz.com/?host={d}" target="_blank">'
        '<img src="http://css.tools.chinaz.com/tools/images/public/baiduapp/{br}.gif" /></a></div>\n'
        '<div class="brn"><div><span>出站链接：</span><span id="outlink"><a href="/outlink/{d}" target="_blank">{outlink}</a></span></div>\n'
        '<div class="brn"><span>站内链接：</span><span id="innerlink"><a href="/innerlink/{d}" target="_blank">{innerlink}</a> </span></div></div>\n'
        '<div><span>同IP网站：</span><a href="/same/{d}" target="_blank">{sameip}</a>个</div>\n'
        '<div><span>响应时间：</span><a href="/ping/{d}" id="timeused"><img src="/images/loading.gif" class="mt10" /></a></div>\n'
        '<div class="brn ipmW"><a href="/ip/{ip}" target="_blank" title="{ip}[{ipaddr}]">{ip}</a></div>\n'
        '<div class="SeoMaWr01Left"><a href="/whois/{d}" target="_blank">域名年龄</a></div>\n'
        '<div class="SeoMaWr01Right"><div class="w97-0 brn col-hint02 pl0"><a href="/whois/{d}" target="_blank">'
        '{age}（创建于{created},过期时间为{expires})</a></div></div>\n'
        '<div><span>备案号：</span><a href="/icp/{d}" target="_blank">{filing}</a></div>\n'
        '<div><span>性质：</span><strong>{property}</strong></div>\n'
        '<div><span>名称：</span><strong>{company}</strong></div>\n'
        '<div><span>审核时间：</span><strong>{date}</strong></div>\n'
        "<script>var dekey='{key}';</script>").format(
            d=domain, key=_enkey(domain), age=r['del'][0], created=w['创建时间'], expires=w['过期时间'], **s, **i))


def home(host, site):
    cs = site['charset']
    html = ('<!DOCTYPE html><html><head>\n<meta http-equiv="Content-Type" content="text/html; charset=%s" />\n'
            '<title>%s</title>\n<meta name="keywords" content="%s" />\n<meta name="description" content="%s" />\n'
            '</head><body><h1>%s</h1></body></html>' % (cs, site['title'], site['keywords'], site['description'], host))
    return 200, 'text/html; charset=' + cs, html.encode(cs)


def respond(method, host, path, query, body, headers):
    host = (host or '').split(':')[0].lower()
    q = _args(query, body)
    if host in DATA['sites'] and path in ('', '/'):
        return home(host, DATA['sites'][host])
    if host in ('whois.chinaz.com', 'icp.chinaz.com', 'seo.chinaz.com') and path.strip('/') and '.' in path:
        d = path.strip('/').split('/')[-1]
        if host == 'seo.chinaz.com' and d.lower() == 'ajaxseo.aspx' and q.get('t') == '360rank':
            r = _rec(q.get('host', '').replace('http://', '').strip('/'))
            return 200, JS, ('({"br360":"%s"})' % r['seo']['br360'] if r else '(null)').encode()
        return 200, HTML, {'whois.chinaz.com': whois, 'icp.chinaz.com': icp, 'seo.chinaz.com': seo}[host](d, _rec(d))
    if host == 'tool.chinaz.com' and path.rstrip('/').lower() == '/domaindel':
        return 200, HTML, domain_del(q.get('wd', ''), _rec(q.get('wd')))
    if host == 'outlink.chinaz.com' and path.lower() == '/oc.ashx':
        r = _rec(q.get('h'))
        ok = r and q.get('enkey') == _enkey(q.get('h'))
        return 200, JS, ('({result:"%s"})' % r['seo']['external'] if ok else '({result:"",state:-1})').encode()
    if host == 'sdk.5118.com' and path.lower() == '/api/popupseodataforseowhy':
        r = _rec(q.get('url'))
        keys = ['baiduPCTop10', 'baiduPCTop20', 'baiduMobileTop10', 'baiduMobileTop20', 'haosouTop10', 'haosouTop20']
        inner = dict(zip(keys, map(str, r['5118']))) if r else {'errcode': '100', 'errmsg': '暂无数据'}
        inner = dict({'url': q.get('url', '')}, **inner)
        return 200, JS, json.dumps(json.dumps(inner, separators=(',', ':'), ensure_ascii=False), ensure_ascii=False).encode()
    if host == 'tools.bugscaner.com' and path == '/api/subdomain/':
        if method != 'POST':
            return 200, JS, json.dumps({'status': 0, 'info': '请提交 inputurl'}, ensure_ascii=False).encode()
        r = _rec(q.get('inputurl'))
        out = {'status': 1, 'domain': r['subdomains']} if r else {'status': 0, 'info': '没有查询到子域名'}
        return 200, JS, json.dumps(out, ensure_ascii=False).encode()
    return None
