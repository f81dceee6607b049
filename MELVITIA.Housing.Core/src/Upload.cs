/*
 * Posts a file as multipart/form-data, the way an HTML upload form does: every field of the
 * collection (duplicate and empty keys kept) and then one file part, with the session's cookies.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace MELVITIA.Housing.Core
{
    public static class Upload
    {
        /// <summary>
        /// 上传文件，返回以enc解码的应答（HTTP错误时为错误页，其他失败为空串）
        /// </summary>
        /// <param name="headers">extra request headers, or null</param>
        public static string PostFile(Uri url, NameValueCollection fields, string filePath, string contentType, string fileFieldName, CookieContainer cookies, NameValueCollection headers, Encoding enc)
        {
            // The boundary is built from the current tick count in hex, behind a run of dashes.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            MemoryStream body = new MemoryStream();
            // A key whose values are null still gets one empty part. A key with several values
            // gets one part per value.
            for (int i = 0; i < fields.Count; i++)
            {
                string[] values = fields.GetValues(i) ?? new string[] { "" };
                foreach (string value in values)
                    Write(body, enc, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, fields.GetKey(i), value));
            }
            // Only the file name is sent, without its directory.
            Write(body, enc, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
                boundary, fileFieldName, Path.GetFileName(filePath), contentType));
            // The whole body is built in memory first so that ContentLength can be set before
            // sending. A read error here is thrown to the caller, because it happens outside the
            // try.
            byte[] file = File.ReadAllBytes(filePath);
            body.Write(file, 0, file.Length);
            // The closing boundary ends with "--", which marks the last part.
            Write(body, enc, string.Format("\r\n--{0}--\r\n", boundary));

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            // Without a caller container, any cookies the response sets are kept only in this
            // throwaway one.
            req.CookieContainer = cookies ?? new CookieContainer();
            // The body is sent at once, without waiting for a 100 Continue reply.
            req.ServicePoint.Expect100Continue = false;
            if (headers != null)
                req.Headers.Add(headers);
            byte[] data = body.ToArray();
            req.ContentLength = data.Length;
            try
            {
                using (Stream s = req.GetRequestStream())
                    s.Write(data, 0, data.Length);
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    return enc.GetString(HttpHelper.ReadBody(resp));
            }
            catch (WebException ex)
            {
                // A WebException with no response, such as a connection failure, gives an empty
                // string. A response with an error status is read and decoded like a normal reply.
                if (ex.Response == null)
                    return "";
                using (HttpWebResponse resp = (HttpWebResponse)ex.Response)
                    return enc.GetString(HttpHelper.ReadBody(resp));
            }
        }

        /// <summary>
        /// Encodes with the caller's encoding, so part headers and field values use the same
        /// encoding as the reply.
        /// </summary>
        private static void Write(Stream s, Encoding enc, string text)
        {
            byte[] b = enc.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
