/*
 * Runs the updater end to end. UpdateFixture builds a temporary app folder holding copies of the
 * test binaries and a compiled Driver.exe, points the driver's config at a local Python web server
 * on a free port, and starts that server over a packages folder. Each test lays out package
 * versions with Package, then Run writes update.xml and a restart probe script and starts the
 * driver under mono. The tests then check the installed files, the version in update.xml and
 * whether the probe's marker file appeared. All tests share one fixture, and a random app name per
 * test keeps their packages and markers apart.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using MELVITIA.Update;
using Xunit;

namespace MELVITIA.Tests.Update
{
    /// <summary>
    /// The web stand-in (stubs/web) on a free port over a packages folder of its own, and an
    /// application folder holding the updater, with a driver exe that runs the updater's own
    /// Program.Main and answers its message boxes (the updater works in its exe's folder).
    /// </summary>
    public class UpdateFixture : IDisposable
    {
        /// <summary>
        /// Root is the checkout folder found by walking up from the test binaries; Temp contains
        /// Packages, which is handed to the server, and AppDir, where the updater runs.
        /// </summary>
        public readonly string Root, Temp, Packages, AppDir;
        private readonly Process server;

        /// <summary>
        /// A WinForms timer fires every 200 ms and sets DialogResult.Yes on every open modal form,
        /// so the run needs no user; the driver then invokes the updater assembly's entry point
        /// with its own arguments.
        /// </summary>
        private const string Driver = @"using System.Linq; using System.Windows.Forms;
static class Driver {
    static void Main(string[] args) {
        Timer t = new Timer(); t.Interval = 200;
        t.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = DialogResult.Yes; };
        t.Start();
        typeof(MELVITIA.Update.FrmMain).Assembly.EntryPoint.Invoke(null, new object[] { args });
    }
}";

        public UpdateFixture()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "stubs/web/server.py")))
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            // Gives one folder per fixture, named "upd-" plus 32 hex digits.
            Temp = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
            Packages = Path.Combine(Temp, "packages");
            AppDir = Path.Combine(Temp, "app");
            Directory.CreateDirectory(Packages);
            Directory.CreateDirectory(AppDir);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Copies every DLL beside the tests so both Driver.exe and the updater resolve their
            // references from AppDir.
            foreach (string f in Directory.GetFiles(bin, "*.dll"))
                File.Copy(f, Path.Combine(AppDir, Path.GetFileName(f)));
            File.Copy(Path.Combine(bin, "MELVITIA.Update.exe"), Path.Combine(AppDir, "MELVITIA.Update.exe"));
            // The updater exe is referenced so the driver's typeof(MELVITIA.Update.FrmMain)
            // compiles.
            CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Windows.Forms.dll",
                Path.Combine(AppDir, "MELVITIA.Update.exe") }, Path.Combine(AppDir, "Driver.exe"));
            cp.GenerateExecutable = true;
            CompilerResults cr = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(cp, Driver);
            // Any compile error fails the whole fixture, so every test in the class fails with it.
            Assert.Empty(cr.Errors);

            // Binding port 0 lets the OS choose a free port; the listener is stopped so the server
            // can bind that port.
            TcpListener l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            File.WriteAllText(Path.Combine(AppDir, "Driver.exe.config"), Regex.Replace(
                File.ReadAllText(Path.Combine(bin, "MELVITIA.Update.exe.config")), @"//[^/<]+/", "//127.0.0.1:" + port + "/"));
            ProcessStartInfo psi = new ProcessStartInfo("python3", "stubs/web/server.py " + port);
            psi.WorkingDirectory = Root;
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["UPDATES_DIR"] = Packages;
            server = Process.Start(psi);
            // Tries to connect up to 50 times at 100 ms, about 5 s in all, and continues even if
            // the server never answered.
            for (int i = 0; i < 50; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            server.Kill();
            Directory.Delete(Temp, true);
        }
    }

    public class UpdateTests : IClassFixture<UpdateFixture>
    {
        private readonly UpdateFixture fx;
        /// <summary>
        /// xUnit builds an instance per test, so each test gets its own 8-hex-digit app name.
        /// </summary>
        private readonly string app = "App" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string marker;

        public UpdateTests(UpdateFixture fx)
        {
            this.fx = fx;
            // The marker is kept in Temp, outside AppDir.
            marker = Path.Combine(fx.Temp, app + ".restarted");
        }

        /// <summary>A package of app: files ("*.7z" is the stand-in's Help.7z holding Help/Help.txt) and its description.</summary>
        private void Package(string version, string json, params string[] files)
        {
            // Lays files out as Packages/<app>/<version>/, with the optional description at
            // Packages/<app>/<version>.json.
            string dir = Path.Combine(fx.Packages, app, version);
            Directory.CreateDirectory(dir);
            foreach (string f in files)
            {
                if (f.EndsWith(".7z"))
                    File.Copy(Path.Combine(fx.Root, "stubs/web/data/updates/HousingMaster/1.1/Help.7z"), Path.Combine(dir, f));
                else
                    File.WriteAllText(Path.Combine(dir, f), "text of " + f);
            }
            if (json != null) File.WriteAllText(Path.Combine(fx.Packages, app, version + ".json"), json);
        }

        private string AppFile(string name)
        {
            return Path.Combine(fx.AppDir, name);
        }

        private string VersionInUpdateXml()
        {
            return UpdateXmlSerializer.Load(AppFile("update.xml")).Version.VersionNo;
        }

        /// <summary>Starts the updater (update.xml at updateXmlVersion) with a restart probe as ProcessName; waits for it.</summary>
        private void Run(string updateXmlVersion, string versionNo, bool byWebClient)
        {
            // update.xml is rewritten on every run, so each run starts at a known version.
            File.WriteAllText(AppFile("update.xml"), "<UpdateConfig><Version><AppName>" + app
                + "</AppName><VersionNo>" + updateXmlVersion + "</VersionNo></Version></UpdateConfig>");
            // Removes Help so an earlier run's extraction can't satisfy the Help/Help.txt check.
            if (Directory.Exists(AppFile("Help"))) Directory.Delete(AppFile("Help"), true);
            string probe = AppFile(app + ".sh");
            // The probe only touches the marker, so the marker appears only if the updater starts
            // the probe.
            File.WriteAllText(probe, "#!/bin/sh\ntouch " + marker + "\n");
            Process.Start("chmod", "+x " + probe).WaitForExit();
            // Passes the app name, the current version, the probe path, and "true" to choose the
            // download way; otherwise an empty string leaves a trailing space.
            ProcessStartInfo psi = new ProcessStartInfo("mono", string.Join(" ", "Driver.exe", app, versionNo, probe, byWebClient ? "true" : ""));
            psi.WorkingDirectory = fx.AppDir;
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                // StandardError is read only for the failure message.
                if (!p.WaitForExit(60000)) p.Kill();
                Assert.True(p.HasExited, "the updater did not end by itself: " + p.StandardError.ReadToEnd());
            }
            // Waits up to 3 s for the restarted probe, which can finish after the updater exits.
            for (int i = 0; i < 30 && !File.Exists(marker); i++) Thread.Sleep(100);
        }

        [Fact]
        public void WebServiceWayInstallsNewerFilesExtracts7zAndRestarts()
        {
            Package("1.1", null, app + ".txt", app + ".7z");
            Run("1.0", "1.0", false);
            Assert.Equal("text of " + app + ".txt", File.ReadAllText(AppFile(app + ".txt")));
            Assert.True(File.Exists(AppFile("Help/Help.txt")));
            // The archive must not remain in AppDir after it is extracted.
            Assert.False(File.Exists(AppFile(app + ".7z")));
            Assert.Equal("1.1", VersionInUpdateXml());
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void DownloadWayInstallsLogsAndWritesAWholeVersionAsX0()
        {
            // A whole version "2" must be written to update.xml as "2.0".
            Package("2", "{\"Describe\": \"new help\"}", app + ".txt", app + ".7z");
            Run("1.0", "1.0", true);
            Assert.Equal("text of " + app + ".txt", File.ReadAllText(AppFile(app + ".txt")));
            Assert.True(File.Exists(AppFile("Help/Help.txt")));
            // The description text from the JSON must show up in Update/news.txt.
            Assert.Contains("new help", File.ReadAllText(AppFile("Update/news.txt")));
            Assert.Equal("2.0", VersionInUpdateXml());
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void PathOutsideTheFolderIsRefused()
        {
            // The Folder value "../" would point at Temp, so nothing may land there and the
            // version must stay 1.0.
            Package("1.1", "{\"Folder\": \"../\"}", app + ".txt");
            Run("1.0", "1.0", true);
            Assert.False(File.Exists(Path.Combine(fx.Temp, app + ".txt")));
            Assert.Equal("1.0", VersionInUpdateXml());
        }

        [Fact]
        public void NoNewerVersionInstallsNothing()
        {
            Package("1.1", null, app + ".txt");
            // Covers both ways; the marker is deleted first so each run must restart the probe by
            // itself, even when nothing is installed.
            foreach (bool byWebClient in new[] { false, true })
            {
                File.Delete(marker);
                Run("1.1", "1.1", byWebClient);
                Assert.False(File.Exists(AppFile(app + ".txt")));
                Assert.Equal("1.1", VersionInUpdateXml());
                Assert.True(File.Exists(marker));
            }
        }

        [Fact]
        public void FailedDownloadInstallsNothing()
        {
            File.WriteAllText(AppFile(app + ".txt"), "installed");
            // This creates the version folder with no files.
            Package("1.1", null);
            // listed by the service, but the server has no file to send
            Process.Start("ln", "-s missing " + Path.Combine(fx.Packages, app, "1.1", app + ".txt")).WaitForExit();
            Run("1.0", "1.0", true);
            Assert.Equal("installed", File.ReadAllText(AppFile(app + ".txt")));
            Assert.Equal("1.0", VersionInUpdateXml());
            // A failed download must not restart the app.
            Assert.False(File.Exists(marker));
        }
    }
}
