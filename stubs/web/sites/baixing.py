"""Stand-in for 百姓网 (<city>.baixing.com, www.baixing.com): the category lists that
_BXW_Operation.ExtractHouseRes reads and the listing page its phone check reads; the login
(auth/denglu), the picture upload (image_upload), the fabu page with its loadTimer script, postToken,
timestamp and hidden inputs, and the post to fabu/post that _BXW_Operation.PublishHouseRes makes.
Accounts (name -> password) from data/baixing.json."""
import datetime
import random
import time
import uuid
from server import load_seed, page, redirect, Response

HOSTS = ["*.baixing.com", "baixing.com"]
LISTINGS = load_seed("baixing").get("listings", [])
ACCOUNTS = load_seed("baixing").get("accounts", {})
STATE = {"sessions": {}, "alerts": {}, "images": {}, "forms": {}, "listings": []}
SITE = "http://www.baixing.com"


def list_page(req, category):
    today = datetime.date.today().strftime("%Y-%m-%d")
    items = []
    for item in LISTINGS:
        if item["category"] != category:
            continue
        url = "http://%s/%s/a%s.html" % (req.host, category, item["id"])
        items.append("<li aid=%s><div class='list-item list-content'><a target='_blank' href='%s'>%s</a></div>"
                     "<p class='list-content-des'>%s</p><p class='list-content-meta'><span class='red'>%s</span>"
                     "%s</p><time>%s</time></li>"
                     % (item["id"], url, item["title"], item["rooms"], item["price"], item["village"], today))
    return page("<html><body><ul>%s</ul></body></html>" % "".join(items))


def listing_page(item):
    phone = item["phone"]
    return page('<html><body><h1>%s</h1><strong class="typo-h2 viewad-contact">%s****</strong>'
                '<button data-contact="%s">查看电话</button></body></html>' % (item["title"], phone[:7], phone[7:]))


def moved(url):
    """The redirect the site answers, its body the link alone."""
    return redirect(url, '<a href="%s">%s</a>' % (url, url))


def login(req):
    form = req.form()
    if ACCOUNTS.get(form.get("identity")) != form.get("password"):
        return page('<div class="errMsg">登录失败，密码错误或用户名不存在</div>')
    sid = uuid.uuid4().hex
    STATE["sessions"][sid] = form.get("identity")
    return moved(form.get("redirect") or "/").set_cookie("__u", sid)


def upload(user, req):
    req.form()
    if "file" not in req.files:
        return page('{"error":"没有图片"}')
    name, data = req.files["file"]
    url = "http://img.baixing.net/%s.jpg" % uuid.uuid4().hex[:16]
    STATE["images"][url] = {"user": user, "name": name, "size": len(data)}
    return Response(('{"url":"%s"}' % url).encode(), ctype="application/json; charset=utf-8")


def fabu(sid, req):
    query = req.query()
    if query.get("adSave") == "1":
        return page('<p class="alert-description">%s</p>' % STATE["alerts"].pop(sid, ""))
    token, a, b, c = uuid.uuid4().hex, random.randint(2, 9), random.randint(2, 9), random.randint(1, 99)
    form = {"sid": sid, "category": query.get("category", ""), "city": query.get("city", ""),
            "timestamp": str(int(time.time())), "loadTimer": str(a * b + c)}
    STATE["forms"][token] = form
    return page('<html><head><script>___=%d*%d+%d;</script></head><body><form method="post" action="/fabu/post/">'
                '<input type="hidden" name="category" value="%s" /><input type="hidden" name="src" value="header" />'
                '<input type="hidden" name="postToken" value="%s" /><input type="hidden" name="timestamp" value="%s" />'
                '<input type="hidden" name="city" value="%s" /><input name="title" /></form></body></html>'
                % (a, b, c, form["category"], token, form["timestamp"], form["city"]))


def post(sid, user, req):
    fields = {}
    for k, v in req.form_list():
        if k.endswith("[]"):
            fields.setdefault(k, []).append(v)
        else:
            fields[k] = v
    form = STATE["forms"].pop(fields.get("postToken"), None)
    checks = ("category", "city", "timestamp", "loadTimer")
    if not form or form["sid"] != sid or any(fields.get(k) != form[k] for k in checks):
        return page("<p>错误信息：提交验证未通过 (BA10801)</p>")
    for item in STATE["listings"]:
        if (item["user"], item["category"], item["fields"].get("title")) == (user, form["category"], fields.get("title")):
            STATE["alerts"][sid] = "只能添加有效信息 ( BA10803 ，您发重复帖了。感谢您对百姓网的支持。"
            return moved("%s/fabu/?category=%s&adSave=1" % (SITE, form["category"]))
    pictures = [dict(STATE["images"][u], url=u) for u in fields.pop("image[]", [])
                if STATE["images"].get(u, {}).get("user") == user]
    for k in ("postToken", "timestamp", "loadTimer", "src"):
        fields.pop(k, None)
    ad = 2000000001 + len(STATE["listings"])
    url = "%s/%s/%d.html" % (SITE, form["category"], ad)
    STATE["listings"].append({"id": str(ad), "user": user, "category": form["category"], "url": url,
                              "fields": fields, "pictures": pictures})
    return moved(url + "?postSuccess=1")


def handle(req):
    parts = req.path.strip("/").split("/")
    if req.host == "www.baixing.com" and parts[0] in ("auth", "image_upload", "fabu", "pages"):
        sid = req.cookies.get("__u")
        user = STATE["sessions"].get(sid)
        if parts[0] == "auth":
            return login(req)
        if not user:
            return moved(SITE + "/auth/denglu/")
        if parts[0] == "image_upload":
            return upload(user, req)
        if parts[0] == "pages":
            return page("<html></html>")
        return post(sid, user, req) if parts[1:] == ["post"] else fabu(sid, req)
    if len(parts) == 2 and parts[1] == "m33660":
        return list_page(req, parts[0])
    if len(parts) == 2 and parts[1].startswith("a") and parts[1].endswith(".html"):
        for item in LISTINGS:
            if item["id"] == parts[1][1:-5]:
                return listing_page(item)
    return None
