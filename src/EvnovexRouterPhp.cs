/*
 * Sends a PHP call as JSON over one shared HttpClient and returns the reply text. With
 * evnovexIsEncode set, a time33 hash of the JSON is both the encodeCall query value and the
 * EvnovexEncode key for the body. A null url falls back to evnovexUrl, which must be set first.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace GardeTix
{
    /// <summary>
    /// 异步路由调用php服务端
    /// </summary>
    public class EvnovexRouterPhp
    {
        private static HttpClient Client = null;
        /// <summary>
        /// 是否加密传输
        /// </summary>
        public static bool evnovexIsEncode = true;
        /// <summary>
        /// php服务端地址，调用时url为null就用它
        /// </summary>
        public static string evnovexUrl = null;

        /// <summary>
        /// 创建共用的HttpClient，没有时或者要求新建时创建
        /// </summary>
        public static void MkHttpClien(bool is_new_object)
        {
            if (Client == null || is_new_object) Client = new HttpClient();
        }

        /// <summary>
        /// 异步调用php函数，返回服务端的应答文本
        /// </summary>
        public static async Task<string> JsonRouterPhpAsync(string call, string[] arg, string token, string url, string refrm)
        {
            MkHttpClien(false);
            JwRequest req = new JwRequest { Jw_call = call, Jw_arg = arg, Jw_token = token, Jw_refrm = refrm };
            string jstr = req.Jw_GetJson();
            if (url == null) url = evnovexUrl;
            if (evnovexIsEncode)
            {
                string key = EvnovexTools.time33(jstr);
                Uri uri = new Uri(url);
                url = uri.GetLeftPart(UriPartial.Query) + (uri.Query == "" ? "?" : "&") + "encodeCall=" + key;
                jstr = EvnovexTools.EvnovexEncode(jstr, key);
            }
            HttpResponseMessage res = await Client.PostAsync(url, new StringContent(jstr, Encoding.UTF8, "application/json"));
            return await res.Content.ReadAsStringAsync();
        }
    }
}
