// Stand-in for the Firebase SDK bindings (Common, Crashlytics, Analytics, Firestore, RemoteConfig,
// Auth, Messaging, Iid). Firestore reads <data>/firestore.json, Remote Config serves the values
// published in <data>/remote_config.json over the app's own Resources/xml defaults, Analytics and
// Crashlytics record what they are given, Messaging hands the app the messages the device is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using Android.Content;

namespace Firebase
{
    public class FirebaseOptions : Java.Lang.Object
    {
        public string ApplicationId { get; private set; }
        public string ApiKey { get; private set; }
        public string ProjectId { get; private set; }
        public string StorageBucket { get; private set; }

        /// <summary>
        /// Reads the options from the app's string resources (google_app_id, google_api_key,
        /// project_id, google_storage_bucket), or from google-services.json beside the Resources
        /// folder; null when neither has them.
        /// </summary>
        public static FirebaseOptions FromResource(Context context)
        {
            var strings = AppResources.Strings();
            if (strings.TryGetValue("google_app_id", out var appId))
            {
                strings.TryGetValue("google_api_key", out var apiKey);
                strings.TryGetValue("project_id", out var projectId);
                strings.TryGetValue("google_storage_bucket", out var bucket);
                return new FirebaseOptions { ApplicationId = appId, ApiKey = apiKey, ProjectId = projectId, StorageBucket = bucket };
            }
            // The google-services.json fallback is this stub's own; the Firebase SDK reads only
            // the string resources and returns null when google_app_id is missing.
            var resources = Android.App.Application.ResourcesDirectory;
            var json = resources == null ? null : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(resources).TrimEnd('/')), "google-services.json");
            if (json == null || !File.Exists(json))
                return null;
            using (var doc = JsonDocument.Parse(File.ReadAllText(json)))
            {
                var root = doc.RootElement;
                var project = root.GetProperty("project_info");
                var client = root.GetProperty("client")[0];
                return new FirebaseOptions
                {
                    ApplicationId = client.GetProperty("client_info").GetProperty("mobilesdk_app_id").GetString(),
                    ApiKey = client.TryGetProperty("api_key", out var keys) && keys.GetArrayLength() > 0 ? keys[0].GetProperty("current_key").GetString() : null,
                    ProjectId = project.TryGetProperty("project_id", out var id) ? id.GetString() : null,
                    StorageBucket = project.TryGetProperty("storage_bucket", out var b) ? b.GetString() : null,
                };
            }
        }

        public class Builder
        {
            readonly FirebaseOptions _options;

            public Builder(FirebaseOptions options)
            {
                _options = new FirebaseOptions { ApplicationId = options.ApplicationId, ApiKey = options.ApiKey, ProjectId = options.ProjectId, StorageBucket = options.StorageBucket };
            }

            public Builder SetProjectId(string projectId)
            {
                _options.ProjectId = projectId;
                return this;
            }

            public FirebaseOptions Build() => _options;
        }
    }

    public class FirebaseApp : Java.Lang.Object
    {
        static readonly Dictionary<string, FirebaseApp> Apps = new Dictionary<string, FirebaseApp>();

        public string Name { get; private set; }
        public FirebaseOptions Options { get; private set; }

        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options, string name)
        {
            lock (Apps)
            {
                if (Apps.ContainsKey(name))
                    throw new InvalidOperationException("FirebaseApp name " + name + " already exists!");
                var app = new FirebaseApp { Name = name, Options = options };
                Apps[name] = app;
                return app;
            }
        }
    }

    /// <summary>The app's resources as the Firebase SDK reads them.</summary>
    static class AppResources
    {
        public static Dictionary<string, string> Strings()
        {
            var result = new Dictionary<string, string>();
            var dir = Android.App.Application.ResourcesDirectory == null ? null : Path.Combine(Android.App.Application.ResourcesDirectory, "values");
            if (dir == null || !Directory.Exists(dir))
                return result;
            foreach (var file in Directory.GetFiles(dir, "*.xml"))
                foreach (var element in XDocument.Load(file).Root.Elements("string"))
                    result[(string)element.Attribute("name")] = element.Value;
            return result;
        }

        /// <summary>The name of a resource id, found in the app's generated Resource class.</summary>
        public static string ResourceName(string kind, int id)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                {
                    if (type.Name != kind || type.DeclaringType?.Name != "Resource")
                        continue;
                    foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (field.FieldType == typeof(int) && (int)field.GetValue(null) == id)
                            return field.Name;
                }
            }
            return null;
        }
    }
}

namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics
    {
        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        public bool CollectionEnabled { get; private set; }
        public string UserId { get; private set; }
        public List<string> Logs { get; } = new List<string>();
        public Dictionary<string, string> CustomKeys { get; } = new Dictionary<string, string>();
        public int ReportsSent { get; private set; }

        public void SetCrashlyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;

        public void Log(string message)
        {
            lock (Logs)
                Logs.Add(message);
        }

        public void SetCustomKey(string key, string value)
        {
            lock (CustomKeys)
                CustomKeys[key] = value;
            Console.WriteLine("FirebaseCrashlytics: custom key " + key + "=" + value);
        }

        public void SetUserId(string identifier) => UserId = identifier;

        /// <summary>
        /// Only counts calls; no report is sent.
        /// </summary>
        public void SendUnsentReports() => ReportsSent++;
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics Shared = new FirebaseAnalytics();

        /// <summary>Logged events, oldest first: name and parameters.</summary>
        public static List<(string Name, Android.OS.Bundle Parameters)> Events { get; } = new List<(string, Android.OS.Bundle)>();

        public static FirebaseAnalytics GetInstance(Context context) => Shared;

        /// <summary>
        /// Any name is accepted and recorded, whereas Firebase Analytics drops names that break its
        /// naming rules.
        /// </summary>
        public void LogEvent(string name, Android.OS.Bundle parameters)
        {
            lock (Events)
                Events.Add((name, parameters));
            Console.WriteLine("FA: Logging event: name=" + name + ", params=" + (parameters?.ToString() ?? "Bundle[]"));
        }
    }
}

namespace Firebase.Firestore
{
    public class FirebaseFirestore : Java.Lang.Object
    {
        readonly FirebaseApp _app;

        FirebaseFirestore(FirebaseApp app)
        {
            _app = app;
        }

        /// <summary>The documents: &lt;data folder&gt;/firestore.json, { "collection": { "id": { fields } } } or { "collection": [ { fields } ] }.</summary>
        public static string DataFile => Path.Combine(Android.App.Application.DataDirectory, "firestore.json");

        /// <summary>
        /// A new instance is made on every call, and the app is never read, so every app reads the
        /// same file; Firestore returns one instance per app.
        /// </summary>
        public static FirebaseFirestore GetInstance(FirebaseApp app) => new FirebaseFirestore(app);

        /// <summary>
        /// The path is used as a single top-level key of the JSON file, so a nested path such as
        /// "a/b/c" finds no documents and gives an empty result.
        /// </summary>
        public CollectionReference Collection(string collectionPath) => new CollectionReference(collectionPath);

        internal static List<DocumentSnapshot> Read(string collection)
        {
            var result = new List<DocumentSnapshot>();
            if (!File.Exists(DataFile))
                return result;
            using (var doc = JsonDocument.Parse(File.ReadAllText(DataFile)))
            {
                if (!doc.RootElement.TryGetProperty(collection, out var items))
                    return result;
                if (items.ValueKind == JsonValueKind.Array)
                {
                    // Documents in the array form get their positions as ids: "0", "1" and so on.
                    int i = 0;
                    foreach (var item in items.EnumerateArray())
                        result.Add(new DocumentSnapshot((i++).ToString(), ToData(item)));
                }
                else
                {
                    foreach (var item in items.EnumerateObject())
                        result.Add(new DocumentSnapshot(item.Name, ToData(item.Value)));
                }
            }
            return result;
        }

        static IDictionary<string, Java.Lang.Object> ToData(JsonElement element)
        {
            var data = new Dictionary<string, Java.Lang.Object>();
            foreach (var property in element.EnumerateObject())
                data[property.Name] = ToJava(property.Value);
            return data;
        }

