"""Stand-in for 淘房 (passport.taofang.com, agent.taofang.com): the agent login, the add and edit
posts _TFW_Operation.PublishHouseRes makes with the photo page, upload and savePhoto, the onshelve
lists and booking (refresh, at most once in 5 minutes a listing) of RefreshHouseRes, and delHouse.
Accounts from data/tfw.json (name -> password); a session is the cookie tf_sid on .taofang.com."""
import hashlib
import itertools
import json
import time
import urllib.parse
from server import load_seed, page, redirect

HOSTS = ["passport.taofang.com", "agent.taofang.com"]
STATE = {"accounts": load_seed("tfw").get("accounts", {}), "sessions": {}, "listings": {}, "photos": {}, "estates": {}}
IDS = itertools.count(1001)
CITY_ID = "606"
LOGIN = "http://passport.taofang.com/agent/login"
FIELDS = ["title", "estatename", "distid", "blockid", "type", "areaValue", "priceValue", "floorValue",
          "totalfloorValue", "bedsValue", "livingsValue", "bathsValue", "decoration", "faceto", "description"]


def moved(url):
    return redirect(url, 'The URL has moved <a href="%s">here</a>' % url)


def login(req):
    form = req.form()
    user = form.get("username", "")
    if user not in STATE["accounts"] or STATE["accounts"][user] != form.get("password"):
        return moved(LOGIN + "?errinfo=" + urllib.parse.quote("用户名或密码错误"))
    sid = hashlib.md5(("%s%s" % (user, next(IDS))).encode()).hexdigest()
    STATE["sessions"][sid] = user
    resp = moved("http://agent.taofang.com/")
    resp.headers.append(("Set-Cookie", "tf_sid=%s; domain=.taofang.com; path=/" % sid))
    return resp


def check(form):
    """The site's own rule: a description of 50 characters at least."""
    if len(form.get("description", "")) < 50:
        return page('<p class="errors actno">房源描述不能少于50个字</p>')
    return None


def save(listing, form):
    listing["fields"] = {k: form.get(k, "") for k in FIELDS}


def owned(req, user, kind=None):
    """The listings named by the ids of the query that the account holds (of that kind)."""
    ids = [v for k, v in urllib.parse.parse_qsl(req.query_string) if k == "ids"]
    return [STATE["listings"][i] for i in ids if i in STATE["listings"]
            and STATE["listings"][i]["account"] == user and kind in (None, STATE["listings"][i]["kind"])]


def handle(req):
    if req.host == "passport.taofang.com":
        return login(req) if req.path == "/agent/login/do" else page("<form>login</form>")
    user = STATE["sessions"].get(req.cookies.get("tf_sid"))
    if user is None:
        return moved(LOGIN)
    parts = req.path.strip("/").split("/")
    kind = parts[0]
    if req.path.endswith("/add") and req.method == "GET":
        return page('<input type="hidden" id="cityId" name="cityId" value="%s" />' % CITY_ID)
    if req.path.endswith("/add"):
        form = req.form()
        failed = check(form)
        if failed:
            return failed
        hid = str(next(IDS))
        estate = STATE["estates"].setdefault(form.get("estatename", ""), str(5001 + len(STATE["estates"])))
        listing = {"id": hid, "account": user, "kind": kind, "status": "draft", "photos": [], "refreshed": None, "estateId": estate}
        save(listing, form)
        STATE["listings"][hid] = listing
        return moved("http://agent.taofang.com/%s/photo/%s?from=add" % (kind, hid))
    listing = STATE["listings"].get(parts[-1])
    if listing is not None and listing["account"] != user:
        listing = None
    if len(parts) == 3 and parts[1] == "edit" and listing:
        form = req.form()
        failed = check(form)
        if failed:
            return failed
        save(listing, form)
        listing["status"] = "onshelve"
        return page('<div class="warm">房源发布成功</div>')
    if len(parts) == 3 and parts[1] == "photo" and listing:
        return page('<form><input type="hidden" name="estateId"\r\n\t\t\t\t\t\t\tvalue="%s" /></form>' % listing["estateId"])
    if req.path == "/upload/photo":
        form = req.form()
        listing = STATE["listings"].get(form.get("houseid"))
        name, data = req.files.get("file", ("", b""))
        digest = hashlib.md5(data).hexdigest()
        if not listing or listing["account"] != user or not data:
            return page('{"error":"upload failed"}')
        if any(p["house"] == listing["id"] and p["md5"] == digest for p in STATE["photos"].values()):
            return page('{"error":"图片不能重复上传"}')
        pid = str(next(IDS))
        STATE["photos"][pid] = {"house": listing["id"], "name": name, "size": len(data), "md5": digest}
        return page(json.dumps({"id": int(pid), "m": "%s/photo/%s_m.jpg" % (form.get("type"), pid)}, separators=(",", ":")))
    if req.path == "/housePhoto/savePhoto":
        form = req.form_list()
        listing = STATE["listings"].get(dict(form).get("houseId"))
        if listing and listing["account"] == user:
            listing["photos"] = [v for k, v in form if k == "innerPhotoIds" and STATE["photos"].get(v, {}).get("house") == listing["id"]]
        return page('{"result":%d}' % (1 if listing else 0))
    if req.path.endswith("/manage/list/onshelve"):
        return page("".join('<li><span class="houseid" style="display:none">(%s)</span>%s</li>' % (l["id"], l["fields"]["title"])
                            for l in STATE["listings"].values()
                            if l["account"] == user and l["kind"] == kind and l["status"] == "onshelve"))
    if req.path.endswith("/manage/booking"):
        listings = owned(req, user, kind)
        now = time.time()
        if any(l["refreshed"] and now - l["refreshed"] < 300 for l in listings):
            return page("刷新失败了，两次刷新之间至少间隔5分钟。")
        for l in listings:
            l["refreshed"] = now
        return page("刷新成功 %d 条" % len(listings))
    if req.path.endswith("/manage/delHouse"):
        listings = owned(req, user, kind)
        for l in listings:
            del STATE["listings"][l["id"]]
        return page("删除成功 %d 条" % len(listings))
    return None
