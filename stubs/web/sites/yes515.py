"""Stand-in for YES515 (<city>.yes515.com): the login, the picture upload (duoupimg.html), the sale
and rent publish posts (a listing without a title refused) and the rent and sale lists, ten a page
with a numbered pager, that _YES515_Operation uses. A list page asked for with apt=1 marks the
listings it shows refreshed."""
import itertools
import time
import uuid
from server import load_seed, page, redirect

HOSTS = ["*.yes515.com", "yes515.com"]
STATE = {"accounts": load_seed("yes515").get("accounts", {}), "sessions": {}, "listings": {}, "pictures": {}}
IDS = itertools.count(1)
LISTS = {"/member/brokermember/managerent": "rent", "/member/brokermember/mamagersale": "sale"}


def list_page(req, user, kind):
    q = req.query()
    mine = [i for i in STATE["listings"].values() if i["user"] == user and i["kind"] == kind]
    pages = (len(mine) + 9) // 10
    n = int(q.get("currentPage") or 1)
    shown = mine[(n - 1) * 10:n * 10]
    if q.get("apt") == "1":
        for item in shown:
            item["refreshed"] = time.strftime("%Y-%m-%d %H:%M:%S")
    pager = "".join('<a class="number" href="?currentPage=%d">%d</a>' % (i, i) for i in range(1, pages + 1)) if pages > 1 else ""
    rows = "".join("<tr><td>%s</td><td>%s</td></tr>" % (i["title"], i["refreshed"] or "") for i in shown)
    return page("<html><body><table>%s</table><div class=\"pager\">%s</div></body></html>" % (rows, pager), "gb2312")


def handle(req):
    if req.path == "/login.html" and req.method == "POST":
        f = req.form("gb2312")
        if not f.get("userName") or STATE["accounts"].get(f["userName"]) != f.get("userPass"):
            return page("<script>alert('用户名或密码错误');history.back();</script>", "gb2312")
        sid = uuid.uuid4().hex
        STATE["sessions"][sid] = f["userName"]
        return page('<meta http-equiv="refresh" content="0;URL=/member.html">', "gb2312").set_cookie("yes_sid", sid)
    user = STATE["sessions"].get(req.cookies.get("yes_sid"))
    if not user:
        return redirect("/login.html")
    if req.path == "/duoupimg.html":
        req.form()
        name, data = req.files.get("myfile", ("", b""))
        url = "/upload/%s.jpg" % uuid.uuid4().hex[:12]
        STATE["pictures"][url] = {"url": url, "name": name, "size": len(data)}
        return page("%s,%d" % (url, len(data)))
    if req.path in ("/member/brokermember/salepublic", "/member/brokermember/rentpublic"):
        f = req.form()
        imgs = [i.split(":", 1)[1] for i in f.get("imgs", "").split(",") if ":" in i]
        title = next((v for k, v in f.items() if k.endswith(".title")), "")
        if not title:
            return page("<script>alert('请填写标题');history.back();</script>", "gb2312")
        STATE["listings"][str(next(IDS))] = {
            "user": user, "kind": "sale" if "sale" in req.path else "rent", "fields": f, "refreshed": None,
            "title": title, "pictures": [STATE["pictures"][u] for u in imgs if u in STATE["pictures"]]}
        return page("<script>alert('发布成功');location.href='/member.html';</script>", "gb2312")
    if req.path in LISTS:
        return list_page(req, user, LISTS[req.path])
    return None
