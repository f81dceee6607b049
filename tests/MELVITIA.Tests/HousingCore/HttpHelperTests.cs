/*
 * Tests HttpHelper against an in-process HttpListener on the loopback address. A background thread
 * answers each request by its path: a page with a GB2312 charset header, one that names the
 * charset only in a meta tag, a plain UTF-8 page, a 302 redirect, a login that sets a cookie, and
 * a POST echo that answers 403 without that cookie. Each test instance starts its own listener on
 * a free port and closes it in Dispose, which also makes the serving loop exit.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MELVITIA.Housing.Core;
using Xunit;

namespace MELVITIA.Tests.HousingCore
{
    /// <summary>
    /// HttpHelper against a small HttpListener on 127.0.0.1 that answers by path.
    /// </summary>
    public class HttpHelperTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;

        public HttpHelperTests()
        {
            // Binding to port 0 lets the operating system choose a free port; the port is read,
            // then released so the HttpListener can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            root = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(root);
            listener.Start();
            // It is a background thread, so a listener left running never keeps the test process
            // alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                // GetContext throws once the listener is closed, and the thread ends there.
                try { c = listener.GetContext(); }
                catch { return; }
                Encoding gb = Encoding.GetEncoding("gb2312");
                byte[] body;
                switch (c.Request.Url.AbsolutePath)
                {
                    case "/header":
                        c.Response.ContentType = "text/html; charset=gb2312";
                        body = gb.GetBytes("<p>你好</p>");
                        break;
                    case "/meta":
                        c.Response.ContentType = "text/html";
                        body = gb.GetBytes("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\"><p>你好</p>");
                        break;
                    case "/moved":
                        c.Response.StatusCode = 302;
                        c.Response.RedirectLocation = root + "header";
                        body = Encoding.UTF8.GetBytes("<a href=\"/header\">/header</a>");
                        break;
                    case "/login":
                        // The cookie's value is the u query parameter, so a later POST echoes
                        // which login set it.
                        c.Response.AppendCookie(new Cookie("sid", c.Request.QueryString["u"], "/"));
                        body = new byte[0];
                        break;
                    case "/post":
                        string form = new System.IO.StreamReader(c.Request.InputStream).ReadToEnd();
                        Cookie sid = c.Request.Cookies["sid"];
                        // Without the cookie the status is 403, but the body still echoes the
                        // method and the form.
                        c.Response.StatusCode = sid == null ? 403 : 200;
                        body = Encoding.UTF8.GetBytes(c.Request.HttpMethod + " " + form + " sid=" + (sid == null ? "" : sid.Value));
                        break;
                    default:
                        c.Response.ContentType = "text/html";
                        body = Encoding.UTF8.GetBytes("<p>你好</p>");
                        break;
                }
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
        }

        [Theory]
        [InlineData("header")]
        [InlineData("meta")]
        [InlineData("plain")]
        public void DecodesByHeaderElseMetaElseUtf8(string path)
        {
            // The same Chinese text must come back whether the charset is named in the header,
            // only in a meta tag, or nowhere at all (UTF-8).
            Assert.Contains("<p>你好</p>", new HttpHelper().GetDataFromUrl(root + path));
        }

        [Fact]
        public void ReturnsTheBodyOfARedirectUnlessAllowed()
        {
            HttpHelper h = new HttpHelper();
            // By default the 302 is not followed and its own body is returned; with
            // AllowAutoRedirect set, the redirected page comes back instead.
            Assert.Equal("<a href=\"/header\">/header</a>", h.GetDataFromUrl(root + "moved"));
            h.AllowAutoRedirect = true;
            Assert.Contains("你好", h.GetDataFromUrl(root + "moved"));
        }

        [Fact]
        public void KeepsTheSessionCookieAndGivesTheErrorPageBody()
        {
            HttpHelper h = new HttpHelper();
            // The first POST carries no cookie and gets a 403, yet the helper still returns the
            // body; after the login, the same instance sends sid=u1, so cookies persist across
            // calls on one HttpHelper.
            Assert.Equal("POST a=1&b=2 sid=", h.PostDataToUrl("a=1&b=2", root + "post"));
            h.GetDataFromUrl(root + "login?u=u1");
            Assert.Equal("POST a=1 sid=u1", h.PostDataToUrl("a=1", root + "post"));
        }

        [Fact]
        public void GivesEmptyStringWhenTheServerCannotBeReached()
        {
            // With the listener closed the connection fails, and the helper returns an empty
            // string instead of throwing.
            listener.Close();
            Assert.Equal("", new HttpHelper().GetDataFromUrl(root + "header"));
        }
    }
}
