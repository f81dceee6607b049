"""Stand-in for 安居客 and its rent site 好租 (<city>.haozu.com): the list page that
_AJK_Operation.ExtractHouseRes reads and the listing page its phone check reads; the broker
centre (agent.anjuke.com, my.anjuke.com) and picture host (upd1.ajkimg.com) that its login, publish,
edit, picture, hide and community-list calls use. The login answers a jump page whose meta refresh
URL (token, base64 target) opens the session and redirects to the target."""
import base64
import itertools
import re
import time
import urllib.parse
import uuid
from server import load_seed, page, redirect, Response

HOSTS = ["*.haozu.com", "agent.anjuke.com", "my.anjuke.com", "upd1.ajkimg.com"]
SEED = load_seed("anjuke")
LISTINGS = SEED.get("listings", [])
LIMIT = 20  # new listings an account may hold in a period, unless data/anjuke.json "limits" says
STATE = {"accounts": SEED.get("accounts", {}), "tokens": {}, "sessions": {}, "listings": {}, "pictures": {}}
IDS = itertools.count(30001)
STEP1 = ('<form method="post"><input type="hidden" name="hidBrokerID" value="%s" />'
         '<p><strong>基本信息</strong>(此项必填)<img src="/user/broker/stat.gif" /></p>'
         '<p><span>(<span>*</span>为必填)</span><img src="/user/broker/stat.gif" /></p></form>')


def alert(text):
    return page("<script>alert('%s');history.back();</script>" % text)


def args(path):
    """The W0QQkeyZvalueQQ... parameters that end a broker-centre path."""
    tail = path.rstrip("/").split("/")[-1]
    return dict(p.split("Z", 1) for p in tail.split("QQ")[1:] if "Z" in p) if tail.startswith("W0QQ") else {}


def broker_id(user):
    return str(738000 + sorted(STATE["accounts"]).index(user))


def login(req):
    f = req.form()
    if not f.get("username") or STATE["accounts"].get(f["username"]) != f.get("password"):
        return redirect("http://agent.anjuke.com/login")
    token = uuid.uuid4().hex
    STATE["tokens"][token] = f["username"]
    return page('<meta http-equiv="refresh" content="0;URL=http://my.anjuke.com/usercenter/jump/?token=%s&url=%s">'
                % (token, f.get("url", "")))


def jump(req):
    q = req.query()
    try:
        target = base64.b64decode(q.get("url", ""), validate=True).decode()
    except ValueError:
        target = ""
    if q.get("token") not in STATE["tokens"] or not target.startswith("http://"):
        return page("<p>参数错误</p>", status=400)
    sid = uuid.uuid4().hex
    STATE["sessions"][sid] = STATE["tokens"][q["token"]]
    return redirect(target).set_cookie("ajk_sid", sid)


def upload(req):
    req.form()
    if "file" not in req.files:
        return page("no file", status=400)
    name, data = req.files["file"]
    pid = uuid.uuid4().hex[:16]
    STATE["pictures"][pid] = {"id": pid, "name": name, "size": len(data)}
    t, s = str(int(time.time())), str(len(data))
    exif = 'a:2:{s:12:\\"FileDateTime\\";s:%d:\\"%s\\";s:8:\\"FileSize\\";s:%d:\\"%s\\";}' % (len(t), t, len(s), s)
    body = '{"image":{"id":"%s","size":%s,"exif":"%s"}}' % (pid, s, exif)
    return Response(body.encode(), ctype="application/json; charset=utf-8")


def save(req, user, kind, propid):
    """The form post of step 1: a new listing (answered by the step-2 picture page) or an edit."""
    f = req.form()
    if f.get("hidBrokerID") != broker_id(user):
        return alert("经纪人信息有误")
    if f.get("hidCommunityID") not in [c["id"] for c in SEED.get("communities", [])]:
        return alert("请从列表中选择小区")
    if propid:
        item = STATE["listings"].get(propid)
        if not item or item["user"] != user or item["kind"] != kind:
            return alert("房源不存在")
        item.update(fields=f, title=f.get("txtProName"))
        return page("<p>编辑成功！</p>")
    pid = str(next(IDS))
    url = "http://www.anjuke.com/prop/view/" + pid
    STATE["listings"][pid] = {"user": user, "kind": kind, "title": f.get("txtProName"), "fields": f, "pictures": [],
                             "url": url}
    return page('<script>var prop = {"PROID":%s,"step":2};</script><p>发布成功，您可以查看&nbsp;<a href="%s">房源</a></p>'
                '<p>上传图片：批量传图方法</p>' % (pid, url))


