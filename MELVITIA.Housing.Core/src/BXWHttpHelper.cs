/*
 * The session helper of the classifieds site (_BXW_Operation), kept on ExtractApplication. Besides
 * the base class's cookies it sends the browser's "__uuid" cookie, which FinePublish reads from the
 * site's page into ExtractApplication.Instance.Uuid, so posts carry the same visitor id as the page.
 */
using System;
using System.Net;

namespace MELVITIA.Housing.Core
{
    public class BXWHttpHelper : HttpHelper
    {
        public override void AddCookString(string url, HttpWebRequest req)
        {
            string uuid = ExtractApplication.Instance.Uuid;
            if (!string.IsNullOrEmpty(uuid))
                req.CookieContainer.Add(new Cookie("__uuid", uuid, "/", new Uri(url).Host));
            base.AddCookString(url, req);
        }
    }
}
