"""Stand-in for 泉州房产交易网 (www.qzpp.com, GB2312): the login (checklogin.php, an empty answer when
right), the rent and sale posts (cz_addup.php, cs_addup.php) and the manage pages with their 刷新
links (cz_up.php, cs_up.php) that QZ_FCJYW_Operation uses. Each post and refresh takes one from the
account's day's allowance ("daily" in data/qzpp.json). Accounts from data/qzpp.json."""
import datetime
import itertools
from server import load_seed, page, redirect

HOSTS = ["www.qzpp.com"]
SEED = load_seed("qzpp")
STATE = {"accounts": SEED.get("accounts", {}), "daily": SEED.get("daily", {}), "used": {}, "sessions": {}, "listings": {}}
IDS = itertools.count(1)
LIMIT = "您今天不能再发布或刷新信息了"


def gb(text):
    return page(text, "gb2312")


def use_one(user):
    """Takes one from the day's allowance; False when none is left."""
    key = "%s %s" % (user, datetime.date.today())
    if STATE["used"].get(key, 0) >= STATE["daily"].get(user, 0):
        return False
    STATE["used"][key] = STATE["used"].get(key, 0) + 1
    return True


def handle(req):
    if req.path == "/user/checklogin.php":
        form = req.form("gb2312")
        user = form.get("username", "")
        if user not in STATE["accounts"] or STATE["accounts"][user] != form.get("password"):
            return gb("<script>alert('用户名或密码错误！');history.back();</script>")
        sid = "Q%d" % next(IDS)
        STATE["sessions"][sid] = user
        return redirect("index.php").set_cookie("qzpp_sid", sid)
    user = STATE["sessions"].get(req.cookies.get("qzpp_sid"))
    if user is None:
        return gb("<script>alert('请先登录！');location.href='/user/login.php';</script>")
    kind = req.path[6:8]  # cz 出租, cs 出售
    if req.path in ("/user/cz_addup.php", "/user/cs_addup.php"):
        if not use_one(user):
            return gb("<script>alert('%s');</script>" % LIMIT)
        form = {k[3:]: v for k, v in req.form("gb2312").items()}
        lid = str(next(IDS))
        STATE["listings"][lid] = dict(form, id=lid, account=user, kind=kind, refreshed=None)
        return gb("<script>alert('信息发布成功！');location.href='%s_manage.php';</script>" % kind)
    if req.path in ("/user/cz_manage.php", "/user/cs_manage.php"):
        return gb("<table>%s</table>" % "".join(
            '<tr><td>%s</td><td><a href="%s_up.php?id=%s&%s_infotype=%s&act=top">刷新</a></td></tr>'
            % (l["addr"], kind, l["id"], kind, l["infotype"]) for l in STATE["listings"].values()
            if l["account"] == user and l["kind"] == kind))
    if req.path in ("/user/cz_up.php", "/user/cs_up.php"):
        listing = STATE["listings"].get(req.query("gb2312").get("id"))
        if not listing or listing["account"] != user:
            return gb("<script>alert('信息不存在！');</script>")
        if not use_one(user):
            return gb("<script>alert('%s');</script>" % LIMIT)
        listing["refreshed"] = datetime.datetime.now().isoformat()
        return gb("<script>alert('置顶成功！');location.href='%s_manage.php';</script>" % kind)
    return None
