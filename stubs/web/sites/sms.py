"""Stand-in for the SMS service SMSManage (PR_SMS_SMSService_SMSManage in the host's config):
Login, GetSMSNumInfo and EMSMSSent over SOAP on /SMSManage.asmx. Accounts and balances come from
data/sms.json; the password sent is MSEncrypt(name + password), the MD5 of the UTF-8 text as
lower-case hex. A send takes one from the balance and keeps the message (printed as well)."""
import hashlib
from server import load_seed, soap_call, soap_reply

PATHS = ["/SMSManage.asmx"]
ACCOUNTS = {a["name"]: dict(a, sent=[]) for a in load_seed("sms").get("accounts", [])}
METHODS = ("Login", "GetSMSNumInfo", "EMSMSSent")


def login(args):
    """"" when the name and password hash fit, else the error code."""
    account = ACCOUNTS.get(args.get("userName", ""))
    if account is None:
        return "-1"
    text = account["name"] + account["password"]
    if args.get("passWord", "") != hashlib.md5(text.encode("utf-8")).hexdigest():
        return "-2"
    return ""


def handle(req):
    if req.method != "POST":
        return None
    method, args = soap_call(req)
    if method not in METHODS:
        return None
    code = login(args)
    account = ACCOUNTS.get(args.get("userName", ""))
    if method == "Login":
        return soap_reply(method, code)
    if method == "GetSMSNumInfo":
        # total bought, sent, remaining
        nums = [] if code else [account["balance"] + len(account["sent"]), len(account["sent"]), account["balance"]]
        return soap_reply(method, "".join("<int>%d</int>" % n for n in nums))
    if code:
        return soap_reply(method, code)
    if account["balance"] <= 0:
        return soap_reply(method, "-3")
    account["balance"] -= 1
    account["sent"].append((args.get("phoneNo", ""), args.get("content", "")))
    print("SMS from %s to %s: %s" % (account["name"], args.get("phoneNo", ""), args.get("content", "")), flush=True)
    return soap_reply(method, "")
