"""Stand-in for the search engines that modules 001-003 read: 360 search (www.so.com: result pages
and the /link redirect pages of its results), Sogou mobile search (m.sogou.com: first page and the
ajax pages after it), Sogou's webmaster data (www.sogou.com/zhanzhang and /sogourank), Baidu PC
search (www.baidu.com/s: keyword pages, and the site: count page) and Baidu mobile search
(m.baidu.com/s). Results and site values come from search.json beside this file, ten results a page
in the markup each module parses; a keyword or domain not in the data gets the empty page."""
import base64, json, os
from html import escape
from urllib.parse import parse_qs, quote

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'search.json'), encoding='utf-8') as f:
    DATA = json.load(f)

HTML, TEXT = 'text/html; charset=utf-8', 'text/plain; charset=utf-8'
SOGOU_KEYS = ('map_picture_path domain site_name site_verification_type company_type contact_info_email site_license '
              'site_filing_time sogourank company_business_period credit_accumulation contact_info_weixin_public_id '
              'star_level site_url domain_end_time company_registered_capital contact_info_service_phone company_name '
              'company_industry contact_info_official_qq company_business_scope contact_info_official_weibo '
              'credit_record company_regist_status domain_type company_legal_representative credit_risk_detail_info '
              'contact_info_office_address media_report site_icp credit_risk site_business_scope domain_create_time '
              'company_address').split()


def _args(query):
    return {k: v[0] for k, v in parse_qs(query if isinstance(query, str) else '', keep_blank_values=True).items()}


def _page(title, inner):
    return ('<!DOCTYPE html><html><head><meta charset="utf-8"><title>%s</title></head><body>\n%s\n</body></html>'
            % (escape(title), inner)).encode('utf-8')


def _results(keyword, start, count=10):
    """(rank, result) for the results of keyword from the 0-based start, and whether more follow."""
    found = DATA['keywords'].get(keyword.strip(), [])
    return list(enumerate(found[start:start + count], start + 1)), len(found) > start + count


def _title(r, keyword):
    return escape(r['title']).replace(escape(keyword), '<em>%s</em>' % escape(keyword))


def _domain(text):
    d = text.strip().lower()
    for p in ('http://', 'https://'):
        d = d[len(p):] if d.startswith(p) else d
    d = d.split('/')[0]
    return d[4:] if d.startswith('www.') and d[4:] in DATA['domains'] else d


def so_com(path, q):
    if path == '/link':
        try:
            url = base64.urlsafe_b64decode(q.get('m', '') + '==').decode('utf-8')
        except ValueError:
            return 404, HTML, _page('360搜索', '链接不存在')
        return 200, HTML, ('<!DOCTYPE html><html><head><meta charset="utf-8"><script>window.location.replace("%s")</script>'
                           '<noscript><META http-equiv="refresh" content="0;URL=\'%s\'"></noscript></head><body></body></html>'
                           % (url, url)).encode('utf-8')
    kw, pn = q.get('q', ''), int(q.get('pn') or 1)
    rows, more = _results(kw, (pn - 1) * 10)
    items = ''.join('<li class="res-list"><h3 class="res-title "><a href="https://www.so.com/link?m=%s" rel="noopener" '
                    'target="_blank" data-res=\'{"pos":%d}\'>%s</a></h3><p class="res-linkinfo"><cite>%s</cite></p></li>\n'
                    % (base64.urlsafe_b64encode(r['url'].encode('utf-8')).decode().rstrip('='), n, _title(r, kw),
                       escape(r['url'])) for n, r in rows)
    pager = ('<div id="page"><a id="snext" href="/s?ie=utf-8&amp;q=%s&amp;pn=%d&amp;src=srp_paging">下一页&gt;</a></div>'
             % (quote(kw), pn + 1)) if more else ''
    body = '<ul class="result">\n%s</ul>%s' % (items, pager) if rows else '<div id="no-result"><p>抱歉，未找到和“%s”相关的网页</p></div>' % escape(kw)
    return 200, HTML, _page(kw + '_360搜索', body)


