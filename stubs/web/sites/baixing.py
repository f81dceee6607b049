"""Stand-in for 百姓网 (<city>.baixing.com, www.baixing.com): the category lists that
_BXW_Operation.ExtractHouseRes reads and the listing page its phone check reads."""
import datetime
from server import load_seed, page

HOSTS = ["*.baixing.com", "baixing.com"]
LISTINGS = load_seed("baixing").get("listings", [])


def list_page(req, category):
    today = datetime.date.today().strftime("%Y-%m-%d")
    items = []
    for item in LISTINGS:
        if item["category"] != category:
            continue
        url = "http://%s/%s/a%s.html" % (req.host, category, item["id"])
        items.append("<li aid=%s><div class='list-item list-content'><a target='_blank' href='%s'>%s</a></div>"
                     "<p class='list-content-des'>%s</p><p class='list-content-meta'><span class='red'>%s</span>"
                     "%s</p><time>%s</time></li>"
                     % (item["id"], url, item["title"], item["rooms"], item["price"], item["village"], today))
    return page("<html><body><ul>%s</ul></body></html>" % "".join(items))


def listing_page(item):
    phone = item["phone"]
    return page('<html><body><h1>%s</h1><strong class="typo-h2 viewad-contact">%s****</strong>'
                '<button data-contact="%s">查看电话</button></body></html>' % (item["title"], phone[:7], phone[7:]))


def handle(req):
    parts = req.path.strip("/").split("/")
    if len(parts) == 2 and parts[1] == "m33660":
        return list_page(req, parts[0])
    if len(parts) == 2 and parts[1].startswith("a") and parts[1].endswith(".html"):
        for item in LISTINGS:
            if item["id"] == parts[1][1:-5]:
                return listing_page(item)
    return None
