"""Stand-in for 99房 (www.99fang.com, vip.99fang.com) and its picture host client.fstat.net, as
_99F_Operation uses them: ajax_login, the mobile check, the picture upload and its file_key, the
rent publish post answered with the listing link, and vip's delete.
Accounts from data/fang99.json; sessions, pictures and listings in STATE."""
import json
import re
import secrets
from server import load_seed, page, Response

HOSTS = ["www.99fang.com", "vip.99fang.com", "client.fstat.net"]
ACCOUNTS = load_seed("fang99").get("accounts", {})
STATE = {"sessions": {}, "pictures": {}, "listings": {}, "next": 1}


def answer(obj, separators=None):
    return Response(json.dumps(obj, separators=separators).encode(), ctype="application/json; charset=utf-8")


def handle(req):
    form = req.form() if req.method == "POST" else {}
    if req.host == "client.fstat.net" and req.path == "/upload/" and "file" in req.files:
        key = secrets.token_hex(8)
        STATE["pictures"][key] = {"name": req.files["file"][0], "bytes": len(req.files["file"][1])}
        return answer({"file_key": key}, (",", ":"))
    if req.path == "/user/ajax_login/":
        if "password" not in form or ACCOUNTS.get(form.get("member_key")) != form["password"]:
            return answer({"result": 0, "error": "用户名或密码错误"})
        sid = secrets.token_hex(8)
        STATE["sessions"][sid] = {"user": form["member_key"], "mobile": None}
        resp = answer({"result": 1})
        resp.headers.append(("Set-Cookie", "sessionid=%s; domain=.99fang.com; path=/" % sid))
        return resp
    session = STATE["sessions"].get(req.cookies.get("sessionid"))
    if req.host == "client.fstat.net" or session is None:
        return answer({"result": 0, "error": "请先登录"})
    if req.path == "/user/ajax_verify_mobile/":
        if not re.match(r"^1\d{10}$", form.get("phone", "")):
            return answer({"result": 0, "error": "手机号码格式不正确"})
        session["mobile"] = form["phone"]
        return answer({"result": 1})
    if req.path == "/publish/rent/add/":
        keys = [v for k, v in sorted(form.items()) if k.endswith("-file_key")]
        error = ("请先验证手机号码" if form.get("phone") != session["mobile"] else
                 "请填写标题和租金" if not form.get("title") or form.get("rent_fee", "0") == "0" else
                 "图片上传失败" if any(k not in STATE["pictures"] for k in keys) else "")
        if error:
            return page('<ul class="errorlist"><li>%s</li></ul>' % error)
        lid = str(STATE["next"])
        STATE["next"] += 1
        STATE["listings"][lid] = {"id": lid, "user": session["user"], "city": req.query().get("city"),
                                  "title": form["title"], "community": form.get("community_name"),
                                  "rent_fee": form["rent_fee"], "phone": form["phone"], "pictures": keys}
        return page('<p>恭喜您，房源发布成功啦！</p><a href="http://vip.99fang.com/agency/publish_list/">管理已发布房源</a>'
                    '<a href="/rent/i%s/">查看房源</a>' % lid)
    if req.path.startswith("/agency/ajax/delete/zhengzu/"):
        lid = req.path[len("/agency/ajax/delete/zhengzu/"):]
        if STATE["listings"].get(lid, {}).get("user") != session["user"]:
            return answer({"result": 0, "error": "房源不存在"})
        del STATE["listings"][lid]
        return answer({"result": 1})
    return None
