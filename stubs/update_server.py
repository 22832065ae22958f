#!/usr/bin/env python3
# Stand-in for the update server that Updater.CheckUpdate downloads dbaseversions.txt from.
# It is reached as an HTTP proxy, so the address in the code stays as it is.
# Usage: update_server.py PORT LIST_FILE
import http.server
import sys


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if not self.path.endswith('/dbaseversions.txt'):
            self.send_error(404)
            return
        with open(self.server.list_file, 'rb') as f:
            body = f.read()
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == '__main__':
    server = http.server.HTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
    server.list_file = sys.argv[2]
    server.serve_forever()
