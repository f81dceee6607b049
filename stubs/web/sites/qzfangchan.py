"""Stand-in for 泉州房产在线 (www.qzfangchan.com, GB2312), as QZ_FCZX_Operation uses it: the login
page and its viewstate, the AddRent/AddSell forms (hidden inputs, the script fingerprints set by
script), the MyRents/MySells lists with their dgUsers boxes and the 批量刷新 post.
Accounts from data/qzfangchan.json; sessions, listings and refresh times in STATE."""
import secrets
import time
import zlib
from server import load_seed, page, redirect

HOSTS = ["www.qzfangchan.com"]
ACCOUNTS = load_seed("qzfangchan").get("accounts", {})
STATE = {"sessions": {}, "listings": {}}
KINDS = {"/addrent.aspx": "出租", "/addsell.aspx": "出售", "/myrents.aspx": "出租", "/mysells.aspx": "出售"}
SCRIPTS = ["MagicAjax/core.js", "js/house.js"]
FINGERPRINTS = ";".join("%x" % zlib.crc32(s.encode()) for s in SCRIPTS)


def viewstate(path):
    return "dDw%x" % zlib.crc32(path.encode())


def form_page(path, inner, script=""):
    return page('<html><body><form name="form1" method="post" action="%s" id="form1">'
                '<input type="hidden" name="__VIEWSTATE" value="%s" />%s</form>%s</body></html>'
                % (path.lstrip("/"), viewstate(path.lower()), inner, script), "gb2312")


def handle(req):
    path = req.path.lower()
    form = req.form("gb2312") if req.method == "POST" else {}
    if path == "/userlogin.aspx":
        if req.method == "POST" and form.get("__VIEWSTATE") == viewstate(path) \
                and ACCOUNTS.get(form.get("tbacc")) == form.get("tbpwd"):
            sid = secrets.token_hex(8)
            STATE["sessions"][sid] = form["tbacc"]
            return page("<script>alert('登录成功');location.href='UserCenter.aspx';</script>", "gb2312").set_cookie("qzfc", sid)
        alert = "<script>alert('用户名或密码错误');</script>" if req.method == "POST" else ""
        return form_page(req.path, '<input name="tbacc" /><input name="tbpwd" type="password" />', alert)
    user = STATE["sessions"].get(req.cookies.get("qzfc"))
    if path not in KINDS:
        return None
    if user is None:
        return redirect("http://www.qzfangchan.com/userlogin.aspx")
    kind = KINDS[path]
    if path.startswith("/add"):
        tip = ""
        if req.method == "POST":
            if form.get("__VIEWSTATE") != viewstate(path) or form.get("__MAGICAJAX_SCRIPT_FINGERPRINTS") != FINGERPRINTS:
                tip = "页面已过期，请刷新后重新提交"
            elif not form.get("tbtitle") or not form.get("tbprice"):
                tip = "请填写标题和价格"
            else:
                STATE["listings"][str(len(STATE["listings"]) + 1)] = {"user": user, "kind": kind, "title": form["tbtitle"],
                                                                     "fields": form, "refreshed": None}
                return page("<script>alert('信息发布成功');location.href='UserCenter.aspx';</script>", "gb2312")
        script = "".join('<script src="%s"></script>' % s for s in SCRIPTS) + \
            '<script>document.form1["__MAGICAJAX_SCRIPT_FINGERPRINTS"].value="%s";</script>' % FINGERPRINTS
        return form_page(req.path, '<input type="hidden" name="__MAGICAJAX_SCRIPT_FINGERPRINTS" value="" />'
                         '<table><tr><td class="msgtip">%s</td></tr></table><input name="tbtitle" />'
                         '<input type="submit" name="btnOK" onclick=\'return confirm("您确定提交房源吗？")\' />' % tip, script)
    mine = [l for l in STATE["listings"].values() if l["user"] == user and l["kind"] == kind]
    if req.method == "POST" and form.get("Button1") == "批量刷新选中的房源":
        for i, listing in enumerate(mine):
            if form.get("dgUsers$ctl%02d$chkSelect" % (i + 2)) == "on":
                listing["refreshed"] = time.strftime("%Y-%m-%d %H:%M:%S")
    rows = "".join('<tr><td><input id="dgUsers_ctl%02d_chkSelect" type="checkbox" name="dgUsers$ctl%02d$chkSelect" /></td>'
                   '<td>%s</td><td>%s</td></tr>' % (i + 2, i + 2, l["title"], l["refreshed"] or "") for i, l in enumerate(mine))
    return form_page(req.path, '<table id="dgUsers">%s</table><input id="chkSelectAll" type="checkbox" name="chkSelectAll" />'
                     '<input type="submit" name="Button1" value="批量刷新选中的房源" />' % rows)
