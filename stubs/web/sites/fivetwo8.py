"""Stand-in for 58同城's paid member (VIP) pages: the login at https://passport.58.com (reached
through the https tunnel) that _58TCVIP_Operation.VerifyLogin reads and posts, with its captcha,
and the member centre vip.58.com where _58TC_Operation posts, lists, refreshes and deletes
listings. Accounts come from data/fivetwo8.json. After a wrong password the login page asks for
the captcha (showvalidcode()) until a login succeeds. The session cookie is set for
passport.58.com alone: the class carries it to vip.58.com itself."""
import random
import struct
import time
import zlib
from server import load_seed, page, redirect, Response

HOSTS = ["passport.58.com", "vip.58.com"]
SEED = load_seed("fivetwo8")
STATE = {"accounts": {a["name"]: a for a in SEED.get("accounts", [])}, "captcha": False,
         "forms": {}, "codes": {}, "sessions": {}, "listings": {}, "next_id": 30000001}
FIELDS = ("cate", "ObjectType", "Title", "xiaoqu", "localArea", "localDiduan", "dizhi", "huxingshi", "huxingting",
          "huxingwei", "area", "Floor", "zonglouceng", "Toward", "FitType", "MinPrice", "Content", "goblianxiren", "Phone")
# 3x5 digits for the captcha image
FONT = ["111101101101111", "010110010010111", "111001111100111", "111001111001111", "101101111001001",
        "111100111001111", "111100111101111", "111001001001001", "111101111101111", "111101111001111"]


def captcha_png(code, scale=6):
    grid = [[255] * (len(code) * 4 + 1) for _ in range(7)]
    for i, ch in enumerate(code):
        for k, bit in enumerate(FONT[int(ch)]):
            if bit == "1":
                grid[1 + k // 3][1 + 4 * i + k % 3] = 0
    raw = b"".join(b"\0" + bytes(v for v in row for _ in range(scale)) for row in grid for _ in range(scale))

    def chunk(tag, data):
        return struct.pack(">I", len(data)) + tag + data + struct.pack(">I", zlib.crc32(tag + data))
    head = struct.pack(">IIBBBBB", len(grid[0]) * scale, len(grid) * scale, 8, 0, 0, 0, 0)
    return b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", head) + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b"")


def script(js):
    return page("<html><body><script type=\"text/javascript\">%s</script></body></html>" % js)


def showerr(reason):
    return script('parent.showerr("%s");' % reason)


def login_page():
    ptk = "%032x" % random.getrandbits(128)
    form = {"isweak": "0", "timesign": str(int(time.time() * 1000)), "cd": str(random.randint(1000, 9999))}
    STATE["forms"][ptk] = form
    hidden = "".join('<input type="hidden" name="%s" value="%s" />' % kv for kv in list(form.items()) + [("ptk", ptk)])
    valid = "<script>showvalidcode();</script>" if STATE["captcha"] else ""
    return page('<html><body><form id="submitForm" method="post" action="/pso/doviplogin">%s'
                '<input name="txtusername" /><input type="password" name="txtpwd" /></form>%s</body></html>'
                % (hidden, valid))


def do_login(req):
    f = req.form()
    form = STATE["forms"].pop(f.get("ptk", ""), None)
    if form is None or any(f.get(k) != v for k, v in form.items()):
        return showerr("页面已过期，请刷新后重新登录")
    if STATE["captcha"] and f.get("validatecode", "") != STATE["codes"].pop(req.cookies.get("vcode"), None):
        return showerr("验证码错误")
    account = STATE["accounts"].get(f.get("txtusername", ""))
    if account is None:
        return showerr("用户名不存在")
    if f.get("p1") != account["password"] or f.get("p2") != account["password"]:
        STATE["captcha"] = True
        return showerr("密码错误")
    STATE["captcha"] = False
    sid = "%032x" % random.getrandbits(128)
    STATE["sessions"][sid] = account["name"]
    home = "http://vip.58.com/index" if account["vip"] else "http://my.58.com/"
    return script('parent.location.href = "%s";' % home).set_cookie("PPU", sid)


def listing_url(item):
    return "http://%s.58.com/%s/%sx.shtml" % (SEED.get("city", "xm"), item["cate"], item["id"])


def own_ids(req, user):
    ids = req.form().get("infoIds", "").split(",")
    return [i for i in ids if STATE["listings"].get(i, {}).get("user") == user]


def post(req, user):
    f = req.form()
    if f.get("cate") not in ("zufang", "ershoufang"):
        return showerr("请选择信息类别")
    for name, reason in (("Title", "请填写标题"), ("MinPrice", "请填写价格"), ("Phone", "请填写联系电话")):
        if not f.get(name):
            return showerr(reason)
    infoid = f.get("infoid", "")
    if infoid:
        if STATE["listings"].get(infoid, {}).get("user") != user:
            return showerr("信息不存在或已删除")
        item = STATE["listings"][infoid]
    else:
        infoid, STATE["next_id"] = str(STATE["next_id"]), STATE["next_id"] + 1
        item = STATE["listings"][infoid] = {"id": infoid, "user": user, "refreshed": None}
    item.update((k, f.get(k, "")) for k in FIELDS)
    item["updated"] = time.strftime("%Y-%m-%d %H:%M:%S")
    return script('parent.location.href = "%s";' % listing_url(item))


def member(req, user):
    mine = [i for i in STATE["listings"].values() if i["user"] == user]
    if req.path in ("/index", "/v2/infolist/"):
        rows = "".join('<tr><td><a href="%s" target="_blank">%s</a></td><td>%s</td><td>%s</td></tr>'
                       % (listing_url(i), i["Title"], i["MinPrice"], i["refreshed"] or "") for i in mine)
        return page("<html><body><p>%s，您好</p><table>%s</table></body></html>" % (user, rows))
    if req.path == "/post/" and req.method == "POST":
        return post(req, user)
    if req.path == "/refreshinfochecked/":
        ids = own_ids(req, user)
        if not ids:
            return showerr("请选择要刷新的信息")
        for i in ids:
            STATE["listings"][i]["refreshed"] = time.strftime("%Y-%m-%d %H:%M:%S")
        return page("成功刷新%d条信息" % len(ids))
    if req.path == "/deleteinfochecked/":
        ids = own_ids(req, user)
        for i in ids:
            del STATE["listings"][i]
        return page("成功删除%d条信息" % len(ids) if ids else "")
    return None


def handle(req):
    if req.host == "passport.58.com":
        if req.path == "/pso/viplogin/":
            return login_page()
        if req.path == "/validatecode":
            sid = req.cookies.get("vcode") or "%032x" % random.getrandbits(128)
            STATE["codes"][sid] = "%04d" % random.randint(0, 9999)
            return Response(captcha_png(STATE["codes"][sid]), ctype="image/png").set_cookie("vcode", sid)
        if req.path == "/pso/doviplogin" and req.method == "POST":
            return do_login(req)
        return None
    user = STATE["sessions"].get(req.cookies.get("PPU"))
    if user is None or not STATE["accounts"][user]["vip"]:
        return redirect("https://passport.58.com/pso/viplogin/")
    return member(req, user)
