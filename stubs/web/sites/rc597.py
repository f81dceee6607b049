"""Stand-in for the job site www.597.com: the advanced resume search that RC597_Operation.Extract
posts (the resumes of data/rc597.json whose wanted workplace is the posted city, as the third table
of the page) and the company login that VerifyLogin posts. GB2312, as the class posts and reads."""
from server import load_seed, page

HOSTS = ["www.597.com"]
STATE = load_seed("rc597")
ROW = ('<tr><td><a href="../person/resume_{id}.shtml">{name}</a></td><td>{sex}&nbsp;{age}岁</td><td>{edu}</td>'
       '<td>{major}</td><td>{home}</td><td>{post}</td><td>{pay}</td><td>{exp}</td><td>{updated}</td><td>收藏</td></tr>')


def handle(req):
    if req.method != "POST":
        return None
    form = req.form("gb2312")
    if req.path == "/company/Com_Search_AdvanceSearchq.shtml":
        rows = [ROW.format(**r) for r in STATE["resumes"] if r["workplace"] == form.get("slt_workplacecity")]
        return page("<html><body><table><tr><td>597人才网</td></tr></table><table><tr><td>高级搜索</td></tr></table>"
                    "<table><tr><th>姓名</th><th>性别年龄</th><th>学历</th><th>专业</th><th>现居住地</th><th>目前职位</th>"
                    "<th>期望月薪</th><th>工作经验</th><th>更新日期</th><th></th></tr>%s</table></body></html>"
                    % "".join(rows), "gb2312")
    if req.path == "/company/login.shtml":
        ok = form.get("usertype") == "company" and STATE["accounts"].get(form.get("username")) == form.get("password")
        return page("<html><body><script>alert('%s');</script></body></html>"
                    % ("登录成功" if ok else "用户名或密码错误，请重新登录"), "gb2312")
    return None
