"""Stand-in for 厦门人才网 (www.xmrc.com.cn): the resume search result.aspx that
XMRC_Operation.Extract posts (the resumes of data/xmrc.json whose post or wanted jobs hold the
keyword), the company login (view state, Username/Password, a session cookie) and the postings page
RecruitS.aspx whose Update postback (Data1 = a posting of the account) sets that posting's refresh
time. GB2312."""
import base64
import datetime
import os
import uuid
from server import load_seed, page

HOSTS = ["www.xmrc.com.cn"]
STATE = load_seed("xmrc")
STATE["sessions"] = {}
VIEWSTATE = base64.b64encode(os.urandom(24)).decode()
HIDDEN = '<input type="hidden" name="__VIEWSTATE" id="__VIEWSTATE" value="%s" />' % VIEWSTATE
ROW = ("<tr><td><a href='Resume.aspx?TalentID={id}' target='_blank'>{name}</a></td><td>{age}岁</td><td>{sex}&nbsp;</td>"
       "<td>{edu}&nbsp;</td><td>{major}</td><td>{home}</td><td>{post}</td><td>{exp}&nbsp;</td><td>{updated}</td></tr>")


def handle(req):
    form = req.form("gb2312") if req.method == "POST" else {}
    user = STATE["sessions"].get(req.cookies.get("ASP.NET_SessionId"))
    if req.path == "/net/resume/result.aspx":
        key = form.get("keyword", "")
        rows = [ROW.format(**r) for r in STATE["resumes"] if key in r["post"] or key in r["wanted"]]
        return page("<html><body><table><tr><th>姓名</th><th>年龄</th><th>性别</th><th>学历</th><th>专业</th><th>居住地</th>"
                    "<th>目前职位</th><th>工作经验</th><th>更新日期</th></tr>%s</table></body></html>" % "".join(rows), "gb2312")
    if req.path == "/net/enterprise/Login.aspx":
        if form.get("__VIEWSTATE") == VIEWSTATE and STATE["accounts"].get(form.get("Username")) == form.get("Password"):
            sid = uuid.uuid4().hex
            STATE["sessions"][sid] = form["Username"]
            return page("<html><body>欢迎您，%s</body></html>" % form["Username"], "gb2312").set_cookie("ASP.NET_SessionId", sid)
        failed = "<script>alert('输入的用户名或密码错了！');</script>" if form else ""
        return page('<html><body><form method="post">%s<input name="Username" /><input name="Password" type="password" />'
                    '</form>%s</body></html>' % (HIDDEN, failed), "gb2312")
    if req.path == "/net/enterprise/RecruitS.aspx":
        if user is None:
            return page("<html><body>请先登录</body></html>", "gb2312")
        posts = STATE["posts"].get(user, [])
        if form.get("__EVENTTARGET") == "DoFlag" and form.get("Action") == "Update" and form.get("__VIEWSTATE") == VIEWSTATE:
            for p in posts:
                if p["id"] == form.get("Data1"):
                    p["refreshed"] = datetime.datetime.now().strftime("%Y-%m-%d %H:%M:%S")
        rows = ["<tr><td>%s</td><td>%s</td><td><a href='javascript:Update(\"%s\")'>刷新</a></td></tr>"
                % (p["title"], p["refreshed"], p["id"]) for p in posts]
        return page('<html><body><form method="post">%s<table id="DataGrid1">%s</table></form></body></html>'
                    % (HIDDEN, "".join(rows)), "gb2312")
    return None
