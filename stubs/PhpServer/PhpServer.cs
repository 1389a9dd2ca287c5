// 桩程序：代替无法获得的PHP框架服务端，只在本机回环地址上监听，供JwRequest、EvnovexWebClient、EvnovexRouterPhp调用测试
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GardeTix
{
    /// <summary>
    /// php框架服务端的替身：解码请求，调用EvnovexPhp的同名函数，按refrm返回xml或文本
    /// </summary>
    public class PhpServer
    {
        private HttpListener Listener = new HttpListener();

        /// <summary>
        /// 启动：dotnet run --project stubs/PhpServer -- 端口
        /// </summary>
        public static void Main(string[] args)
        {
            new PhpServer(int.Parse(args[0]));
            Console.WriteLine("PhpServer listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// 在http://127.0.0.1:端口/ 上开始监听
        /// </summary>
        public PhpServer(int port)
        {
            Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Listener.Start();
            Task.Run(Loop);
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            Listener.Close();
        }

        private async Task Loop()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext ctx = await Listener.GetContextAsync();
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string ret;
                try
                {
                    ret = Answer(body, ctx.Request.QueryString["encodeCall"]);
                }
                catch (Exception)
                {
                    ret = EvnovexSys.retMess("err!", "call failed").ToStr();
                }
                byte[] bytes = Encoding.UTF8.GetBytes(ret);
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        /// <summary>
        /// 处理一个请求体，key是encodeCall参数（未加密时为null）
        /// </summary>
        private static string Answer(string body, string key)
        {
            if (key != null)
            {
                body = EvnovexTools.EvnovexDecode(body, key);
                if (body == null || EvnovexTools.time33(body) != key) return EvnovexSys.retMess("err!", "wrong key").ToStr();
            }
            JObject req;
            try
            {
                req = JObject.Parse(body);
            }
            catch (JsonException)
            {
                return EvnovexSys.retMess("err!", "bad json").ToStr();
            }
            string call = (string)req["call"];
            string[] arg = req["arg"].ToObject<string[]>() ?? new string[0];
            foreach (MethodInfo m in typeof(EvnovexPhp).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(x => x.Name == call))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (arg.Length > ps.Length || ps.Skip(arg.Length).Any(p => !p.IsOptional)) continue;
                object[] vals;
                try
                {
                    vals = ps.Select((p, i) => i < arg.Length ? Convert.ChangeType(arg[i], p.ParameterType) : p.DefaultValue).ToArray();
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                    continue;
                }
                object result = m.Invoke(null, vals);
                if ((string)req["refrm"] == "xml") return EvnovexSys.retMess(result).ToStr();
                return result as string ?? EvnovexPhp.json_encode(result, true);
            }
            return EvnovexSys.retMess("err!", "no such function: " + call).ToStr();
        }
    }
}
