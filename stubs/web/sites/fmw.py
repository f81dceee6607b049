"""Stand-in for 房33 (www.fang33.com): the ASP.NET login and add pages (__VIEWSTATE checked on
post), the picture upload and water-mark pages, and the manage lists (ten a page, pager links to
pages 2..n) whose posts refresh (btnUpdateTime) or delete (LinkButton1) the checked mid boxes;
what _FMW_Operation uses."""
import base64
import itertools
import time
import uuid
from server import load_seed, page

HOSTS = ["www.fang33.com"]
STATE = {"accounts": load_seed("fmw").get("accounts", {}), "sessions": {}, "listings": {}, "pictures": {}}
IDS = itertools.count(5001)
LOGIN = "/Vip/login.aspx"
ADD = "/FCard/Manage/HouseInfo/HouseInfosAdd.aspx"
MANAGE = "/FCard/Manage/HouseInfo/LeaseHouseManage.aspx"
WATER = "/admin/Upload/ImgWaterUpload.aspx"


def viewstate(path):
    return "/wEP" + base64.b64encode(path.encode()).decode()


def aspx(path, body=""):
    hidden = "".join('<input type="hidden" name="%s" id="%s" value="%s" />' % (k, k, v) for k, v in (
        ("__EVENTTARGET", ""), ("__EVENTARGUMENT", ""), ("__VIEWSTATE", viewstate(path)),
        ("__EVENTVALIDATION", viewstate(path)[::-1])))
    return page('<html><body><form method="post">%s%s</form></body></html>' % (hidden, body))


def alert(text):
    return page('<script>alert("%s");</script>' % text)


def manage(req, user):
    q = req.query()
    mine = [k for k, i in STATE["listings"].items() if i["user"] == user and i["typeId"] == q.get("typeId")]
    if req.method == "POST":
        f = req.form_list()
        d = dict(f)
        for mid in [v for k, v in f if k == "mid" and v in mine]:
            if "btnUpdateTime" in d:
                STATE["listings"][mid]["refreshed"] = time.strftime("%Y-%m-%d %H:%M:%S")
            elif d.get("__EVENTTARGET") == "LinkButton1":
                del STATE["listings"][mid]
                mine.remove(mid)
    n = int(q.get("page") or 1)
    rows = "".join('<tr><td><input id="mid" type="checkbox" value="%s" name="mid" /></td><td>%s</td></tr>'
                   % (k, STATE["listings"][k]["title"]) for k in mine[(n - 1) * 10:n * 10])
    pager = "".join('<a href="?size=10&page=%d&typeId=%s">%d</a>' % (i, q.get("typeId"), i)
                    for i in range(2, (len(mine) + 9) // 10 + 1))
    return aspx(req.path, "<table>%s</table>%s" % (rows, pager))


def add(req, user):
    if req.method == "GET":
        return aspx(req.path, '<input name="txtTitle" /><select name="ddlArea"></select>')
    f = req.form_list()
    d = dict(f)
    if not d.get("txtTitle") or not d.get("ddlArea") or not d.get("ddlSec"):
        return alert("请填写标题并选择区域、路段")
    lid = str(next(IDS))
    STATE["listings"][lid] = {"user": user, "typeId": req.query().get("typeId"), "title": d["txtTitle"], "fields": d,
                              "refreshed": None, "pictures": [STATE["pictures"][v] for k, v in f
                                                              if k == "commImgPath" and v in STATE["pictures"]]}
    return page("<script>alert('添加成功');location.href='LeaseResult.aspx?type=1&id=%s';</script>" % lid)


def handle(req):
    if req.method == "POST" and req.path in (LOGIN, ADD, MANAGE, WATER) and req.form().get("__VIEWSTATE") != viewstate(req.path):
        return alert("页面已过期，请刷新后重试")
    if req.path == LOGIN:
        if req.method == "GET":
            return aspx(req.path, '<input name="txtLoginName" /><input name="txtPwd" type="password" />')
        f = req.form()
        if not f.get("txtLoginName") or STATE["accounts"].get(f["txtLoginName"]) != f.get("txtPwd"):
            return alert("用户名或密码错误")
        sid = uuid.uuid4().hex
        STATE["sessions"][sid] = f["txtLoginName"]
        return page('<script>alert("登录成功");location.href="/FCard/Manage/Default.aspx";</script>').set_cookie("fang_sid", sid)
    user = STATE["sessions"].get(req.cookies.get("fang_sid"))
    if not user:
        return alert("请先登录")
    if req.path == "/IQDTools/FileUpload/AjaxUpload.ashx":
        f = req.form()
        name, data = req.files.get("Filedata", ("", b""))
        stem = time.strftime("%H%M%S") + uuid.uuid4().hex[:6]
        path = f.get("savepath", "/Upload/") + stem + ".jpg"
        STATE["pictures"][path] = {"path": path, "name": name, "size": len(data), "watermark": False}
        return page(stem)
    if req.path == WATER:
        if req.method == "POST" and req.form().get("Upload1$HidIdList") in STATE["pictures"]:
            STATE["pictures"][req.form()["Upload1$HidIdList"]]["watermark"] = True
        return aspx(req.path)
    if req.path == ADD:
        return add(req, user)
    if req.path == MANAGE:
        return manage(req, user)
    return None
