/*
 * Describes one remote call (URI, function name, string arguments, return format and token) and
 * turns it into a JSON body. The body can be sent three ways: as an HttpWebRequest built by
 * EvnovexWget, through EvnovexWebClient, or asynchronously through the static EvnovexRouterPhp.
 * The properties must be set before any method is called, because each method reads them at call
 * time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeTix
{
    /// <summary>
    /// 服务端请求服务类，使用C#方式连接php服务端
    /// </summary>
    public class JwRequest
    {

        /// <summary>
        /// 例如：Uri myUri = new Uri("http://www.contoso.com/index.htm#search");也代表：System.UriBuilder jwbuilder = new System.UriBuilder(http://www.contoso.com/index.htm#search");
        /// 代表的路径uri路径，
        /// </summary>
        public Uri Jw_uri { get; set; }

        /// <summary>
        /// 扩展功能预留的服务路由配置
        /// </summary>
        public string Jw_server_route { get; set; }

        /// <summary>
        /// 请求的php 函数名称，方法名称
        /// </summary>
        public string Jw_call { get; set; }

        /// <summary>
        /// 请求的参数，数组，多个参数
        /// </summary>
        public string[] Jw_arg { get; set; }

        /// <summary>
        /// 请求的返回类型，如果是xml类型的返回结果的数据可以使用，是c#连接服务端的一个优势，返回数据更加的丰富，类型多样化，方便复杂需求的程序开发，需要说明的是，如果是以对象方式访问php对象的，返回结果都是xml类型的
        /// </summary>
        public string Jw_refrm { get; set; }
        /// <summary>
        /// 前端访问专用的，cookie session缓存，php框架特有的，是框架php在后端处理和维护的一个变量，如果你访问到了这个变量，
        /// 服务端会返回php的GLOBALS全局变量内容，但是要求你访问的函数里面定义了global $cookie这个变量，所以前端请求需要附加的默认加上这个变量
        /// </summary>
        public string Jw_token { get; set; }


        /// <summary>
        /// 获得json标准格式的字符串，以便传输服务端解析出源始数据，配合框架完成交互
        /// </summary>
        public string Jw_GetJson()
        {
            // Only call, arg, refrm and token go into the JSON; Jw_uri and Jw_server_route are not
            // included.
            var jarr = new System.Collections.Generic.Dictionary<string, Object>();
            jarr["call"] = Jw_call;
            jarr["arg"] = Jw_arg;
            jarr["refrm"] = Jw_refrm;
            jarr["token"] = Jw_token;
            return EvnovexPhp.json_encode(jarr, true);
        }

        /// <summary>
        /// 获得引擎请求对象，需要注意的是，如果你返回的是string与字符串类型，请Accept不传，json类型请求还是html类型请求需要注意区分
        /// </summary>
        public System.Net.HttpWebRequest Jw_GetRequest(EvnovexWget wget=null)
        {
            string jstr = Jw_GetJson();
            // With no EvnovexWget supplied, one is created with two empty strings. PackHWQ
            // receives the URI text and the JSON body.
            if (wget == null) wget = new EvnovexWget("", "");
            return wget.PackHWQ(Jw_uri.ToString(), jstr);
        }
        /// <summary>
        /// 异步调用php
        /// </summary>
        public async Task<string> Jw_PhpAsync(bool is_encode = true,bool is_new_object=false)
        {
            // The client choice and the encoding flag are stored on the static EvnovexRouterPhp
            // before the call, so they also apply to any later call that reads them. Jw_refrm
            // defaults to "xml", and that default stays set on this instance.
            EvnovexRouterPhp.MkHttpClien(is_new_object);
            EvnovexRouterPhp.evnovexIsEncode = is_encode;
            if (Jw_refrm == null) Jw_refrm = "xml";
            // Jw_uri is not passed here; the call is routed only by function name, arguments,
            // token and return format.
            return await EvnovexRouterPhp.JsonRouterPhpAsync(Jw_call, Jw_arg, Jw_token,null,Jw_refrm);
        }
    }
}
