using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The programs' state (ExtractApplication, the proxy, the stand-in) is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELVITIA.Tests
{
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebStandIn>
    {
    }

    /// <summary>
    /// Starts the web stand-in (stubs/web/server.py) on a free port and makes it this process's
    /// HTTP proxy, as http_proxy does for the programs, so the sites' own URLs reach it. One for
    /// all the test classes of the "web" collection.
    /// </summary>
    public class WebStandIn : IDisposable
    {
        private readonly Process server;
        private readonly List<string> output = new List<string>();

        public WebStandIn()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "MELVITIA.sln")))
                Root = Path.GetDirectoryName(Root.TrimEnd('/', '\\'));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo psi = new ProcessStartInfo("python3", "stubs/web/server.py " + Port);
            psi.WorkingDirectory = Root;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            server = Process.Start(psi);
            ManualResetEvent listening = new ManualResetEvent(false);
            server.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data); listening.Set(); };
            server.BeginOutputReadLine();
            listening.WaitOne(10000); // "stand-in listening on ..."
            WebRequest.DefaultWebProxy = new WebProxy(Url, true);
            // HousingMaster.exe.config beside the tests names the stand-in's port too.
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HousingMaster.exe.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"127\.0\.0\.1:\d+", "127.0.0.1:" + Port));
        }

        /// <summary>
        /// The checkout's root folder.
        /// </summary>
        public string Root { get; private set; }

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>
        /// A site module's state (/_state/&lt;module&gt;), parsed from its JSON.
        /// </summary>
        public Dictionary<string, object> State(string module)
        {
            WebClient client = new WebClient { Encoding = System.Text.Encoding.UTF8 };
            return (Dictionary<string, object>)new System.Web.Script.Serialization.JavaScriptSerializer()
                .DeserializeObject(client.DownloadString(Url + "/_state/" + module));
        }

        /// <summary>
        /// A module's listings of one account, in the order published.
        /// </summary>
        public List<dynamic> Listings(string module, string user)
        {
            return ((Dictionary<string, object>)State(module)["listings"]).Values.Cast<dynamic>().Where(l => l["account"] == user).ToList();
        }

        /// <summary>
        /// What the stand-in printed since it started listening.
        /// </summary>
        public string Output
        {
            get { lock (output) return string.Join("\n", output); }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
