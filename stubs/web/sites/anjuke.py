"""Stand-in for 安居客 and its rent site 好租 (<city>.haozu.com): the list page that
_AJK_Operation.ExtractHouseRes reads and the listing page its phone check reads."""
from server import load_seed, page

HOSTS = ["*.haozu.com"]
LISTINGS = load_seed("anjuke").get("listings", [])


def handle(req):
    if req.path == "/listing/l2-o3-x1/":
        items = ['<dl class="dl_list_house clear_box"><dt><a href="http://%s/rent/%s/" target="_blank" title="%s">%s</a>'
                 '</dt><dd><address>%s</address><p class="p_tag">%s，%s，%s平米，%s</p></dd>'
                 '<dd class="dd_price"><strong>%s</strong>元/月</dd></dl>'
                 % (req.host, i["id"], i["title"], i["title"], i["address"], i["village"], i["rooms"], i["area"],
                    i["decoration"], i["price"]) for i in LISTINGS]
        return page("<html><body>%s</body></html>" % "".join(items))
    for item in LISTINGS:
        if req.path == "/rent/%s/" % item["id"]:
            return page('<html><body><div class="tel_border"><strong>%s</strong></div></body></html>' % item["phone"])
    return None
