#!/usr/bin/env python3
# Stand-in for UnicoMonitor, the maker's log monitor program, which cannot be had.
# Listens on 127.0.0.1, port from the first argument (5588 by default), holds several
# connections at once and writes every line it receives to standard output as it arrives.
import socketserver
import sys


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        for line in self.rfile:
            sys.stdout.buffer.write(line)
            sys.stdout.buffer.flush()


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer.daemon_threads = True
with socketserver.ThreadingTCPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 5588), Handler) as server:
    server.serve_forever()
