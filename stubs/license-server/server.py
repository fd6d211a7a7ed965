#!/usr/bin/env python3
"""Stand-in for the licence server (the real one is not reachable from here).

A tiny HTTP server on this machine that refuses every activation: any request gets 403.
Usage: python3 stubs/license-server/server.py [port]  (default 8780, bound to 127.0.0.1).
Point the app at it with LICENSE_SERVER_URL=http://127.0.0.1:<port>/
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def refuse(self):
        length = int(self.headers.get('Content-Length') or 0)
        self.rfile.read(length)
        body = b'{"error":"activation refused"}'
        self.send_response(403)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_POST = do_PUT = refuse


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8780
    HTTPServer(('127.0.0.1', port), Refuse).serve_forever()
