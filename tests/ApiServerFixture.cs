using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Starts the stand-in web API (stubs/ApiServer, a net10.0 program) on a free loopback port and
    /// stops it on dispose. Start(...) passes settings that override its own, e.g. "--StandIn:AccessTokenSeconds=2".
    /// </summary>
    public sealed class ApiServerFixture : IDisposable
    {
        public const string UserName = "inspector";
        public const string Password = "Inspect#2024";

        private readonly Process _process;

        public string BaseUrl { get; }

        public ApiServerFixture() : this(new string[0]) { }

        public static ApiServerFixture Start(params string[] settings) => new ApiServerFixture(settings);

        private ApiServerFixture(string[] settings)
        {
            string project = FindProjectFolder();
            string dll = FindDll(project);
            if (dll == null)
            {
                Run("dotnet", "build \"" + project + "\"");
                dll = FindDll(project) ?? throw new InvalidOperationException("stubs/ApiServer did not build.");
            }

            int port = FreePort();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            var start = new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + BaseUrl.TrimEnd('/') + " " + string.Join(" ", settings))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            WaitUntilAnswering();
        }

        private void WaitUntilAnswering()
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < until && !_process.HasExited)
            {
                try
                {
                    var request = WebRequest.Create(BaseUrl + "api/OrganizationSettings/GetOrganizationSetting");
                    request.Timeout = 2000;
                    using (request.GetResponse()) return;
                }
                catch (WebException)
                {
                    Thread.Sleep(200);
                }
            }
            Dispose();
            throw new InvalidOperationException("The stand-in API did not answer at " + BaseUrl);
        }

        private static string FindProjectFolder()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string project = Path.Combine(dir.FullName, "stubs", "ApiServer");
                if (File.Exists(Path.Combine(project, "ApiServer.csproj"))) return project;
            }
            throw new DirectoryNotFoundException("stubs/ApiServer not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        private static string FindDll(string project)
        {
            string bin = Path.Combine(project, "bin");
            return Directory.Exists(bin)
                ? Directory.GetFiles(bin, "ApiServer.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault()
                : null;
        }

        private static void Run(string file, string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }))
                p.WaitForExit();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException) { }
            _process.Dispose();
        }
    }
}
