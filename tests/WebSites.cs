using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the sites' stand-in (stubs/websites/server.py) on a free port, has Mono trust its CA
    /// (cert-sync --user) and sends every web request of the test process through it.
    /// </summary>
    public sealed class WebSites : IDisposable
    {
        private readonly Process server;
        public string Proxy { get; }

        public WebSites()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "websites", "server.py")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)) ?? throw new FileNotFoundException("stubs/websites/server.py");
            string sites = Path.Combine(dir, "stubs", "websites");
            server = Process.Start(new ProcessStartInfo("python3", "server.py 0")
            {
                WorkingDirectory = sites, UseShellExecute = false, RedirectStandardOutput = true
            });
            string ready = server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("the stand-in did not start");
            Proxy = "http://" + ready.Substring(ready.LastIndexOf(' ') + 1);
            using (var sync = Process.Start(new ProcessStartInfo("cert-sync", "--user " + Path.Combine(sites, ".ca", "ca.pem"))
            { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                sync.StandardOutput.ReadToEnd();
                sync.WaitForExit();
            }
            Environment.SetEnvironmentVariable("http_proxy", Proxy);
            Environment.SetEnvironmentVariable("https_proxy", Proxy);
            // Mono reads http_proxy once, at the first request of the process: set it here as well.
            WebRequest.DefaultWebProxy = new WebProxy(Proxy);
        }

        /// <summary>
        /// Runs a script with every web request sent to a closed port on this machine, as when the
        /// sites cannot be reached.
        /// </summary>
        public static SolsaRen.CRVariable RunUnreachable(string script, out string output)
        {
            var closed = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            try { return ScriptHost.Run(script, out output); }
            finally { WebRequest.DefaultWebProxy = proxy; }
        }

        public void Dispose()
        {
            if (!server.HasExited) server.Kill();
            server.Dispose();
        }
    }

    [CollectionDefinition("websites")]
    public class WebSitesCollection : ICollectionFixture<WebSites>
    {
    }
}
