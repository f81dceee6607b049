using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MELVITIA.SMS;

namespace MELVITIA.Tests.SMS
{
    /// <summary>
    /// Starts the web stand-in (stubs/web/server.py) on a free port and points the SMS service URL
    /// at it, as a host program's config would.
    /// </summary>
    public class SmsServiceFixture : IDisposable
    {
        private readonly Process server;
        private readonly List<string> output = new List<string>();

        public SmsServiceFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "MELVITIA.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo psi = new ProcessStartInfo("python3", "stubs/web/server.py " + port);
            psi.WorkingDirectory = root;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            server = Process.Start(psi);
            ManualResetEvent listening = new ManualResetEvent(false);
            server.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data); listening.Set(); };
            server.BeginOutputReadLine();
            listening.WaitOne(10000); // "stand-in listening on ..."
            SettingsBase settings = (SettingsBase)typeof(Message).Assembly
                .GetType("MELVITIA.SMS.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["PR_SMS_SMSService_SMSManage"] = string.Format("http://127.0.0.1:{0}/SMSManage.asmx", port);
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
