"""Stand-in for the configuration service (ServiceUrl in HousingMaster.exe.config): answers
GetConfigPropertiesValues with the site table of a city, as DataSet XML, from data/config.json."""
import datetime
from server import load_seed, dataset_xml, page

PATHS = ["/ConfigService.asmx"]
SITES = load_seed("config")


def password_ok(p):
    """p is a GUID with two $ marks, the second one day-of-month places after the first."""
    marks = [i for i, c in enumerate(p) if c == "$"]
    return len(marks) == 2 and marks[0] < 5 and marks[1] - marks[0] == datetime.date.today().day


def handle(req):
    if not req.path.endswith("/GetConfigPropertiesValues"):
        return None
    form = req.form()
    if form.get("u") != "BelveriaService" or not password_ok(form.get("p", "")):
        return page("<error>access denied</error>", status=403)
    rows = [r for r in SITES.get("sites", []) if r.get("CityID") == form.get("cityid")]
    return page(dataset_xml({"Table": rows}), "utf-8")
