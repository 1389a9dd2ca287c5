/*
 * Holds a cookie and user agent and uses them to build POST requests carrying a UTF-8 JSON body.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace GardeTix
{
    /// <summary>
    /// 封装http请求，附带cookie和浏览器标识
    /// </summary>
    public class EvnovexWget
    {
        private string Cookie = "";
        private string UserAgent = "";
        public EvnovexWget(string cookie, string userAgent)
        {
            Cookie = cookie;
            UserAgent = userAgent;
        }

        /// <summary>
        /// 打包一个POST json的请求，数据以utf-8写入请求流，GetResponse时发送
        /// </summary>
        public HttpWebRequest PackHWQ(string url, string data)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/json; charset=utf-8";
            // An empty cookie or user agent leaves that header unset.
            if (Cookie != "") req.Headers["Cookie"] = Cookie;
            if (UserAgent != "") req.UserAgent = UserAgent;
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            // Headers are set before GetRequestStream because HttpWebRequest refuses header
            // changes once the request stream is taken; the caller still calls GetResponse for the
            // reply.
            using (Stream stream = req.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            return req;
        }
    }
}
