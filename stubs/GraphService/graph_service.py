#!/usr/bin/env python3
"""Stand-in for the Facebook Graph API photo endpoints used by 001_FacebookUploader.

POST /v2.9/me/photos   multipart upload (the file part is taken whatever its field name);
                       stores <store>/<id>/<filename> and <store>/<id>/photo.json, answers {"id": ...}
GET  /v2.9/<id>        answers the requested fields (?fields=link,name,...) of a stored photo
GET  /photos/<id>      the stored bytes (the photo's "link")
Every /v2.9 request needs access_token=<token given at start>, else 400 OAuthException.

Usage: graph_service.py --port 0 --token TOKEN --store DIR [--delay SECONDS]
Binds 127.0.0.1 only; prints "PORT <n>" once listening.
"""
import argparse
import email.parser
import email.policy
import json
import os
import threading
import time
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

photos = {}
lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body, ctype="application/json"):
        data = body if isinstance(body, bytes) else json.dumps(body).encode()
        try:
            self.send_response(status)
            self.send_header("Content-Type", ctype)
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)
        except OSError:
            pass  # the client went away (cancelled upload)

    def error(self, status, message, code):
        self.reply(status, {"error": {"message": message, "type": "OAuthException", "code": code}})

    def authorised(self, query, form=None):
        token = query.get("access_token", [None])[0] or (form or {}).get("access_token")
        if token != self.server.token:
            self.error(400, "Invalid OAuth access token.", 190)
            return False
        return True

    def do_POST(self):
        url = urlsplit(self.path)
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if url.path != "/v2.9/me/photos":
            return self.error(404, "Unknown path", 803)
        msg = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
            b"Content-Type: " + self.headers.get("Content-Type", "").encode() + b"\r\n\r\n" + body)
        form, upload = {}, None
        for part in msg.iter_parts() if msg.is_multipart() else []:
            field = part.get_param("name", header="content-disposition")
            data = part.get_payload(decode=True)
            if part.get_filename() is not None:
                upload = (field, part.get_filename(), part.get_content_type(), data)
            else:
                form[field] = data.decode("utf-8")
        if not self.authorised(parse_qs(url.query), form):
            return
        if upload is None:
            return self.error(400, "(#324) Requires upload file", 324)
        time.sleep(self.server.delay)
        photo_id = uuid.uuid4().hex[:16]
        field, filename, ctype, data = upload
        meta = {"id": photo_id, "name": form.get("name"), "privacy": form.get("privacy"),
                "field": field, "filename": filename, "content_type": ctype}
        folder = os.path.join(self.server.store, photo_id)
        os.makedirs(folder)
        with open(os.path.join(folder, os.path.basename(filename)), "wb") as f:
            f.write(data)
        with open(os.path.join(folder, "photo.json"), "w", encoding="utf-8") as f:
            json.dump(meta, f, ensure_ascii=False)
        with lock:
            photos[photo_id] = (meta, data)
        self.reply(200, {"id": photo_id, "post_id": "me_" + photo_id})

    def do_GET(self):
        url = urlsplit(self.path)
        query = parse_qs(url.query)
        parts = url.path.strip("/").split("/")
        with lock:
            photo = photos.get(parts[-1]) if len(parts) == 2 else None
        if parts[0] == "photos" and photo:
            return self.reply(200, photo[1], photo[0]["content_type"])
        if parts[0] != "v2.9":
            return self.error(404, "Unknown path", 803)
        if not self.authorised(query):
            return
        if not photo:
            return self.error(404, "Unsupported get request.", 100)
        host, port = self.server.server_address[:2]
        values = dict(photo[0], link="http://%s:%d/photos/%s" % (host, port, photo[0]["id"]))
        fields = ",".join(query.get("fields", ["id"])).split(",")
        self.reply(200, {k: values[k] for k in ["id"] + fields if k in values})


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=0)
    ap.add_argument("--token", required=True)
    ap.add_argument("--store", required=True)
    ap.add_argument("--delay", type=float, default=0)
    args = ap.parse_args()
    os.makedirs(args.store, exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.token, server.store, server.delay = args.token, args.store, args.delay
    print("PORT %d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