        static Java.Lang.Object ToJava(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return new Java.Lang.Boolean(value.GetBoolean());
                case JsonValueKind.Number:
                    // Whole numbers become Long and all other numbers Double; for example, 3 gives
                    // a Long and 3.5 gives a Double.
                    return value.TryGetInt64(out var l) ? (Java.Lang.Object)new Java.Lang.Long(l) : new Java.Lang.Double(value.GetDouble());
                case JsonValueKind.String:
                    return new Java.Lang.String(value.GetString());
                case JsonValueKind.Array:
                    // Non-string items of an array are kept as their JSON text.
                    return new Android.Runtime.JavaList(value.EnumerateArray().Select(v => v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.ToString()));
                case JsonValueKind.Object:
                    // A nested object becomes a one-item list holding its JSON text, where
                    // Firestore hands over a map.
                    return new Android.Runtime.JavaList(new object[] { value.ToString() });
                default:
                    // A JSON null, like any other kind not listed, gives null.
                    return null;
            }
        }
    }

    public class CollectionReference : Java.Lang.Object
    {
        readonly string _path;

        internal CollectionReference(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The returned task is already complete, and a read or parse error becomes a failed task
        /// instead of an exception.
        /// </summary>
        public Android.Gms.Tasks.Task Get()
        {
            try
            {
                return new Android.Gms.Tasks.Task(new QuerySnapshot(FirebaseFirestore.Read(_path)));
            }
            catch (Exception ex)
            {
                return new Android.Gms.Tasks.Task(null, ex);
            }
        }
    }

    public class DocumentReference : Java.Lang.Object
    {
        readonly string _collection;
        readonly string _id;

        internal DocumentReference(string collection, string id)
        {
            _collection = collection;
            _id = id;
        }

        public Android.Gms.Tasks.Task Get()
        {
            try
            {
                var doc = FirebaseFirestore.Read(_collection).FirstOrDefault(d => d.Id == _id) ?? new DocumentSnapshot(_id, null);
                return new Android.Gms.Tasks.Task(doc);
            }
            catch (Exception ex)
            {
                return new Android.Gms.Tasks.Task(null, ex);
            }
        }
    }

    public class DocumentSnapshot : Java.Lang.Object
    {
        internal DocumentSnapshot(string id, IDictionary<string, Java.Lang.Object> data)
        {
            Id = id;
            Data = data;
        }

        public string Id { get; }

        public IDictionary<string, Java.Lang.Object> Data { get; }
    }

    public class QuerySnapshot : Java.Lang.Object
    {
        internal QuerySnapshot(IList<DocumentSnapshot> documents)
        {
            Documents = documents;
        }

        public IList<DocumentSnapshot> Documents { get; }
    }
}

namespace Firebase.RemoteConfig
{
    public class FirebaseRemoteConfigSettings : Java.Lang.Object
    {
        public long MinimumFetchIntervalInSeconds { get; private set; }

        public class Builder
        {
            readonly FirebaseRemoteConfigSettings _settings = new FirebaseRemoteConfigSettings();

            public Builder SetMinimumFetchIntervalInSeconds(long seconds)
            {
                _settings.MinimumFetchIntervalInSeconds = seconds;
                return this;
            }

            public FirebaseRemoteConfigSettings Build() => _settings;
        }
    }

    /// <summary>
    /// Remote Config of this device: the template published for the app is the data folder's
    /// remote_config.json, { "key": "value" }, read afresh on every read (so a fetch is always
    /// current); a key it lacks falls back to the defaults resource (Resources/xml/&lt;name&gt;.xml).
    /// </summary>
    public class FirebaseRemoteConfig : Java.Lang.Object
    {
        static readonly Dictionary<string, FirebaseRemoteConfig> Instances = new Dictionary<string, FirebaseRemoteConfig>();

        Dictionary<string, string> _defaults = new Dictionary<string, string>();

        public FirebaseRemoteConfigSettings Settings { get; private set; }

        /// <summary>The published template: &lt;data folder&gt;/remote_config.json.</summary>
        public static string DataFile => Path.Combine(Android.App.Application.DataDirectory, "remote_config.json");

        public static FirebaseRemoteConfig Instance => GetInstance(null);

        public static FirebaseRemoteConfig GetInstance(FirebaseApp app)
        {
            var name = app?.Name ?? "[DEFAULT]";
            lock (Instances)
            {
                if (!Instances.TryGetValue(name, out var config))
                    Instances[name] = config = new FirebaseRemoteConfig();
                return config;
            }
        }

        public Android.Gms.Tasks.Task SetConfigSettingsAsync(FirebaseRemoteConfigSettings settings)
        {
            // The settings are stored but have no effect, because no fetch interval is enforced.
            Settings = settings;
            return new Android.Gms.Tasks.Task(null);
        }

        public Android.Gms.Tasks.Task SetDefaultsAsync(int resourceId)
        {
            _defaults = ReadDefaults(resourceId);
            return new Android.Gms.Tasks.Task(null);
        }

        /// <summary>
        /// Fetch and activate do nothing, since GetString rereads the published file on every call.
        /// </summary>
        public System.Threading.Tasks.Task FetchAsync() => System.Threading.Tasks.Task.CompletedTask;

