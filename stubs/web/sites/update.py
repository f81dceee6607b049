"""Stand-in for the update services the updater (MELVITIA.Update.exe) calls: SMSManage.GetAppUpdate
(files with their bytes; the SMS methods on the same path are sms.py's) and UpdateService.GetUpdate /
ExitsUpdate (files with the URL to download each from), and those downloads (/updates/...).
Packages: data/updates/<AppName>/<VersionNo>/<files, laid out as in the application folder>; beside
each version folder an optional <VersionNo>.json: {"Describe": text, "Folder": prefix of the paths}.
UPDATES_DIR in the environment names another packages folder."""
import json
import os
import urllib.parse
from server import HERE, Response, dataset_xml, soap_call, soap_reply

PATHS = ["/SMSManage.asmx", "/UpdateService.asmx", "/updates/"]
ROOT = os.path.abspath(os.environ.get("UPDATES_DIR") or os.path.join(HERE, "data", "updates"))
UPDATE_NS = "http://soldevio.com/update"


def newer_files(app, version):
    """[(version, path in the application folder, path under ROOT, description)], oldest first."""
    found, folder = [], os.path.join(ROOT, app)
    names = [n for n in os.listdir(folder) if os.path.isdir(os.path.join(folder, n))] if os.path.isdir(folder) else []
    for name in sorted(names, key=float):
        if float(name) <= float(version or 0):
            continue
        meta_file = os.path.join(folder, name + ".json")
        meta = json.load(open(meta_file, encoding="utf-8")) if os.path.exists(meta_file) else {}
        for base, _, files in sorted(os.walk(os.path.join(folder, name))):
            for f in sorted(files):
                rel = os.path.relpath(os.path.join(base, f), ROOT).replace(os.sep, "/")
                target = meta.get("Folder", "") + rel.split("/", 2)[2]
                found.append((name, target, rel, meta.get("Describe", "")))
    return found


def handle(req):
    if req.path.lower().startswith("/updates/"):
        path = os.path.normpath(os.path.join(ROOT, urllib.parse.unquote(req.path[len("/updates/"):])))
        if not path.startswith(ROOT + os.sep) or not os.path.isfile(path):
            return None
        return Response(open(path, "rb").read(), ctype="application/octet-stream")
    if req.method != "POST":
        return None
    method, args = soap_call(req)
    files = newer_files(args.get("appName", ""), args.get("versionNo"))
    if method == "GetAppUpdate":
        rows = [{"FilePath": t, "Content": open(os.path.join(ROOT, rel), "rb").read(), "VersionNo": v}
                for v, t, rel, _ in files]
        return soap_reply(method, dataset_xml({"Table": rows}, diffgram=True))
    if method == "GetUpdate":
        url = "http://%s/updates/" % req.headers.get("Host")
        rows = [{"VersionNo": v, "TargetFilePath": t, "SourceFilePath": urllib.parse.quote(rel),
                 "DownloadUrl": url, "Describe": d} for v, t, rel, d in files]
        return soap_reply(method, dataset_xml({"Table": rows}, diffgram=True), UPDATE_NS)
    if method == "ExitsUpdate":
        return soap_reply(method, "true" if files else "false", UPDATE_NS)
    return None
