#!/usr/bin/env python3
"""Stand-in for every outside server the programs talk to: the listing and job sites, the
configuration service, the SOAP services and the update downloads. One local HTTP server.

    python3 stubs/web/server.py PORT

Requests that come through it as an HTTP proxy (http_proxy=http://127.0.0.1:PORT) carry the full
URL and are dispatched by host; requests made to it directly are dispatched by the first segment
of their path; https ones (CONNECT host:443) are answered over TLS with the host's certificate from
the local CA that make-ca.sh makes at setup, and dispatched by host the same way.
Each module in sites/ declares
    HOSTS = [...]     host names it serves as a proxy
    PATHS = [...]     path prefixes it serves directly ("/ConfigService.asmx", ...)
    def handle(req)   -> Response, or None to pass to the next module (404 at the end)
Several modules may share a path (one SOAP service, several method sets).
State lives in each module's memory; seeds are read from data/<name>.json by load_seed().
A module's STATE dict, if it has one, is shown as JSON at /_state/<module name> (for the tests).
"""
import base64
import glob
import html
from email.parser import BytesParser
from email.policy import HTTP
import importlib.util
import json
import os
import ssl
import sys
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
HOSTS, PATHS, MODULES = {}, [], {}
LOCK = threading.RLock()

def load_seed(name):
    path = os.path.join(HERE, "data", name + ".json")
    if not os.path.exists(path):
        return {}
    with open(path, encoding="utf-8") as f:
        return json.load(f)

class Request:
    def __init__(self, method, url, headers, body):
        parts = urllib.parse.urlsplit(url)
        self.method, self.headers, self.body = method, headers, body
        self.host = (parts.hostname or "").lower()
        self.path, self.query_string = parts.path or "/", parts.query
        self.url = url
        self.cookies = {}
        for item in (headers.get("Cookie") or "").split(";"):
            if "=" in item:
                k, v = item.strip().split("=", 1)
                self.cookies[k] = v
        self.files = {}

    def query(self, enc="utf-8"):
        return dict(urllib.parse.parse_qsl(self.query_string, keep_blank_values=True, encoding=enc))

    def form(self, enc="utf-8"):
        """The posted fields: urlencoded or multipart (files go to self.files)."""
        ctype = self.headers.get("Content-Type") or ""
        if ctype.startswith("multipart/form-data"):
            msg = BytesParser(policy=HTTP).parsebytes(b"Content-Type: " + ctype.encode() + b"\r\n\r\n" + self.body)
            fields = {}
            for part in msg.iter_parts():
                name = part.get_param("name", header="content-disposition")
                data = part.get_payload(decode=True) or b""
                if part.get_filename() is not None:
                    self.files[name] = (part.get_filename(), data)
                else:
                    fields[name] = data.decode(enc, "replace")
            return fields
        return dict(urllib.parse.parse_qsl(self.body.decode(enc, "replace"), keep_blank_values=True, encoding=enc))

    def form_list(self, enc="utf-8"):
        return urllib.parse.parse_qsl(self.body.decode(enc, "replace"), keep_blank_values=True, encoding=enc)

class Response:
    def __init__(self, body=b"", status=200, ctype="text/html; charset=utf-8", headers=None):
        self.status, self.body = status, body
        self.headers = [("Content-Type", ctype)] + list(headers or [])

    def set_cookie(self, name, value, path="/"):
        self.headers.append(("Set-Cookie", "%s=%s; path=%s" % (name, value, path)))
        return self

def page(text, enc="utf-8", status=200, headers=None):
    """An HTML (or text) page in the given charset, named in the header."""
    return Response(text.encode(enc), status, "text/html; charset=" + enc, headers)

def redirect(location, body="", status=302):
    return Response(body.encode("utf-8"), status, headers=[("Location", location)])

def xml_escape(value):
    return html.escape("" if value is None else str(value), quote=False)

def dataset_xml(tables, name="NewDataSet", diffgram=False):
    """A DataSet as DataSet.ReadXml reads it: inline schema, then the rows (string columns).
    tables: {table name: list of row dicts}; with diffgram, the form a SOAP client reads."""
    schema = ['<xs:schema id="%s" xmlns="" xmlns:xs="http://www.w3.org/2001/XMLSchema" '
              'xmlns:msdata="urn:schemas-microsoft-com:xml-msdata">' % name,
              '<xs:element name="%s" msdata:IsDataSet="true"><xs:complexType>'
              '<xs:choice minOccurs="0" maxOccurs="unbounded">' % name]
    data = []
    for table, rows in tables.items():
        columns = []
        for row in rows:
            columns += [c for c in row if c not in columns]
        schema.append('<xs:element name="%s"><xs:complexType><xs:sequence>' % table)
        for c in columns:
            kind = "xs:base64Binary" if rows and isinstance(rows[0].get(c), bytes) else "xs:string"
            schema.append('<xs:element name="%s" type="%s" minOccurs="0" />' % (c, kind))
        schema.append('</xs:sequence></xs:complexType></xs:element>')
        for i, row in enumerate(rows):
            attrs = ' diffgr:id="%s%d" msdata:rowOrder="%d"' % (table, i + 1, i) if diffgram else ""
            cells = []
            for c in columns:
                v = row.get(c)
                if isinstance(v, bytes):

                    v = base64.b64encode(v).decode()
                if v is not None:
                    cells.append("<%s>%s</%s>" % (c, xml_escape(v), c))
            data.append("<%s%s>%s</%s>" % (table, attrs, "".join(cells), table))
    schema.append('</xs:choice></xs:complexType></xs:element></xs:schema>')
    if diffgram:
        return "".join(schema) + ('<diffgr:diffgram xmlns:msdata="urn:schemas-microsoft-com:xml-msdata" '
                                  'xmlns:diffgr="urn:schemas-microsoft-com:xml-diffgram-v1"><%s xmlns="">%s</%s>'
                                  '</diffgr:diffgram>' % (name, "".join(data), name))
    return '<?xml version="1.0" encoding="utf-8"?><%s>%s%s</%s>' % (name, "".join(schema), "".join(data), name)

