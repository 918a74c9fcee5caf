#!/usr/bin/env python3
# Stand-in for the cloud drive's sign-in service (OAuth 2.0 authorize endpoint, implicit grant)
# and for the subset of the Microsoft Graph drive API (v1.0) that 004_PelviTo calls. Files are
# stored for real in the directory given with --store: its top level is the drive root, each
# subdirectory a folder. Only 127.0.0.1.
#
#   python3 cloud_drive.py --port 0 --store DIR [--deny]
#
# Prints "port N" and "token T" on start. The authorize endpoint redirects at once to the
# redirect_uri with T for this stand-in's own account (or error=access_denied with --deny).
# Drive requests (/v1.0/..., /content/...) without "Authorization: Bearer T" get 401.
# Settings for the program: RequestUrl http://127.0.0.1:N/v1.0/,
# AuthorizeUrl http://127.0.0.1:N/oauth2/v2.0/authorize, RedirectUrl any URL.
import argparse
import json
import os
import secrets
import sys
import threading
import time
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

ROOT = "ROOT"


def item_id(rel):
    return "ID" + rel.encode("utf-8").hex() if rel else ROOT


def rel_path(iid):
    if iid == ROOT:
        return ""
    if not iid.startswith("ID"):
        return None
    try:
        rel = bytes.fromhex(iid[2:]).decode("utf-8")
    except ValueError:
        return None
    return rel if rel and ".." not in rel.split("/") else None


