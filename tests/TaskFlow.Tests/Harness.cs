using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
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
        public PhoneProcess Phone { get; }
        public string Screen { get; private set; }

        /// <param name="dataFile">Seed data for the server instead of its own data.json.</param>
        public Harness(string dataFile = null)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _server = TaskFlowServer.Program.Create(new[] { "--urls", Url.TrimEnd('/') }, dataFile);
            _server.StartAsync().Wait();
            DataDir = Path.Combine(Path.GetTempPath(), "taskflow-test-" + Guid.NewGuid().ToString("N"));
            Phone = new PhoneProcess(DataDir);
            Screen = Phone.Launch();
        }

        /// <summary>Runs device commands one after another; returns (and keeps) the last screen.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands)
                Screen = Phone.Run(command);
            return Screen;
        }

        /// <summary>A copy of the server's seed data with the given changes, in a temporary file.</summary>
        public static string Seed(Action<JObject> change)
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            change(data);
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToString());
            return file;
        }

        /// <summary>The app's console output so far.</summary>
        public string Logcat()
        {
            using var stream = new FileStream(Path.Combine(DataDir, "logcat.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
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

    /// <summary>
    /// The phone stand-in with the app in a process of its own: the device and the app are loaded anew, as a phone
    /// starts a new process for a new install, so nothing an earlier test's app left in static state carries over.
    /// </summary>
    public sealed class PhoneProcess : IDisposable
    {
        sealed class Process : AssemblyLoadContext
        {
            readonly AssemblyDependencyResolver _resolver = new AssemblyDependencyResolver(typeof(PhoneProcess).Assembly.Location);

            protected override Assembly Load(AssemblyName name)
            {
                var path = _resolver.ResolveAssemblyToPath(name);
                return path == null ? null : LoadFromAssemblyPath(path);
            }

            protected override IntPtr LoadUnmanagedDll(string name)
            {
                var path = _resolver.ResolveUnmanagedDllToPath(name);
                return path == null ? IntPtr.Zero : LoadUnmanagedDllFromPath(path);
            }
        }

        readonly Process _process = new Process();
        readonly object _phone;

        public PhoneProcess(string dataDir)
        {
            _phone = Activator.CreateInstance(Type("Device", "TaskFlow.Device.Phone"), dataDir);
        }

        public string Launch() => (string)_phone.GetType().GetMethod("Launch").Invoke(_phone, null);

        public string Run(string command) => (string)_phone.GetType().GetMethod("Run").Invoke(_phone, new object[] { command });

        /// <summary>A static property of the app's process, e.g. the app's settings or its database.</summary>
        public dynamic Static(string assembly, string type, string property) => Type(assembly, type).GetProperty(property).GetValue(null);

        Type Type(string assembly, string name) => _process.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name, true);

        public void Dispose() => ((IDisposable)_phone).Dispose();
    }
}
