"""Stand-in for 猎房网 (<city>rent.letfind.com.cn, <city>sale.letfind.com.cn): the rent and sale
lists that _LFW_Operation.ExtractHouseRes reads and the listing page its phone check reads.
The member side (GB2312): the login page (www) and post (user), whose answer carries the single
sign-on script that opens the session of my and upload (cookie LetfindMy on .letfind.com.cn); the
picture upload (upload), post.asp, save.asp, the lists and refresh.asp (my; REFRESHES_A_DAY
refreshes a day an account). Accounts from data/letfind.json (name -> password)."""
import datetime
import itertools
import json
from server import load_seed, page, redirect

HOSTS = ["*.letfind.com.cn"]
SEED = load_seed("letfind")
LISTINGS = SEED.get("listings", [])
REFRESHES_A_DAY = 4
STATE = {"accounts": SEED.get("accounts", {}), "tickets": {}, "sessions": {}, "uploads": {}, "listings": {}, "refreshes": {}}
IDS = itertools.count(1)
FIELDS = ["Name", "Build", "Area", "Address", "Use", "Room", "Hall", "Washroom", "Acreage", "Price", "Pay",
          "Contact", "Note", "Lay", "AllLay", "Face", "Struct", "Time", "Fix", "type"]


def gb(text):
    return page(text, "gb2312")


def sign_on(req):
    if req.path == "/user/login.asp":
        return gb('<form action="http://user.letfind.com.cn/login.asp" method="post"><input name="Account" />'
                  '<input type="password" name="Password" /><input type="checkbox" value="30" name="CookieTime" /></form>')
    if req.path != "/login.asp":
        return None
    form = req.form("gb2312")
    user = form.get("Account", "")
    if user not in STATE["accounts"] or STATE["accounts"][user] != form.get("Password"):
        return gb("<script>alert('账号或密码错误！');history.back();</script>")
    ticket = "T%d" % next(IDS)
    STATE["tickets"][ticket] = user
    return gb('<script type="text/javascript" src="http://my.letfind.com.cn/user/sso.asp?ticket=%s"></script>'
              '<meta http-equiv="refresh" content="0;url=%s" />' % (ticket, req.query().get("url", "")))


def member(req, user):
    query = req.query()
    if req.path == "/extend/upload.asp":
        req.form("gb2312")
        name, data = req.files.get("Filedata", ("", b""))
        path = "/UploadFiles/House/%d.jpg" % next(IDS)
        STATE["uploads"][path] = {"account": user, "name": name, "size": len(data)}
        return gb(json.dumps({"err": "", "file": path}, separators=(",", ":")).replace("/", "\\/"))
    if req.path == "/house/post.asp":
        return gb('<form action="save.asp?pt=6" method="post"><input id="Name" name="Name" /></form>')
    if req.path == "/house/save.asp":
        pairs = req.form_list("gb2312")
        form = dict(pairs)
        if not form.get("Name"):
            return gb("<script>alert('请填写房源标题！');history.back();</script>")
        lid = str(next(IDS))
        STATE["listings"][lid] = {"id": lid, "account": user, "refreshed": None, "fields": {k: form.get(k, "") for k in FIELDS},
                                  "pictures": [STATE["uploads"][v] for k, v in pairs if k == "UploadFiles" and v in STATE["uploads"]]}
        return gb("<script>alert('添加房源成功！');location.href='list.asp?type=%s';</script>" % form.get("type"))
    mine = [l for l in STATE["listings"].values() if l["account"] == user and l["fields"]["type"] == query.get("type")]
    if req.path == "/house/list.asp":
        return gb("<table>%s</table>" % "".join('<tr><td>%s</td><td><a href="refresh.asp?id=%s&type=%s">刷新</a></td></tr>'
                                                 % (l["fields"]["Name"], l["id"], query.get("type")) for l in mine))
    if req.path == "/house/refresh.asp":
        key = "%s %s" % (user, datetime.date.today())
        listing = [l for l in mine if l["id"] == query.get("id")]
        if STATE["refreshes"].get(key, 0) >= REFRESHES_A_DAY:
            return gb(json.dumps({"msg": "今日刷新条数已满，更新终止"}))
        for l in listing:
            STATE["refreshes"][key] = STATE["refreshes"].get(key, 0) + 1
            l["refreshed"] = datetime.datetime.now().isoformat()
        return gb(json.dumps({"msg": "更新成功" if listing else "房源不存在"}))
    return None


def handle(req):
    if req.host in ("www.letfind.com.cn", "user.letfind.com.cn"):
        return sign_on(req)
    if req.host in ("my.letfind.com.cn", "upload.letfind.com.cn"):
        if req.path == "/user/sso.asp" and req.query().get("ticket") in STATE["tickets"]:
            sid = "S%d" % next(IDS)
            STATE["sessions"][sid] = STATE["tickets"].pop(req.query()["ticket"])
            return page("", headers=[("Set-Cookie", "LetfindMy=%s; domain=.letfind.com.cn; path=/" % sid)])
        user = STATE["sessions"].get(req.cookies.get("LetfindMy"))
        return member(req, user) if user else redirect("http://www.letfind.com.cn/user/login.asp")
    kind = "出租" if "rent." in req.host else "出售"
    if req.path == "/fy3.html":
        rooms = '<p id="prop_detail_qt_prop_1">%s 阳台 %s</p>' if kind == "出租" else "<p>%s 阳台 %s</p>"
        items = ['<li><a title="点击查看详情" href="/fy/%s.html"><img /></a><a target="_blank" title="%s" href="/fy/%s.html">'
                 '%s</a><address>%s</address><span class="price"><strong>%s</strong></span>%s</li>'
                 % (i["id"], i["title"], i["id"], i["title"], i["address"], i["price"], rooms % (i["rooms"], i["balcony"]))
                 for i in LISTINGS if i["kind"] == kind]
        return page("<html><body><ul>%s</ul></body></html>" % "".join(items))
    for item in LISTINGS:
        if req.path == "/fy/%s.html" % item["id"]:
            return page('<html><body><b class="h_tel">%s</b></body></html>' % item["phone"])
    return None
