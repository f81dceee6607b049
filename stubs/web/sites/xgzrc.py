"""Stand-in for the job site www.xgzrc.com: the resume search page that XGZRC_Operation.Extract
reads (one lit_ResumeList block a resume of data/xgzrc.json), the company login on Default.aspx
(view state, txt_Username/txt_Password, a session cookie) and the postings page RecruitS.aspx whose
Update postback (Data1 = a posting of the account) sets that posting's refresh time. GB2312."""
import base64
import datetime
import os
import uuid
from server import load_seed, page

HOSTS = ["www.xgzrc.com"]
STATE = load_seed("xgzrc")
STATE["sessions"] = {}
VIEWSTATE = base64.b64encode(os.urandom(24)).decode()
HIDDEN = '<input type="hidden" name="__VIEWSTATE" id="__VIEWSTATE" value="%s" />' % VIEWSTATE
BLOCK = ('<input name="lit_ResumeList$ctl{n:02d}$chk" type="checkbox" value="{id}" /><table><tr>'
         '<td><a href=\'http://www.xgzrc.com/Person/ResumeView.aspx?id={id}\' target=\'_blank\'>'
         '<span id="lit_ResumeList_ctl{n:02d}_Realname">{name}</span></a></td>'
         '<td><span id="lit_ResumeList_ctl{n:02d}_Sex">{sex}</span></td><td><span id="lit_ResumeList_ctl{n:02d}_Age">{age}</span></td>'
         '<td><span id="lit_ResumeList_ctl{n:02d}_Degree">{edu}</span></td>'
         '<td><span id="lit_ResumeList_ctl{n:02d}_WorkYears">{years}&nbsp;</span></td>'
         '<td><span id="lit_ResumeList_ctl{n:02d}_CurrentJob">{post}</span></td></tr></table>')


def handle(req):
    form = req.form("gb2312") if req.method == "POST" else {}
    user = STATE["sessions"].get(req.cookies.get("ASP.NET_SessionId"))
    if req.path == "/Company/Com_Search_New.aspx":
        blocks = [BLOCK.format(n=n, **r) for n, r in enumerate(STATE["resumes"])]
        return page("<html><body><form>%s</form></body></html>" % "".join(blocks), "gb2312")
    if req.path == "/Default.aspx":
        if form.get("__VIEWSTATE") == VIEWSTATE and STATE["accounts"].get(form.get("txt_Username")) == form.get("txt_Password"):
            sid = uuid.uuid4().hex
            STATE["sessions"][sid] = form["txt_Username"]
            return page("<html><body>欢迎您，%s</body></html>" % form["txt_Username"], "gb2312").set_cookie("ASP.NET_SessionId", sid)
        failed = "<script>alert('登录失败！');</script>" if form else ""
        return page('<html><body><form method="post">%s<input name="txt_Username" /><input name="txt_Password" type="password" />'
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
        return page('<html><body><form method="post">%s<table>%s</table></form></body></html>' % (HIDDEN, "".join(rows)), "gb2312")
    return None