def m_sogou(path, q):
    kw = q.get('keyword', '')
    page = int(q.get('p') or 1) if path == '/web/search/ajax_query.jsp' else 1
    rows, _ = _results(kw, (page - 1) * 10)
    items = ''.join('<div class="vrResult"><h3 class="vr-tit"><a class="resultLink" href="/web/uID=sg%d/id=%d?v=5&amp;url=%s'
                    '&amp;f=0&amp;vrid=30000000">%s<cite class="title-cite"> - 搜狗</cite></a></h3></div>\n'
                    % (n * 7, n, quote(r['url'], safe=''), _title(r, kw)) for n, r in rows)
    if path == '/web/search/ajax_query.jsp':
        return 200, HTML, items.encode('utf-8')
    return 200, HTML, _page(kw + ' - 搜狗搜索', '<div class="results">\n%s</div>' % items if rows else
                            '<div class="no-result">没有找到与“%s”相关的网页</div>' % escape(kw))


def www_sogou(path, q):
    if path.startswith('/zhanzhang/'):
        d = _domain(path[len('/zhanzhang/'):])
        info = DATA['domains'].get(d, {}).get('sogou')
        if not info:
            return 200, TEXT, b'None'
        return 200, TEXT, json.dumps(dict((k, d if k == 'domain' else info.get(k, '')) for k in SOGOU_KEYS),
                                     ensure_ascii=False).encode('utf-8')
    if path == '/sogourank':
        d = _domain(q.get('ur', ''))
        r = DATA['domains'].get(d, {})
        rank = r.get('sogourank') or r.get('sogou', {}).get('sogourank')
        return 200, HTML, _page('搜狗评级', '<img src="/sogourank/pic?sogourank=%s">' % rank if rank else '<p>暂无该网站的评级</p>')
    return None


def www_baidu(q):
    wd = q.get('wd', '')
    if wd.startswith('site:'):
        r = DATA['domains'].get(_domain(wd[5:]))
        body = ('<div class="c-border c-row site_tip"><p><b>找到相关结果数约%s个</b></p><p class="op_site_domain_right">'
                '该网站共有 <b style="color:#333">%s</b> 个网页被百度收录</p></div>' % (r['baidu_site'], r['baidu_site'])
                if r else '<div class="nors"><p>很抱歉，没有找到与<span>“</span><em>%s</em><span>”</span>相关的网页。</p></div>' % escape(wd))
        return 200, HTML, _page(wd + '_百度搜索', body)
    rows, _ = _results(wd, int(q.get('pn') or 0), int(q.get('rn') or 10))
    items = ''.join('<div class="result c-container " id="%d" srcid="1599"><h3 class="t"><a href="http://www.baidu.com/link?url=bd%d" '
                    'target="_blank">%s</a></h3><div class="c-abstract">%s</div><div class="f13"><a target="_blank" '
                    'href="http://www.baidu.com/link?url=bd%d" class="c-showurl" style="text-decoration:none;"><span class="c-showurl">'
                    '%s&nbsp;</span></a></div></div>\n'
                    % (n, n, _title(r, wd), _title(r, wd), n, escape(r['url'].split('://', 1)[-1]).replace(wd, '<b>%s</b>' % wd))
                    for n, r in rows)
    return 200, HTML, _page(wd + '_百度搜索', '<div id="content_left">\n%s</div>' % items if rows else
                            '<div class="nors"><p>很抱歉，没有找到与“%s”相关的网页。</p></div>' % escape(wd))


def m_baidu(q):
    kw = q.get('word', '')
    rows, _ = _results(kw, int(q.get('pn') or 0), int(q.get('rn') or 10))
    items = ''.join('<div class="c-result result" order="%d" data-log="{\'ensrcid\':\'www_normal\',\'order\':\'%d\',\'mu\':\'%s\','
                    '\'tpl\':\'www_normal\'}"><div class="c-result-content"><article><header><h3 class="c-title">%s</h3>'
                    '</header></article></div></div>\n' % (n, (n - 1) % 10 + 1, escape(r['url']), _title(r, kw)) for n, r in rows)
    return 200, HTML, _page(kw + ' - 百度', '<div class="results">\n%s</div>' % items if rows else
                            '<div class="se-noresult">抱歉，没有找到与“%s”相关的内容</div>' % escape(kw))


def respond(method, host, path, query, body, headers):
    q = _args(query)
    if host == 'www.so.com' and path in ('/s', '/link'):
        return so_com(path, q)
    if host == 'm.sogou.com' and path in ('/web/searchList.jsp', '/web/search/ajax_query.jsp'):
        return m_sogou(path, q)
    if host == 'www.sogou.com':
        return www_sogou(path, q)
    if host == 'www.baidu.com' and path == '/s':
        return www_baidu(q)
    if host == 'm.baidu.com' and path == '/s':
        return m_baidu(q)
    return None