def save_pictures(req, user, propid):
    """Step 2: the uploaded pictures, newupdcomm[] each with its dropDesc[1..n]."""
    item = STATE["listings"].get(propid)
    if not item or item["user"] != user:
        return alert("房源不存在")
    f = req.form_list()
    keys = [k for k, v in f]
    pics = [v.split("|")[0] for k, v in f if k == "newupdcomm[]"]
    if any("dropDesc[%d]" % (j + 1) not in keys or p not in STATE["pictures"] for j, p in enumerate(pics)):
        return alert("图片信息有误")
    item["pictures"] = [STATE["pictures"][p] for p in pics]
    return page("<p>保存成功</p>")


def broker(req):
    if req.host == "upd1.ajkimg.com" and req.path == "/upload-anjuke":
        return upload(req)
    if req.path == "/login":
        return page('<form method="post" action="http://my.anjuke.com/usercenter/login"><input name="username" />'
                    '<input name="password" type="password" /></form>')
    if req.path == "/usercenter/login":
        return login(req)
    if req.path == "/usercenter/jump/":
        return jump(req)
    user = STATE["sessions"].get(req.cookies.get("ajk_sid"))
    if not user:
        return redirect("http://agent.anjuke.com/login")
    m = re.match(r"/user/broker/\w+/(rent|sale)/(step1|step2)", req.path)
    if m and m.group(2) == "step1" and req.method == "GET":
        if len([i for i in STATE["listings"].values() if i["user"] == user]) >= SEED.get("limits", {}).get(user, LIMIT):
            return page("<p>抱歉，您本期发布的新房源已达上限</p>")
        return page(STEP1 % broker_id(user))
    if m and m.group(2) == "step1":
        return save(req, user, m.group(1), args(req.path).get("propid"))
    if m:
        return save_pictures(req, user, args(req.path).get("propid"))
    m = re.match(r"/user/brokerpropmanage/W0QQactZ(rent|sale)", req.path)
    if m and req.method == "POST":
        f = req.form_list()
        if dict(f).get("action") == "hide":
            pids = [v for k, v in f if k == "rproid[]"]
            for pid in pids:
                item = STATE["listings"].get(pid)
                if not item or item["user"] != user or item["kind"] != m.group(1):
                    return alert("房源不存在")
            for pid in pids:
                STATE["listings"].pop(pid, None)
        return page("<p>操作成功</p>")
    if req.path.startswith("/ajax/community/list/"):
        kw = urllib.parse.unquote(args(req.path).get("kw", ""))
        return page("<ul>%s</ul>" % "".join(
            "<li onclick=\"try{selectCommName('%s','%s','%s');}catch(e){}\">%s</li>" % (c["name"], c["id"], c["address"], c["name"])
            for c in SEED.get("communities", []) if kw and kw in c["name"]))
    return None


def handle(req):
    if not req.host.endswith(".haozu.com"):
        return broker(req)
    if req.path == "/listing/l2-o3-x1/":
        items = ['<dl class="dl_list_house clear_box"><dt><a href="http://%s/rent/%s/" target="_blank" title="%s">%s</a>'
                 '</dt><dd><address>%s</address><p class="p_tag">%s，%s，%s平米，%s</p></dd>'
                 '<dd class="dd_price"><strong>%s</strong>元/月</dd></dl>'
                 % (req.host, i["id"], i["title"], i["title"], i["address"], i["village"], i["rooms"], i["area"],
                    i["decoration"], i["price"]) for i in LISTINGS]
        return page("<html><body>%s</body></html>" % "".join(items))
    for item in LISTINGS:
        if req.path == "/rent/%s/" % item["id"]:
            return page('<html><body><h1>%s</h1><p class="price"><strong>%s</strong>元/月</p><div class="tel_border">'
                        '<strong>%s</strong></div></body></html>' % (item["title"], item["price"], item["phone"]))
    return None
