/*
 * Makes each HTTP request from this WebClient use one limit, in seconds, for both the response
 * wait and stream reads and writes.
 */
using System;
using System.Net;

namespace MELVITIA.Housing.Core 
{
    public class PRWebClient : WebClient
    {
        private int m_timeOut = 15;

        public int Timeout
        {
            get { return m_timeOut; }
            set { m_timeOut = value; }
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
            // Seconds become milliseconds: the default 15 gives 15000.
            request.Timeout = 1000 * Timeout;
            request.ReadWriteTimeout = 1000 * Timeout;
            return request;
        }
    }
}
