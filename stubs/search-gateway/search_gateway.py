#!/usr/bin/env python3
"""Stand-in for the outside REST search service ("buscarService") that the SearchEngines classes call.

It answers the paths the module sends (GAFI list, bulletins, tax data, more information, Pack Argentina
SO/DC, the Ecuador packs), checks the Authorization header (base64 of {"username","password"}) against the
user and password it was started with, and looks the records up, by the terms each request carries, in a
JSON data file: {"<service>": [{"when": {<term>: <value>, ...}, "record": {...}}, ...], ...}.
A record answers a request when every term of its "when" equals (case aside) the term of that name sent.

    python3 search_gateway.py --port 8090 --user ldi --password ldi --data sample-data.json
"""
import argparse
import base64
import json
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit


def matches(when, terms):
    lowered = {str(k).lower(): v for k, v in terms.items()}
    return all(str(lowered.get(k.lower(), "")).strip().lower() == str(v).strip().lower() for k, v in when.items())


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.answer(None)

    def do_POST(self):
        self.answer(json.loads(self.rfile.read(int(self.headers.get("Content-Length") or 0)) or b"{}"))

    def answer(self, body):
        try:
            credentials = json.loads(base64.b64decode(self.headers.get("Authorization") or ""))
        except ValueError:
            credentials = {}
        if credentials.get("username") != self.server.user or credentials.get("password") != self.server.password:
            return self.reply(401, {"error": "invalid credentials"})

        url = urlsplit(self.path)
        segments = [s for s in url.path.split("/") if s]
        if len(segments) < 2:
            return self.reply(404, {"error": "unknown path"})
        # POST buscarService/Buscar/{guid} carries the bulletins terms base64-encoded in "body".
        service = "Buscar" if segments[-2] == "Buscar" else segments[-1]
        terms = dict(parse_qsl(url.query))
        if body is not None:
            terms = json.loads(base64.b64decode(body["body"])) if "body" in body else body
        records = [e["record"] for e in self.server.data.get(service, []) if matches(e.get("when", {}), terms)]

        if service == "Buscar":
            return self.reply(200, {"bulletins": records})
        if service == "InformacionFiscalPack":
            return self.reply(200, records[0] if records else "empty")
        if service == "MasInformacionPack":
            return self.reply(200, records[0]) if records else self.reply(404, {"error": "no record"})
        if service in ("AntecedentesPenalesPack", "ProcesosJudicialesPack"):
            return self.reply(200, {"Message": records[0] if records else "", "RecordCount": [{"RecordCount": len(records)}]})
        return self.reply(200, records)

    def reply(self, status, value):
        content = (value if isinstance(value, str) else json.dumps(value)).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(content)))
        self.end_headers()
        self.wfile.write(content)


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8090)
    parser.add_argument("--user", default="ldi")
    parser.add_argument("--password", default="ldi")
    parser.add_argument("--data", required=True)
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.user, server.password = args.user, args.password
    with open(args.data, encoding="utf-8") as data:
        server.data = json.load(data)
    print(f"search gateway on 127.0.0.1:{args.port}", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
