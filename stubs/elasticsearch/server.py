#!/usr/bin/env python3
"""Stand-in for an Elasticsearch 7.17 cluster, for the NEST 7.17.5 client of the LDI module.

Keeps in memory the documents indexed into it (index and bulk APIs) and answers _search and
_count over them: bool (filter/must/should), match, multi_match, term, terms, exists, match_all;
sort, from/size, _source includes, terms aggregations.
Usage: python3 server.py [port]   (port from the argument, else $ES_PORT, else 9200)
"""
import json
import os
import re
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse

indices = {}  # index name -> {id: source}
lock = threading.Lock()
next_id = [0]


def tokens(value):
    return re.findall(r"\w+", str(value).lower())


def values(doc, field):
    """The values of a field (dotted path, ".keyword" sub-field), lists flattened."""
    if field.endswith(".keyword"):
        field = field[:-8]
    found = [doc]
    for part in field.split("."):
        found = [v.get(part) for v in found if isinstance(v, dict)]
        found = [x for v in found for x in (v if isinstance(v, list) else [v]) if x is not None]
    return found


def field_names(doc, prefix=""):
    for key, value in doc.items():
        if isinstance(value, dict):
            yield from field_names(value, prefix + key + ".")
        else:
            yield prefix + key


def same(a, b):
    return str(a).lower() == str(b).lower() if isinstance(a, str) or isinstance(b, str) else a == b


def match_text(doc, field, spec):
    if not isinstance(spec, dict):
        spec = {"query": spec}
    wanted = tokens(spec.get("query", ""))
    fields = list(field_names(doc)) if field in ("*", "_all") else [field]
    for f in fields:
        for value in values(doc, f):
            have = tokens(value)
            if wanted:
                common = sum(1 for t in wanted if t in have)
                if common == len(wanted) or (common and str(spec.get("operator", "or")).lower() == "or"):
                    return common / len(wanted)
    return 0.0


def score(query, doc_id, doc):
    """The score of the document for the query, None when it does not match."""
    if not query:
        return 1.0
    kind, body = next(iter(query.items()))
    if kind == "match_all":
        return 1.0
    if kind == "bool":
        def clauses(name):
            part = body.get(name, [])
            return part if isinstance(part, list) else [part]
        total = 0.0
        for clause in clauses("must") + clauses("filter"):
            s = score(clause, doc_id, doc)
            if s is None:
                return None
            total += s if clause in clauses("must") else 0.0
        should = [s for s in (score(c, doc_id, doc) for c in clauses("should")) if s is not None]
        minimum = body.get("minimum_should_match",
                           1 if clauses("should") and not clauses("must") and not clauses("filter") else 0)
        if len(should) < int(minimum):
            return None
        return total + sum(should) or 1.0
    if kind == "exists":
        return 1.0 if values(doc, body["field"]) else None
    if kind == "multi_match":
        s = max([match_text(doc, f.split("^")[0], body) for f in body.get("fields", ["*"])] or [0.0])
        return s or None
    field, spec = next(iter(body.items()))
    if kind == "match":
        return match_text(doc, field, spec) or None
    if kind == "term":
        wanted = spec.get("value") if isinstance(spec, dict) else spec
        return 1.0 if any(same(v, wanted) for v in values(doc, field)) else None
    if kind == "terms":
        return 1.0 if any(same(v, w) for v in values(doc, field) for w in spec) else None
    raise ValueError("query not supported by the stand-in: " + kind)


def source_filter(doc, spec):
    if spec is None or spec is True:
        return doc
    if spec is False:
        return None
    if isinstance(spec, (str, list)):
        spec = {"includes": spec}
    includes = spec.get("includes") or spec.get("include") or []
    includes = [includes] if isinstance(includes, str) else includes
    return {k: v for k, v in doc.items()
            if not includes or any(k == i or k.startswith(i + ".") or i.startswith(k + ".") for i in includes)}


def sort_key(value):
    return (0, value) if isinstance(value, (int, float)) else (1, str(value).lower())


