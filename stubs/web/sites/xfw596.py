"""Stand-in for 厦房网 (www.596.com, GB2312), as XM_XFW_Operation uses it: the login post answered
with the member page (its calendar's week header), the save page's input110 (the I_InfoID the next
listing is saved under), the AddNew post with its daily limit, the one-key update (AllUpdate, once
in 20 minutes) and the listing pages with the contact phone.
Accounts, daily limits and other members' listings from data/xfw596.json; sessions, issued ids,
listings and update times in STATE."""
import secrets
import time
from server import load_seed, page

HOSTS = ["www.596.com"]
SEED = load_seed("xfw596")
ACCOUNTS, LIMITS = SEED.get("accounts", {}), SEED.get("daily_limits", {})
STATE = {"sessions": {}, "issued": {}, "updated": {}, "next": 500001, "listings": SEED.get("listings", {})}
WEEK = "".join("<th>星期%s</th>" % d for d in "日一二三四五六")


def gb(text):
    return page("<html><body>%s</body></html>" % text, "gb2312")


def alert(text, then="history.back();"):
    return gb("<script>alert('%s');%s</script>" % (text, then))


def mine(user):
    return [l for l in STATE["listings"].values() if l["user"] == user]


def member(user):
    rows = "".join('<tr><td><a href="HouseInfo.asp?ID=%s">%s</a></td><td>%s</td></tr>'
                   % (i, l["title"], l["refreshed"]) for i, l in STATE["listings"].items() if l["user"] == user)
    return gb('<table class="calendar"><tr>%s</tr></table><table>%s</table>' % (WEEK, rows))


def handle(req):
    path, query = req.path.lower(), req.query("gb2312")
    form = req.form("gb2312") if req.method == "POST" else {}
    if path == "/loginoptions.asp" and form.get("Actions") == "ChickUser":
        if ACCOUNTS.get(form.get("UserName")) != form.get("PassWord1"):
            return alert("系统提示： ●用户名或密码错误")
        sid = secrets.token_hex(8)
        STATE["sessions"][sid] = form["UserName"]
        return member(form["UserName"]).set_cookie("xfw", sid)
    if path == "/houseinfo.asp" and query.get("ID") in STATE["listings"]:
        listing = STATE["listings"][query["ID"]]
        return gb('<h1>%s</h1>联系电话：<STRONG STYLE="font-size:15px; font-weight:bold;">%s</STRONG>'
                  % (listing["title"], listing["fields"]["I_ContactTel"]))
    if path not in ("/member.asp", "/houseinfo_save.asp"):
        return None
    user = STATE["sessions"].get(req.cookies.get("xfw"))
    if user is None:
        return alert("请先登录", "location.href='/';")
    if path == "/member.asp":
        return member(user)
    if query.get("Actions") == "AllUpdate":
        if time.time() - STATE["updated"].get(user, 0) < 20 * 60:
            return alert("系统提示： ●20分钟内只可使用一次一键更新")
        STATE["updated"][user] = time.time()
        for listing in mine(user):
            listing["refreshed"] = time.strftime("%Y-%m-%d %H:%M:%S")
        return alert("一键更新成功", "location.href='Member.asp';")
    if form.get("Actions") == "AddNew":
        today = time.strftime("%Y-%m-%d")
        if STATE["issued"].pop(form.get("I_InfoID"), None) != user:
            return alert("参数错误，请重新发布")
        if len([l for l in mine(user) if l["date"] == today]) >= LIMITS.get(user, 50):
            return alert("您今天的发贴数已满")
        STATE["listings"][form["I_InfoID"]] = {"user": user, "title": form["I_Title"], "date": today, "refreshed": "",
                                               "fields": form}
        return alert("添加成功", "location.href='Member.asp?ID=EditHouseInfo';")
    info_id = str(STATE["next"])
    STATE["next"] += 1
    STATE["issued"][info_id] = user
    return gb('<form method="post" action="HouseInfo_Save.asp"><input name="I_InfoID" type="text" class="input110" value="%s" />'
              '</form>' % info_id)
