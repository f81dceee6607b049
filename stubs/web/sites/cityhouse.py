"""Stand-in for 城市房产 (qz.cityhouse.cn, GB2312), as _CSFC_Operation uses it: the sign-in post,
answered on success with the refresh to the manage page, and that page.
Accounts from data/cityhouse.json; sessions in STATE."""
import secrets
from server import load_seed, page, redirect

HOSTS = ["qz.cityhouse.cn"]
ACCOUNTS = load_seed("cityhouse").get("accounts", {})
STATE = {"sessions": {}}


def handle(req):
    if req.path == "/signin.html" and req.method == "POST":
        form = req.form("gb2312")
        if ACCOUNTS.get(form.get("login[uid]")) != form.get("login[pwd]"):
            return page('<div class="error">用户名或密码错误</div>', "gb2312")
        sid = secrets.token_hex(8)
        STATE["sessions"][sid] = form["login[uid]"]
        return page('<meta http-equiv="refresh" content="0;url=/backend.php/manage/index">', "gb2312").set_cookie("csfc", sid)
    if req.path == "/backend.php/manage/index":
        user = STATE["sessions"].get(req.cookies.get("csfc"))
        return page("<h1>管理中心：%s</h1>" % user, "gb2312") if user else redirect("/signin.html")
    return None
