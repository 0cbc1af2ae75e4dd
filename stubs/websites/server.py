"""Stand-in for the outside web sites the modules read (search engines, webmaster and domain tools).

It is an HTTP proxy on 127.0.0.1 that answers every request itself and never contacts another host.
Plain requests arrive with absolute URLs; https arrives as CONNECT and is answered with TLS under a
certificate for that host, signed by this stand-in's own CA (made with the openssl command at first
start in .ca/ beside this file; a run trusts it with `cert-sync --user .ca/ca.pem`). The pages come
from the modules sites_*.py beside this file: each has respond(method, host, path, query, body,
headers) that returns None for a request not its own, or (status, content_type, body_bytes
[, extra_headers]). A request that no module answers gets 404. Bodies are gzip-packed when the
request accepts gzip.

Usage: python3 server.py [port]   (port also from STAND_IN_PORT; default 18080; 0 picks a free one).
Prints "listening on 127.0.0.1:PORT" once it serves; -v logs each request to stderr.
"""
import glob, gzip, importlib.util, os, ssl, subprocess, sys, threading, traceback
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
CA_DIR = os.path.join(HERE, '.ca')
VERBOSE = '-v' in sys.argv
_lock = threading.Lock()
_contexts = {}


def _openssl(*args):
    subprocess.run(('openssl',) + args, check=True, stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)


def ensure_ca():
    """Makes the CA and the one key that all host certificates share, unless they exist. Each CA
    has a name of its own, so a trust store that holds an older one still takes the new one."""
    os.makedirs(CA_DIR, exist_ok=True)
    ca_key, ca_pem, leaf_key = (os.path.join(CA_DIR, n) for n in ('ca.key', 'ca.pem', 'leaf.key'))
    if not os.path.exists(ca_pem):
        _openssl('req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-keyout', ca_key, '-out', ca_pem,
                 '-days', '3650', '-subj', '/CN=CR websites stand-in CA ' + os.urandom(4).hex(),
                 '-addext', 'basicConstraints=critical,CA:TRUE', '-addext', 'keyUsage=critical,keyCertSign,cRLSign')
    if not os.path.exists(leaf_key):
        _openssl('genrsa', '-out', leaf_key, '2048')
    return ca_pem


def context_for(host):
    """A TLS server context whose certificate names host, signed by the CA (made once per host)."""
    with _lock:
        if host not in _contexts:
            name = ''.join(c if c.isalnum() or c in '.-' else '_' for c in host)
            crt, csr, ext = (os.path.join(CA_DIR, name + s) for s in ('.crt', '.csr', '.ext'))
            leaf_key = os.path.join(CA_DIR, 'leaf.key')
            if not os.path.exists(crt):
                with open(ext, 'w') as f:
                    f.write('subjectAltName=DNS:%s\nextendedKeyUsage=serverAuth\nbasicConstraints=CA:FALSE\n' % host)
                _openssl('req', '-new', '-key', leaf_key, '-subj', '/CN=' + host, '-out', csr)
                _openssl('x509', '-req', '-in', csr, '-CA', os.path.join(CA_DIR, 'ca.pem'),
                         '-CAkey', os.path.join(CA_DIR, 'ca.key'), '-set_serial', str(int.from_bytes(os.urandom(8), 'big')),
                         '-days', '825', '-extfile', ext, '-out', crt)
            ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
            ctx.load_cert_chain(crt, leaf_key)
            _contexts[host] = ctx
        return _contexts[host]


def load_sites():
    sites = []
    for path in sorted(glob.glob(os.path.join(HERE, 'sites_*.py'))):
        spec = importlib.util.spec_from_file_location(os.path.basename(path)[:-3], path)
        module = importlib.util.module_from_spec(spec)
        spec.loader.exec_module(module)
        sites.append(module)
    return sites


SITES = load_sites()


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'
    tunnel_host = None

    def log_message(self, fmt, *args):
        if VERBOSE:
            sys.stderr.write('%s %s\n' % (self.tunnel_host or '', fmt % args))

    def do_CONNECT(self):
        host = self.path.rsplit(':', 1)[0]
        self.send_response(200, 'Connection established')
        self.end_headers()
        self.wfile.flush()
        tls = context_for(host).wrap_socket(self.connection, server_side=True)
        self.connection, self.tunnel_host = tls, host
        self.rfile, self.wfile = tls.makefile('rb'), tls.makefile('wb')
        self.close_connection = False

    def answer(self):
        if self.tunnel_host:
            host, target = self.tunnel_host, urlsplit(self.path)
        else:
            target = urlsplit(self.path)
            host = target.hostname or (self.headers.get('Host') or '').split(':')[0]
        length = int(self.headers.get('Content-Length') or 0)
        body = self.rfile.read(length) if length else b''
        reply = None
        try:
            for site in SITES:
                reply = site.respond(self.command, host.lower(), target.path or '/', target.query, body, self.headers)
                if reply is not None:
                    break
        except Exception:
            traceback.print_exc()
            reply = (500, 'text/plain; charset=utf-8', b'stand-in error')
        if reply is None:
            reply = (404, 'text/html; charset=utf-8', b'<html><body>404 Not Found (stand-in)</body></html>')
        status, content_type, content = reply[:3]
        extra = reply[3] if len(reply) > 3 else {}
        packed = 'gzip' in (self.headers.get('Accept-Encoding') or '') and self.command != 'HEAD'
        if packed:
            content = gzip.compress(content)
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        if packed:
            self.send_header('Content-Encoding', 'gzip')
        for name, value in dict(extra).items():
            self.send_header(name, value)
        self.send_header('Content-Length', str(len(content)))
        self.end_headers()
        if self.command != 'HEAD':
            self.wfile.write(content)
        self.wfile.flush()

    do_GET = do_POST = do_HEAD = answer


def main():
    args = [a for a in sys.argv[1:] if a != '-v']
    port = int(args[0] if args else os.environ.get('STAND_IN_PORT', '18080'))
    ensure_ca()
    server = ThreadingHTTPServer(('127.0.0.1', port), Handler)
    server.daemon_threads = True
    print('listening on 127.0.0.1:%d' % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
