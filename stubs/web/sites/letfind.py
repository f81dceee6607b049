"""Stand-in for 猎房网 (<city>rent.letfind.com.cn, <city>sale.letfind.com.cn): the rent and sale
lists that _LFW_Operation.ExtractHouseRes reads and the listing page its phone check reads."""
from server import load_seed, page

HOSTS = ["*.letfind.com.cn"]
LISTINGS = load_seed("letfind").get("listings", [])


def handle(req):
    kind = "出租" if "rent." in req.host else "出售"
    if req.path == "/fy3.html":
        rooms = '<p id="prop_detail_qt_prop_1">%s 阳台 %s</p>' if kind == "出租" else "<p>%s 阳台 %s</p>"
        items = ['<li><a title="点击查看详情" href="/fy/%s.html"><img /></a><a target="_blank" title="%s" href="/fy/%s.html">'
                 '%s</a><address>%s</address><span class="price"><strong>%s</strong></span>%s</li>'
                 % (i["id"], i["title"], i["id"], i["title"], i["address"], i["price"], rooms % (i["rooms"], i["balcony"]))
                 for i in LISTINGS if i["kind"] == kind]
        return page("<html><body><ul>%s</ul></body></html>" % "".join(items))
    for item in LISTINGS:
        if req.path == "/fy/%s.html" % item["id"]:
            return page('<html><body><b class="h_tel">%s</b></body></html>' % item["phone"])
    return None
