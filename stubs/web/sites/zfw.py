"""Stand-in for 置房网's agent back office (mmt.111zf.com) as _ZFW_Operation uses it: the entry page
and the Ajax login, the four publish forms (ASP.NET postbacks with one picture) and the four listing
tables with their 一键刷新 postback. Accounts (name -> password) from data/zfw.json."""
import hashlib
import time
import uuid
from server import load_seed, page, redirect

HOSTS = ["mmt.111zf.com"]
ACCOUNTS = load_seed("zfw").get("accounts", {})
STATE = {"sessions": {}, "listings": []}
PAGE_SIZE = 10
FORMS = {"zj_sale_pub.aspx": "zj_sale", "zj_lend_pub.aspx": "zj_lend",
         "zj_sy_sale_pub.aspx": "zj_sy_sale", "zj_sy_lend_pub.aspx": "zj_sy_lend"}
TABLES = {"zj_h_sale.aspx": "", "zj_h_lend.aspx": "", "zj_sy_list.aspx": "zj_sy"}
REQUIRED = ["行政区", "详细地址", "建筑面积"]
ENTRY = "http://mmt.111zf.com/mmt/default.aspx"


def postback_fields(sid, name):
    """__VIEWSTATE and __EVENTVALIDATION of one page for one session."""
    key = hashlib.md5((sid + "|" + name).encode()).hexdigest()
    return "/wE" + key, key[::-1]


def hidden(sid, name):
    vs, ev = postback_fields(sid, name)
    return ('<input type="hidden" name="__VIEWSTATE" id="__VIEWSTATE" value="%s" />'
            '<input type="hidden" name="__EVENTVALIDATION" id="__EVENTVALIDATION" value="%s" />' % (vs, ev))


def valid_postback(form, sid, name):
    return (form.get("__VIEWSTATE"), form.get("__EVENTVALIDATION")) == postback_fields(sid, name)


def alert(text):
    return page("<script>alert('%s');history.back();</script>" % text)


def publish(req, sid, user, name):
    if req.method != "POST":
        return page('<html><body><form method="post" enctype="multipart/form-data">%s'
                    '<input name="房源标题" /><input type="file" name="File1" /></form></body></html>' % hidden(sid, name))
    form = req.form()
    if not valid_postback(form, sid, name):
        return page("<h2>Invalid postback or callback argument.</h2>", status=500)
    if not req.files:
        return alert("请上传房源图片")
    for field in REQUIRED:
        if not form.get(field):
            return alert("请填写" + field)
    fields = dict((k, v) for k, v in form.items() if k and not k.startswith("__"))
    table = FORMS[name]
    for item in STATE["listings"]:
        if (item["user"], item["table"], item["fields"]) == (user, table, fields):
            return alert("该房源已发布，请不要重复添加！")
    part, (filename, data) = list(req.files.items())[0]
    STATE["listings"].append({"id": 5001 + len(STATE["listings"]), "user": user, "table": table, "fields": fields,
                              "picture": {"part": part, "name": filename, "size": len(data)},
                              "published": time.strftime("%Y-%m-%d %H:%M:%S"), "refreshed": None})
    return page("<script>alert('发布成功！');location.href='zj_h_sale.aspx?zj_type=zj_sale';</script>")


def listing_table(req, sid, user, name):
    zj_type = req.query().get("zj_type", "")
    table = TABLES[name] + zj_type[2:] if TABLES[name] else zj_type
    key = name + "?" + zj_type
    rows = [i for i in STATE["listings"] if i["user"] == user and i["table"] == table]
    if req.method == "POST":
        form = req.form()
        if not valid_postback(form, sid, key):
            return page("<h2>Invalid postback or callback argument.</h2>", status=500)
        if form.get("Button2") == "一键刷新":
            ids = [v for k, v in req.form_list() if k == "auction_id"]
            for item in rows:
                if str(item["id"]) in ids:
                    item["refreshed"] = time.strftime("%Y-%m-%d %H:%M:%S")
    pages = max(1, (len(rows) + PAGE_SIZE - 1) // PAGE_SIZE)
    current = min(max(int(req.query().get("Page") or 1), 1), pages)
    lines = ['<tr><td><input type="checkbox" name="auction_id" id="ckbDel" value=%d /></td><td>%s</td><td>%s</td></tr>'
             % (i["id"], i["fields"].get("房源标题") or i["fields"].get("楼盘名称"), i["refreshed"] or "")
             for i in rows[(current - 1) * PAGE_SIZE:current * PAGE_SIZE]]
    return page("<html><body><form method=\"post\">%s<table>%s</table>"
                "<div>共 <b style='color:black'>%d</b> 条 第 <b>%d</b> 页 / 共 <b style='color:black'>%d</b> 页</div>"
                "<input type=\"submit\" name=\"Button2\" value=\"一键刷新\" /></form></body></html>"
                % (hidden(sid, key), "".join(lines), len(rows), current, pages))


def handle(req):
    if not req.path.startswith("/mmt/"):
        return None
    name = req.path[5:]
    sid = req.cookies.get("ASP.NET_SessionId")
    if name == "default.aspx":
        resp = page("<html><body><form id=\"login\"><input name=\"username\" /><input name=\"password\" /></form></body></html>")
        if sid not in STATE["sessions"]:
            sid = uuid.uuid4().hex
            STATE["sessions"][sid] = None
            resp.set_cookie("ASP.NET_SessionId", sid)
        return resp
    if name == "MyAjax.aspx" and req.query().get("fun") == "Login":
        form = req.form()
        if sid not in STATE["sessions"]:
            return page("会话已过期，请刷新页面")
        if ACCOUNTS.get(form.get("username")) != form.get("password"):
            return page("用户名或密码错误")
        STATE["sessions"][sid] = form.get("username")
        return page("zj_h_sale.aspx?zj_type=zj_sale")
    user = STATE["sessions"].get(sid)
    if name in FORMS or name in TABLES:
        if not user:
            return redirect(ENTRY, '<h2>Object moved to <a href="%s">here</a>.</h2>' % ENTRY)
        return publish(req, sid, user, name) if name in FORMS else listing_table(req, sid, user, name)
    return None