def search(index_names, body, count_only=False):
    with lock:
        names = [n for n in indices if not index_names or n in index_names]
        docs = [(n, i, d) for n in names for i, d in indices[n].items()]
    query = body.get("query")
    hits = []
    for name, doc_id, doc in docs:
        s = score(query, doc_id, doc)
        if s is not None:
            hits.append({"_index": name, "_type": "_doc", "_id": doc_id, "_score": s, "_source": doc})
    if count_only:
        return {"count": len(hits), "_shards": {"total": 1, "successful": 1, "skipped": 0, "failed": 0}}
    sorts = body.get("sort") or [{"_score": {"order": "desc"}}]
    for spec in reversed(sorts if isinstance(sorts, list) else [sorts]):
        field, order = (spec, "asc") if isinstance(spec, str) else next(iter(spec.items()))
        order = order.get("order", "asc") if isinstance(order, dict) else order
        if field == "_score":
            hits.sort(key=lambda h: h["_score"], reverse=order == "desc")
        else:
            present = [h for h in hits if values(h["_source"], field)]
            missing = [h for h in hits if not values(h["_source"], field)]
            present.sort(key=lambda h: sort_key(values(h["_source"], field)[0]), reverse=order == "desc")
            hits = present + missing
    aggregations = {}
    for agg_name, agg in (body.get("aggs") or body.get("aggregations") or {}).items():
        terms = agg.get("terms")
        if terms is None:
            raise ValueError("aggregation not supported by the stand-in: " + ",".join(agg))
        buckets = {}
        for h in hits:
            for v in set(map(str, values(h["_source"], terms["field"]))):
                buckets[v] = buckets.get(v, 0) + 1
        ordered = sorted(buckets.items(), key=lambda kv: (-kv[1], kv[0]))[:terms.get("size", 10)]
        aggregations[agg_name] = {"doc_count_error_upper_bound": 0, "sum_other_doc_count": 0,
                                  "buckets": [{"key": k, "doc_count": c} for k, c in ordered]}
    start, size = int(body.get("from", 0)), int(body.get("size", 10))
    page = []
    for h in hits[start:start + size]:
        h = dict(h, _source=source_filter(h["_source"], body.get("_source")))
        if h["_source"] is None:
            del h["_source"]
        page.append(h)
    answer = {"took": 1, "timed_out": False,
              "_shards": {"total": 1, "successful": 1, "skipped": 0, "failed": 0},
              "hits": {"total": {"value": len(hits), "relation": "eq"},
                       "max_score": max([h["_score"] for h in hits] or [None], key=lambda x: x or 0),
                       "hits": page}}
    if aggregations:
        answer["aggregations"] = aggregations
    return answer


def put(index, doc_id, doc):
    with lock:
        if doc_id is None:
            next_id[0] += 1
            doc_id = "auto-%d" % next_id[0]
        created = doc_id not in indices.setdefault(index, {})
        indices[index][doc_id] = doc
    return {"_index": index, "_type": "_doc", "_id": doc_id, "_version": 1,
            "result": "created" if created else "updated", "_shards": {"total": 1, "successful": 1, "failed": 0}}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=UTF-8")
        self.send_header("X-elastic-product", "Elasticsearch")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(data)

    def body(self):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            data = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0], 16)
                data += self.rfile.read(size)
                self.rfile.readline()
                if size == 0:
                    return data.decode("utf-8")
        length = int(self.headers.get("Content-Length") or 0)
        return self.rfile.read(length).decode("utf-8") if length else ""

    def handle_any(self):
        url = urlparse(self.path)
        parts = [p for p in url.path.split("/") if p]
        method = self.command
        try:
            text = self.body()
            if not parts:
                return self.answer(200, {"name": "stand-in", "cluster_name": "ldi-stand-in",
                                         "version": {"number": "7.17.0", "build_flavor": "default"},
                                         "tagline": "You Know, for Search"})
            if parts[-1] == "_refresh":
                # Documents are searchable as soon as they are stored: a refresh has nothing to do.
                return self.answer(200, {"_shards": {"total": 1, "successful": 1, "failed": 0}})
            if parts[-1] == "_bulk":
                return self.answer(200, self.bulk(parts[0] if len(parts) > 1 else None, text))
            if parts[-1] in ("_search", "_count"):
                names = [] if len(parts) == 1 or parts[0] in ("_all", "*") else parts[0].split(",")
                body = json.loads(text) if text.strip() else {}
                return self.answer(200, search(names, body, parts[-1] == "_count"))
            if len(parts) >= 2 and parts[1] in ("_doc", "_create") and method in ("PUT", "POST"):
                return self.answer(201, put(parts[0], parts[2] if len(parts) > 2 else None, json.loads(text)))
            return self.answer(400, {"error": {"type": "illegal_argument_exception",
                                               "reason": "not supported by the stand-in: %s %s" % (method, url.path)},
                                     "status": 400})
        except (ValueError, KeyError, TypeError, AttributeError) as e:
            return self.answer(400, {"error": {"type": "parsing_exception", "reason": str(e)}, "status": 400})

    def bulk(self, index, text):
        lines = [json.loads(l) for l in text.splitlines() if l.strip()]
        items, i = [], 0
        while i < len(lines):
            action, meta = next(iter(lines[i].items()))
            target, doc_id = meta.get("_index", index), meta.get("_id")
            result = put(target, doc_id, lines[i + 1])
            items.append({action: dict(result, status=201)})
            i += 2
        return {"took": 1, "errors": False, "items": items}

    do_GET = do_POST = do_PUT = do_HEAD = handle_any

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1] if len(sys.argv) > 1 else os.environ.get("ES_PORT", "9200"))
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("Elasticsearch stand-in on http://127.0.0.1:%d" % port, flush=True)
    server.serve_forever()
