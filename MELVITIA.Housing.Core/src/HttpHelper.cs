/*
 * One browser-like session over HTTP: every request of an instance shares one cookie jar, so a
 * login made through it is carried by the later calls. Redirects are not followed unless
 * AllowAutoRedirect is set, and the body of a 3xx then comes back as it is. Replies are decoded by
 * the charset of the Content-Type header, else that of the page's meta tag, else as UTF-8. No call
 * returns null: an HTTP error gives the error page's body, any other failure "".
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace MELVITIA.Housing.Core
{
    public class HttpHelper
    {
        private CookieContainer m_cookieContainer = new CookieContainer();
        private string m_referer = "";
        private string m_accept = "*/*";
        private string m_userAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0)";
        private string m_contentType = "application/x-www-form-urlencoded";
        private string m_origin = "";
        private bool m_allowAutoRedirect = false;
        private int m_timeOut = 30000;
        private string m_cookieString = "";

        /// <summary>
        /// 会话Cookie
        /// </summary>
        public CookieContainer HttpCookieContainer
        {
            get { return m_cookieContainer; }
            set { m_cookieContainer = value; }
        }

        public string Referer
        {
            get { return m_referer; }
            set { m_referer = value; }
        }

        public string Accept
        {
            get { return m_accept; }
            set { m_accept = value; }
        }

        public string UserAgent
        {
            get { return m_userAgent; }
            set { m_userAgent = value; }
        }

        /// <summary>
        /// Content-Type of the posted data.
        /// </summary>
        public string ContentType
        {
            get { return m_contentType; }
            set { m_contentType = value; }
        }

        public string Origin
        {
            get { return m_origin; }
            set { m_origin = value; }
        }

        /// <summary>
        /// 是否跟随重定向（默认否）
        /// </summary>
        public bool AllowAutoRedirect
        {
            get { return m_allowAutoRedirect; }
            set { m_allowAutoRedirect = value; }
        }

        /// <summary>
        /// 超时（毫秒）
        /// </summary>
        public int TimeOut
        {
            get { return m_timeOut; }
            set { m_timeOut = value; }
        }

        /// <summary>
        /// Cookies to send besides the jar's, as "name=value; name=value" (subclasses may read
        /// another form).
        /// </summary>
        public string CookieString
        {
            get { return m_cookieString; }
            set { m_cookieString = value; }
        }

        /// <summary>
        /// Called before each request, with req.CookieContainer already set to the session's jar:
        /// adds the cookies of CookieString for the request's host.
        /// </summary>
        public virtual void AddCookString(string url, HttpWebRequest req)
        {
            if (string.IsNullOrEmpty(CookieString))
                return;
            foreach (string pair in CookieString.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0)
                    continue;
                try
                {
                    req.CookieContainer.Add(new Cookie(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim(), "/", new Uri(url).Host));
                }
                catch (CookieException) { }
            }
        }

        public string GetDataFromUrl(string url)
        {
            return Request(url, null);
        }

        /// <summary>
        /// 提交表单数据
        /// </summary>
        public string PostDataToUrl(string postData, string url)
        {
            return Request(url, postData);
        }

        /// <summary>
        /// 获取图片（验证码），失败返回null
        /// </summary>
        public Image GetImageDataFromUrl(string url)
        {
            try
            {
                using (HttpWebResponse resp = Send(url, null))
                using (MemoryStream ms = new MemoryStream(ReadBody(resp)))
                using (Image img = Image.FromStream(ms))
                    return new Bitmap(img);
            }
            catch
            {
                return null;
            }
        }

        private string Request(string url, string postData)
        {
            try
            {
                using (HttpWebResponse resp = Send(url, postData))
                    return Decode(resp);
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                    return "";
                using (HttpWebResponse resp = (HttpWebResponse)ex.Response)
                    return Decode(resp);
            }
            catch
            {
                return "";
            }
        }

        private HttpWebResponse Send(string url, string postData)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.CookieContainer = HttpCookieContainer;
            req.AllowAutoRedirect = AllowAutoRedirect;
            req.Timeout = TimeOut;
            req.ReadWriteTimeout = TimeOut;
            req.Accept = Accept;
            req.UserAgent = UserAgent;
            req.ServicePoint.Expect100Continue = false;
            if (!string.IsNullOrEmpty(Referer))
                req.Referer = Referer;
            if (!string.IsNullOrEmpty(Origin))
                req.Headers["Origin"] = Origin;
            AddCookString(url, req);
            if (postData != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(postData);
                req.Method = "POST";
                req.ContentType = ContentType;
                req.ContentLength = data.Length;
                using (Stream s = req.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }
            return (HttpWebResponse)req.GetResponse();
        }

        /// <summary>
        /// Reads the body and decodes it by the header's charset, else the meta tag's, else UTF-8.
        /// </summary>
        private static string Decode(HttpWebResponse resp)
        {
            byte[] body = ReadBody(resp);
            Match m = Regex.Match(resp.ContentType ?? "", @"charset\s*=\s*[""']?([\w-]+)", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                string head = Encoding.ASCII.GetString(body, 0, Math.Min(body.Length, 2048));
                m = Regex.Match(head, @"<meta[^>]+charset\s*=\s*[""']?([\w-]+)", RegexOptions.IgnoreCase);
            }
            Encoding enc = Encoding.UTF8;
            if (m.Success)
            {
                try { enc = Encoding.GetEncoding(m.Groups[1].Value); }
                catch (ArgumentException) { }
            }
            return enc.GetString(body);
        }

        internal static byte[] ReadBody(HttpWebResponse resp)
        {
            using (Stream s = resp.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
