using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The server stand-in, run as its own process on a free loopback port, with a fresh data folder.
    public sealed class ServerFixture : IDisposable
    {
        public const string User = "tester", Password = "secret";
        public readonly string Url, DataFolder;
        readonly Process process;

        public ServerFixture()
        {
            // Binding to port 0 lets the system pick a free port, and the listener is stopped so
            // the server can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            DataFolder = Directory.CreateTempSubdirectory("server-").FullName;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--port", port.ToString(), "--data", DataFolder, "--user", User, "--password", Password })
                start.ArgumentList.Add(a);
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { };
            // Standard output is read into an empty handler so it keeps draining.
            process.BeginOutputReadLine();
            using var http = new HttpClient();
            // Tries up to 200 times, 100 ms apart, which is about 20 seconds. Any HTTP response
            // counts as started, and a refused connection surfaces from Result as an
            // AggregateException.
            for (int i = 0; i < 200; i++)
            {
                try { http.GetAsync(Url + "/api/project/getsearchitem?projectId=none").Result.Dispose(); return; }
                catch (AggregateException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("server stand-in did not start");
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree.
            if (!process.HasExited) process.Kill(true);
            process.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