        public System.Threading.Tasks.Task ActivateAsync() => System.Threading.Tasks.Task.CompletedTask;

        public string GetString(string key)
        {
            if (ReadPublished().TryGetValue(key, out var value) || _defaults.TryGetValue(key, out value))
                return value;
            return string.Empty;
        }

        static Dictionary<string, string> ReadPublished()
        {
            var result = new Dictionary<string, string>();
            if (!File.Exists(DataFile))
                return result;
            using (var doc = JsonDocument.Parse(File.ReadAllText(DataFile)))
                foreach (var property in doc.RootElement.EnumerateObject())
                    result[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.ToString();
            return result;
        }

        /// <summary>The file the defaults resource id names, or null.</summary>
        public static string DefaultsFile(int resourceId)
        {
            var name = AppResources.ResourceName("Xml", resourceId);
            if (name == null || Android.App.Application.ResourcesDirectory == null)
                return null;
            return Path.Combine(Android.App.Application.ResourcesDirectory, "xml", name + ".xml");
        }

        static Dictionary<string, string> ReadDefaults(int resourceId)
        {
            var result = new Dictionary<string, string>();
            var file = DefaultsFile(resourceId);
            if (file == null || !File.Exists(file))
                return result;
            foreach (var entry in XDocument.Load(file).Root.Elements("entry"))
                result[(string)entry.Element("key")] = (string)entry.Element("value") ?? string.Empty;
            return result;
        }
    }
}

namespace Firebase.Auth
{
    public class FirebaseUser : Java.Lang.Object
    {
        public string Email { get; internal set; }
    }

    public interface IAuthResult
    {
        FirebaseUser User { get; }
    }

    class AuthResult : Java.Lang.Object, IAuthResult
    {
        public FirebaseUser User { get; set; }
    }

    public class FirebaseAuth : Java.Lang.Object
    {
        static readonly Dictionary<string, FirebaseAuth> Instances = new Dictionary<string, FirebaseAuth>();

        public FirebaseUser CurrentUser { get; private set; }

        public static FirebaseAuth GetInstance(FirebaseApp app)
        {
            lock (Instances)
            {
                if (!Instances.TryGetValue(app?.Name ?? "[DEFAULT]", out var auth))
                    Instances[app?.Name ?? "[DEFAULT]"] = auth = new FirebaseAuth();
                return auth;
            }
        }

        /// <summary>Signs in; an empty email or password is refused as Firebase refuses it.</summary>
        public System.Threading.Tasks.Task<IAuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                return System.Threading.Tasks.Task.FromException<IAuthResult>(new ArgumentException("Given String is empty or null"));
            // Any non-empty email and password pair succeeds without a check, and the user is kept
            // in CurrentUser of this instance.
            CurrentUser = new FirebaseUser { Email = email };
            return System.Threading.Tasks.Task.FromResult<IAuthResult>(new AuthResult { User = CurrentUser });
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;

        public RemoteMessage(string from, string title, string body, IDictionary<string, string> data)
        {
            From = from;
            _notification = title == null && body == null ? null : new Notification(title, body);
            Data = data ?? new Dictionary<string, string>();
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }

        /// <summary>Hands a message to the app's messaging services (each [Service] subclass).</summary>
        public static void Deliver(RemoteMessage message)
        {
            // Each service type gets a fresh instance for every message, called on the caller's
            // thread; OnNewToken is never called by this stub.
            foreach (var type in ServiceTypes(typeof(FirebaseMessagingService)))
                ((FirebaseMessagingService)Activator.CreateInstance(type)).OnMessageReceived(message);
        }

        internal static IEnumerable<Type> ServiceTypes(Type baseType)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                    if (!type.IsAbstract && baseType.IsAssignableFrom(type) && type != baseType && type.GetCustomAttribute<Android.App.ServiceAttribute>() != null)
                        yield return type;
            }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>This installation's token, made once and kept in the data folder.</summary>
        public string Token
        {
            get
            {
                var file = Path.Combine(Android.App.Application.DataDirectory, "fcm_token");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Android.App.Application.DataDirectory);
                    // Unlike Firebase, which may return null before registration, this always
                    // gives a token: two 32-digit hex GUIDs joined by a colon, made once and
                    // reused.
                    File.WriteAllText(file, Guid.NewGuid().ToString("N") + ":" + Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(file);
            }
        }
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        [Obsolete]
        public virtual void OnTokenRefresh()
        {
        }
    }
}