def soap_call(req):
    """(method name, {argument: text}) of a SOAP 1.1 request."""
    import xml.etree.ElementTree as ET
    body = ET.fromstring(req.body).find("{http://schemas.xmlsoap.org/soap/envelope/}Body")
    call = list(body)[0]
    name = call.tag.split("}")[-1]
    return name, {child.tag.split("}")[-1]: (child.text or "") for child in call}

def soap_reply(method, inner_xml, ns="http://tempuri.org/"):
    """A SOAP 1.1 answer whose <methodResult> holds inner_xml (already XML)."""
    text = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope '
            'xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/" '
            'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
            '<soap:Body><{0}Response xmlns="{1}"><{0}Result>{2}</{0}Result></{0}Response></soap:Body>'
            '</soap:Envelope>').format(method, ns, inner_xml)
    return Response(text.encode("utf-8"), ctype="text/xml; charset=utf-8")

def load_modules():
    for path in sorted(glob.glob(os.path.join(HERE, "sites", "*.py"))):
        name = os.path.splitext(os.path.basename(path))[0]
        spec = importlib.util.spec_from_file_location("sites." + name, path)
        module = importlib.util.module_from_spec(spec)
        spec.loader.exec_module(module)
        MODULES[name] = module
        for host in getattr(module, "HOSTS", []):
            HOSTS[host.lower()] = module
        for prefix in getattr(module, "PATHS", []):
            PATHS.append((prefix.lower(), module))
    PATHS.sort(key=lambda p: -len(p[0]))

def find_modules(req):
    """The modules that may answer req, the host's first; each may pass (None) to the next."""
    found = [m for h, m in HOSTS.items()
             if h == req.host or (h.startswith("*.") and req.host.endswith(h[1:]))]
    return found + [m for prefix, m in PATHS if req.path.lower().startswith(prefix)]


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        if os.environ.get("STUB_LOG"):
            sys.stderr.write("%s %s\n" % (self.command, self.path))

    def do_any(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length) if length else b""
        url = self.path if "://" in self.path else getattr(self, "tunnel", "http://127.0.0.1") + self.path
        req = Request(self.command, url, self.headers, body)
        resp = None
        if req.path.startswith("/_state/") and req.path[8:] in MODULES:
            state = json.dumps(getattr(MODULES[req.path[8:]], "STATE", {}), ensure_ascii=False, default=str)
            resp = Response(state.encode("utf-8"), ctype="application/json; charset=utf-8")
        try:
            with LOCK:
                for module in ([] if resp else find_modules(req)):
                    resp = resp or module.handle(req)
        except Exception as exc:  # a fault in a module answers 500 with its text
            import traceback
            traceback.print_exc()
            resp = Response(str(exc).encode("utf-8"), 500, "text/plain; charset=utf-8")
        if resp is None:
            resp = Response(b"not found", 404, "text/plain")
        self.send_response(resp.status)
        for k, v in resp.headers:
            self.send_header(k, v)
        self.send_header("Content-Length", str(len(resp.body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(resp.body)

    do_GET = do_POST = do_HEAD = do_PUT = do_DELETE = do_any

    def do_CONNECT(self):
        """An https tunnel: TLS with the host's certificate from the local CA (ca/<host>.pem, made
        by make-ca.sh); the requests inside are dispatched as https://<host>/..."""
        host = self.path.split(":")[0].lower()
        context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        context.load_cert_chain(os.path.join(HERE, "ca", host + ".pem"))
        self.send_response(200, "Connection Established")
        self.end_headers()
        self.connection = context.wrap_socket(self.connection, server_side=True)
        self.rfile, self.wfile = self.connection.makefile("rb"), self.connection.makefile("wb")
        self.tunnel = "https://" + host

def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8088
    sys.modules.setdefault("server", sys.modules[__name__])
    load_modules()
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("stand-in listening on 127.0.0.1:%d (%d hosts)" % (port, len(HOSTS)), flush=True)
    server.serve_forever()

if __name__ == "__main__":
    main()
