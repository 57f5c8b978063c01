using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using TaskFlow.Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaskFlow.Tests
{
    /// <summary>
    /// One test's world: the web service's replacement on a free 127.0.0.1 port, and a newly installed app on the
    /// phone stand-in, driven by the device's commands as a user drives it.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        readonly WebApplication _server;
        public string Url { get; }
        public string DataDir { get; }
        public Phone Phone { get; }
        public string Screen { get; private set; }

        public Harness()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _server = TaskFlowServer.Program.Create(new[] { "--urls", Url.TrimEnd('/') });
            _server.StartAsync().Wait();
            DataDir = Path.Combine(Path.GetTempPath(), "taskflow-test-" + Guid.NewGuid().ToString("N"));
            Phone = new Phone(DataDir);
            Screen = Phone.Launch();
        }

        /// <summary>Runs device commands one after another; returns (and keeps) the last screen.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands)
                Screen = Phone.Run(command);
            return Screen;
        }

        /// <summary>Connects the new install to the server (the shop set-up page).</summary>
        public string Connect() => Run($"type EntryWebShopUrl {Url}", "type EntryWebShopId 1001", "type EntryWebPassword shop1001", "tap Connect");

        /// <summary>Connects, then signs in.</summary>
        public string Login(string user = "anna", string password = "anna123")
        {
            Connect();
            return Run($"type EntryUser {user}", $"type EntryPassword {password}", "tap ButtonLogin");
        }

        public void Dispose()
        {
            Phone.Dispose();
            _server.StopAsync().Wait();
            _server.DisposeAsync().AsTask().Wait();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