class Drive:
    def __init__(self, store, deny):
        self.store = os.path.abspath(store)
        self.deny = deny
        self.token = secrets.token_urlsafe(24)
        self.sessions = {}  # upload session id -> [target rel path, bytes received]
        self.lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    @property
    def drive(self):
        return self.server.drive

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.command, fmt % args))

    def reply(self, code, body=b"", ctype="application/json", headers=()):
        if isinstance(body, (dict, list)):
            body = json.dumps(body).encode("utf-8")
        self.send_response(code)
        for k, v in headers:
            self.send_header(k, v)
        if body:
            self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def error(self, code, what, message):
        self.reply(code, {"error": {"code": what, "message": message}})

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def base(self):
        return "http://%s:%d" % self.server.server_address[:2]

    def authorized(self):
        if self.headers.get("Authorization") == "Bearer " + self.drive.token:
            return True
        self.error(401, "InvalidAuthenticationToken", "Access token is empty or invalid.")
        return False

    def full(self, rel):
        return os.path.join(self.drive.store, *rel.split("/")) if rel else self.drive.store

    def item(self, rel):
        path = self.full(rel)
        st = os.stat(path)
        it = {"id": item_id(rel), "name": os.path.basename(path),
              "lastModifiedDateTime": time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime(st.st_mtime))}
        if os.path.isdir(path):
            it["folder"] = {"childCount": len(os.listdir(path))}
        else:
            it["size"] = st.st_size
            it["file"] = {}
            it["@microsoft.graph.downloadUrl"] = self.base() + "/content/" + item_id(rel)
        return it

    def children(self, rel):
        names = sorted(os.listdir(self.full(rel)))
        return {"value": [self.item(rel + "/" + n if rel else n) for n in names]}

    # GET ------------------------------------------------------------------
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        path = urllib.parse.unquote(url.path)
        if path == "/oauth2/v2.0/authorize":
            return self.authorize(urllib.parse.parse_qs(url.query, keep_blank_values=True))
        if not self.authorized():
            return
        if path == "/v1.0/me/drive/root/children":
            return self.reply(200, self.children(""))
        parts = path.split("/")
        if len(parts) == 7 and parts[1:5] == ["v1.0", "me", "drive", "items"] and parts[6] == "children":
            rel = rel_path(parts[5])
            if rel is None or not os.path.isdir(self.full(rel)):
                return self.error(404, "itemNotFound", "Item not found")
            return self.reply(200, self.children(rel))
        if len(parts) == 3 and parts[1] == "content":
            rel = rel_path(parts[2])
            if not rel or not os.path.isfile(self.full(rel)):
                return self.error(404, "itemNotFound", "Item not found")
            with open(self.full(rel), "rb") as f:
                return self.reply(200, f.read(), "application/octet-stream")
        self.error(404, "invalidRequest", "Unknown path")

    def authorize(self, q):
        redirect = (q.get("redirect_uri") or [""])[0]
        if not redirect or "client_id" not in q:
            return self.error(400, "invalid_request", "redirect_uri and client_id are required")
        if self.drive.deny:
            location = redirect + "?" + urllib.parse.urlencode(
                {"error": "access_denied", "error_description": "The user denied access."})
        else:
            location = redirect + "#" + urllib.parse.urlencode(
                {"access_token": self.drive.token, "token_type": "bearer", "expires_in": "3600",
                 "scope": (q.get("scope") or [""])[0]})
        self.reply(302, headers=[("Location", location)])

    # POST -----------------------------------------------------------------
    def do_POST(self):
        path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path)
        data = self.body()
        if not self.authorized():
            return
        try:
            req = json.loads(data.decode("utf-8") or "{}")
        except ValueError:
            return self.error(400, "invalidRequest", "Body is not JSON")
        if path == "/v1.0/me/drive/root/children":
            name = req.get("name")
            if not name or "/" in name or name in (".", "..") or "folder" not in req:
                return self.error(400, "invalidRequest", "A folder name and facet are required")
            if os.path.exists(self.full(name)):
                return self.error(409, "nameAlreadyExists", "An item with this name already exists")
            os.mkdir(self.full(name))
            return self.reply(201, self.item(name))
        prefix, suffix = "/v1.0/me/drive/items/", ":/createUploadSession"
        if path.startswith(prefix) and path.endswith(suffix) and ":/" in path[len(prefix):-len(suffix)]:
            parent, name = path[len(prefix):-len(suffix)].split(":/", 1)
            rel = rel_path(parent)
            if rel is None or not os.path.isdir(self.full(rel)):
                return self.error(404, "itemNotFound", "Parent not found")
            if not name or "/" in name or name in (".", ".."):
                return self.error(400, "invalidRequest", "Bad file name")
            sid = secrets.token_urlsafe(16)
            with self.drive.lock:
                self.drive.sessions[sid] = [rel + "/" + name if rel else name, bytearray()]
            return self.reply(200, {"uploadUrl": self.base() + "/upload/" + sid,
                                    "expirationDateTime": time.strftime(
                                        "%Y-%m-%dT%H:%M:%SZ", time.gmtime(time.time() + 3600))})
        self.error(404, "invalidRequest", "Unknown path")

    # PUT / DELETE on an upload session URL (no token: the URL is the credential) -----------
    def session(self):
        parts = urllib.parse.urlsplit(self.path).path.split("/")
        if len(parts) == 3 and parts[1] == "upload":
            with self.drive.lock:
                return parts[2], self.drive.sessions.get(parts[2])
        return None, None

    def do_PUT(self):
        data = self.body()
        sid, sess = self.session()
        if sess is None:
            return self.error(404, "itemNotFound", "Upload session not found")
        try:
            unit, spec = self.headers.get("Content-Range", "").split(" ", 1)
            span, total = spec.split("/")
            start, end = (int(x) for x in span.split("-"))
            total = int(total)
        except ValueError:
            return self.error(400, "invalidRange", "Content-Range is required")
        if unit != "bytes" or start != len(sess[1]) or end - start + 1 != len(data) or end >= total:
            return self.error(416, "invalidRange", "Fragment does not match the next expected range")
        sess[1] += data
        if len(sess[1]) < total:
            return self.reply(202, {"nextExpectedRanges": ["%d-" % len(sess[1])]})
        with open(self.full(sess[0]), "wb") as f:
            f.write(sess[1])
        with self.drive.lock:
            self.drive.sessions.pop(sid, None)
        self.reply(201, self.item(sess[0]))

    def do_DELETE(self):
        self.body()
        sid, _ = self.session()
        if sid is None:
            return self.error(404, "invalidRequest", "Unknown path")
        with self.drive.lock:
            self.drive.sessions.pop(sid, None)
        self.reply(204)


def main():
    ap = argparse.ArgumentParser(description=__doc__)
    ap.add_argument("--port", type=int, default=0)
    ap.add_argument("--store", required=True)
    ap.add_argument("--deny", action="store_true", help="the sign-in answers error=access_denied")
    a = ap.parse_args()
    os.makedirs(a.store, exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", a.port), Handler)
    server.daemon_threads = True
    server.drive = Drive(a.store, a.deny)
    print("port %d" % server.server_address[1])
    print("token %s" % server.drive.token, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
