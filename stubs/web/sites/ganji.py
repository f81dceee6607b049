"""Stand-in for 赶集网: the member login https://www.ganji.com/user/login.php that _GJW_Operation
and _GJWVIP_Operation post (a plain-http login is sent on to https), and the city member centre
<city>.ganji.com/vip/ where they publish (post.php) and which LoginManageCenter opens. Accounts
come from data/ganji.json; only VIP accounts may publish. The session cookie is set for
.ganji.com, as the site does."""
import random
import time
from server import load_seed, page, redirect

HOSTS = ["*.ganji.com"]
STATE = {"accounts": {a["name"]: a for a in load_seed("ganji").get("accounts", [])},
         "sessions": {}, "listings": {}, "next_id": 50000001}
FIELDS = ("category", "house_type", "title", "xiaoqu", "district", "street", "address", "huxing_shi", "huxing_ting",
          "huxing_wei", "area", "ceng", "ceng_total", "chaoxiang", "zhuangxiu", "price", "description", "person", "phone")


def alert(reason):
    return page("<html><body><script type=\"text/javascript\">alert('%s');history.back();</script></body></html>" % reason)


def login(req):
    f = req.form()
    account = STATE["accounts"].get(f.get("username", ""))
    if account is None or account["password"] != f.get("password"):
        return alert("用户名或密码错误")
    sid = "%032x" % random.getrandbits(128)
    STATE["sessions"][sid] = account["name"]
    target = "/user/login_success.php?next=" + f.get("next", "/user/")
    resp = redirect(target, '<a href="%s">登录成功</a>' % target)
    resp.headers.append(("Set-Cookie", "GanjiUserInfo=%s; domain=.ganji.com; path=/" % sid))
    return resp


def post(req, user):
    f = req.form()
    if not STATE["accounts"][user]["vip"]:
        return alert("您还不是VIP会员，不能使用VIP发布")
    if f.get("category") not in ("fang1", "fang5"):
        return alert("请选择类别")
    for name, reason in (("title", "请填写标题"), ("price", "请填写价格"), ("phone", "请填写联系电话")):
        if not f.get(name):
            return alert(reason)
    item_id, STATE["next_id"] = str(STATE["next_id"]), STATE["next_id"] + 1
    item = STATE["listings"][item_id] = {"id": item_id, "user": user, "time": time.strftime("%Y-%m-%d %H:%M:%S")}
    item.update((k, f.get(k, "")) for k in FIELDS)
    item["url"] = "http://%s/%s/%sx.htm" % (req.host, item["category"], item_id)
    return page("<html><body>发布成功 <a href=\"%s\">%s</a></body></html>" % (item["url"], item["url"]))


def handle(req):
    if req.path == "/user/login.php" and req.method == "POST":
        return login(req) if req.url.startswith("https://") else redirect("https://www.ganji.com/user/login.php")
    if req.path == "/user/login_success.php":
        return page("<html><body>登录成功</body></html>")
    if not req.path.startswith("/vip/"):
        return None
    user = STATE["sessions"].get(req.cookies.get("GanjiUserInfo"))
    if user is None:
        return redirect("https://www.ganji.com/user/login.php?next=http://%s/vip/" % req.host)
    if req.path == "/vip/post.php" and req.method == "POST":
        return post(req, user)
    if req.path == "/vip/":
        rows = "".join('<li><a href="%s">%s</a> %s</li>' % (i["url"], i["title"], i["time"])
                       for i in STATE["listings"].values() if i["user"] == user)
        return page("<html><body><p>%s，欢迎回来</p><ul>%s</ul></body></html>" % (user, rows))
    return None
