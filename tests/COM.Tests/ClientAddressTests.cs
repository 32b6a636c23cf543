/*
 * Checks how T2Operate finds the client's MAC and IP. Page serves a fixed text over HTTP on a free
 * loopback port. ClientIPWith writes a copy of the test configuration with ChaIP set to the given
 * semicolon-separated URLs. It then runs GetMacAndIP in a fresh AppDomain that reads that copy and
 * returns the GlobalData.ClientIP seen there. The tests expect the first page whose text holds a
 * valid address to win. When no page gives one, or ChaIP is empty, the expected result is
 * GetLocalIp.
 */
using COM.Model;
using COM.T2;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace COM.Tests
{
    public class ClientAddressTests
    {
        /// <summary>
        /// A page on 127.0.0.1 that answers a POST with the given text.
        /// </summary>
        private sealed class Page : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public Page(string text)
            {
                // Binding port 0 lets the system pick a free port. The probe is stopped so that
                // HttpListener can take the same port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/ip/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // Requests are served on a pool thread until Dispose closes the listener.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try
                        {
                            // GetContext throws once the listener is closed, and the catch below
                            // ends the loop.
                            context = listener.GetContext();
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        // Only a POST gets the text; any other method gets an empty body.
                        byte[] body = Encoding.ASCII.GetBytes(context.Request.HttpMethod == "POST" ? text : "");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
            }

            public string Url { get; private set; }

            public void Dispose()
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Runs GetMacAndIP in a domain of its own, whose configuration is the test assembly's with
        /// this ChaIP: a process reads its own configuration only once.
        /// </summary>
        public class Client : MarshalByRefObject
        {
            /// <summary>
            /// Client derives from MarshalByRefObject, so the caller holds a proxy and this runs in
            /// the new domain, reading that domain's own GlobalData.
            /// </summary>
            public string GetMacAndIP()
            {
                T2Operate.GetMacAndIP();
                return GlobalData.ClientIP;
            }
        }

        private static string ClientIPWith(string chaIP)
        {
            // SelectSingleNode gives null when the configuration has no ChaIP entry, and
            // SetAttribute then throws a NullReferenceException.
            var config = new XmlDocument();
            config.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            ((XmlElement)config.SelectSingleNode("configuration/appSettings/add[@key='ChaIP']")).SetAttribute("value", chaIP);
            // The copy is saved beside the test binaries and overwritten on each call.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChaIP.config");
            config.Save(path);
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = path };
            AppDomain domain = AppDomain.CreateDomain("ChaIP", null, setup);
            try
            {
                var client = (Client)domain.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName);
                return client.GetMacAndIP();
            }
            finally
            {
                // Unloading in finally drops the domain and its statics even when the call throws.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void MacComesFromIpconfigThroughTheShell()
        {
            // Lists each adapter's address, skipping those of type 772, uppercased and with dashes
            // in place of colons, which is the form ClientMAC is expected in.
            var adapters = Directory.GetDirectories("/sys/class/net")
                .Where(d => File.ReadAllText(Path.Combine(d, "type")).Trim() != "772")
                .Select(d => File.ReadAllText(Path.Combine(d, "address")).Trim().ToUpperInvariant().Replace(':', '-'));
            // The field is cleared so that a value left by an earlier test cannot pass the
            // assertion.
            GlobalData.ClientMAC = null;

            T2Operate.GetMacByIpConfig();

            Assert.Contains(GlobalData.ClientMAC, adapters);
        }

        [Fact]
        public void PublicAddressComesFromTheFirstPageThatHasOne()
        {
            using (var empty = new Page("<html>busy</html>"))
            using (var page = new Page("<html>Your address: [198.51.100.7]</html>"))
            {
                // The first page answers without an address, so the address comes from the second
                // page in the list.
                Assert.Equal("198.51.100.7", ClientIPWith(empty.Url + ";" + page.Url));
            }
        }

        [Fact]
        public void LocalAddressWithoutAnAnswerOrASetting()
        {
            using (var empty = new Page("<html>999.1.1.1</html>"))
            {
                // A page whose text holds no valid address gives the local address.
                Assert.Equal(T2Operate.GetLocalIp(), ClientIPWith(empty.Url));
            }
            // An empty ChaIP gives the local address without asking any page.
            Assert.Equal(T2Operate.GetLocalIp(), ClientIPWith(""));
        }
    }
}
