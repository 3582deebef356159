#!/usr/bin/env python3
"""Stand-in for the comic's site and the notifier's update page, which can't be reached here.

It answers as an HTTP proxy for any host: a request for http://any.host/some/path gets the file
some/path from the folder given on the command line, or 404 when there is none. Point the
notifier at it with http_proxy=http://127.0.0.1:PORT.

    python3 stubs/site_server.py stubs/site 8080
"""
import http.server
import os
import sys
import urllib.parse


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = urllib.parse.urlsplit(self.path).path.lstrip("/")
        file = os.path.join(self.server.folder, path)
        if not os.path.isfile(file):
            self.send_error(404)
            return
        with open(file, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    server = http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2])), Handler)
    server.folder = sys.argv[1]
    server.serve_forever()
