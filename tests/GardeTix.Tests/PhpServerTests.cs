/*
 * Starts a PhpServer on a free loopback port for each test and sends it calls through JwRequest,
 * EvnovexWebClient and the PHP router, covering plain and encoded bodies, argument conversion, XML
 * replies and unknown calls.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GardeTix;
using Xunit;

namespace GardeTix.Tests
{
    public class PhpServerTests : IDisposable
    {
        private PhpServer server;
        private string url;

        public PhpServerTests()
        {
            // Port 0 lets the OS pick a free port; the probe is stopped to release it before the
            // server binds it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new PhpServer(port);
            url = "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// xUnit makes a new instance per test and disposes it afterwards, so each test starts and
        /// stops its own server.
        /// </summary>
        public void Dispose()
        {
            server.Stop();
        }

        private JwRequest Req(string call, string refrm, params string[] arg)
        {
            return new JwRequest { Jw_uri = new Uri(url), Jw_call = call, Jw_arg = arg, Jw_refrm = refrm };
        }

        [Fact]
        public void GetRequestSendsPlainJson()
        {
            using (WebResponse res = Req("basename", "txt", "/a/b/file.txt").Jw_GetRequest().GetResponse())
            {
                Assert.Equal("file.txt", new StreamReader(res.GetResponseStream()).ReadToEnd());
            }
        }

        [Fact]
        public void WebClientEncodedAndPlain()
        {
            // Arguments travel as strings; "2" and "3" become the ints of substr, giving "cde"
            // encoded and plain.
            JwRequest req = Req("substr", "txt", "abcdef", "2", "3");
            Assert.Equal("cde", new EvnovexWebClient(req).Jw_GetString(true));
            Assert.Equal("cde", new EvnovexWebClient(req).Jw_GetString(false));
        }

        [Fact]
        public async Task WebClientAsync()
        {
            // /o+/i ignores case, so "Oo" and "oo" each become 0.
            JwRequest req = Req("preg_replace", "txt", "/o+/i", "0", "fOoBoo");
            Assert.Equal("f0B0", await new EvnovexWebClient(req).Jw_GetStringAsync());
        }

        [Fact]
        public async Task RouterPhpAsksForXml()
        {
            EvnovexRouterPhp.evnovexUrl = url;
            string xml = await Req("basename", null, @"C:\dir\中文.txt").Jw_PhpAsync();
            Assert.Contains("<mess>ok!</mess><data>中文.txt</data>", xml);
        }

        [Fact]
        public void UnknownFunctionIsAnError()
        {
            Assert.Contains("<mess>err!</mess>", new EvnovexWebClient(Req("no_such_call", "txt", "x")).Jw_GetString());
        }
    }
}
