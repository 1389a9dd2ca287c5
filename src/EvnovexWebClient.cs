/*
 * A WebClient that sends a JwRequest's JSON body to its URI and returns the response text. The
 * constructor copies the headers built by JwRequest.Jw_GetRequest. When encoding is on, the time33
 * hash of the JSON is both added to the query as encodeCall and used as the EvnovexEncode key for
 * the body.
 */
using System;
using System.Threading.Tasks;
using System.Net;

namespace GardeTix
{
    public class EvnovexWebClient:WebClient
    {

        private JwRequest _jwRequest = null;
        public EvnovexWebClient(JwRequest jwRequest):base()
        {
            _jwRequest = jwRequest;
            // Takes the headers prepared by EvnovexWget for this request, so every later upload
            // sends them.
            Headers = _jwRequest.Jw_GetRequest().Headers;

        }

        public string Jw_GetString(bool is_encode=true)
        {
            string phpProUrl = _jwRequest.Jw_uri.ToString();
            string jstr = _jwRequest.Jw_GetJson();
            if (is_encode)
            {
                string key = EvnovexTools.time33(jstr);
                // GetLeftPart(UriPartial.Query) keeps the scheme, host, path and query but drops
                // any fragment; encodeCall is then added with ? or & depending on whether a query
                // already exists.
                phpProUrl = _jwRequest.Jw_uri.GetLeftPart(UriPartial.Query) + (_jwRequest.Jw_uri.Query == "" ? "?" : "&") + "encodeCall=" + key;
                jstr = EvnovexTools.EvnovexEncode(jstr, key);
            }
            // UploadString sends the body with POST by default and returns the response as a
            // string.
            return UploadString(phpProUrl, jstr);
        }
        public async Task<string> Jw_GetStringAsync(bool is_encode=true)
        {
            string phpProUrl = _jwRequest.Jw_uri.ToString();
            string jstr = _jwRequest.Jw_GetJson();
            if (is_encode)
            {
                string key = EvnovexTools.time33(jstr);
                phpProUrl = _jwRequest.Jw_uri.GetLeftPart(UriPartial.Query) + (_jwRequest.Jw_uri.Query == "" ? "?" : "&") + "encodeCall=" + key;
                jstr = EvnovexTools.EvnovexEncode(jstr, key);
            }
            // Same steps as Jw_GetString, but the upload is awaited instead of blocking the
            // calling thread.
            return await UploadStringTaskAsync(phpProUrl, jstr);
        }
        
    }
}
