/*
 * Sets up a separately named Firebase app, TaskFlow, whose Firestore instance and auth
 * EventRepository uses, and registers the remote config service with the dependency service. Init
 * must run before Instance or EventRepository is used, because both read the static _app and
 * Context that Init sets. Once _app exists, later calls do nothing. MyRemoteConfigurationService
 * reads remote config through the default Firebase app's instance, not through the named app.
 */
using Android.Content;
using Android.Runtime;
using Firebase;
using Firebase.Analytics;
using Firebase.Firestore;
using Firebase.RemoteConfig;
using Java.Lang;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Update;
using BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics.FireStore;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics
{
    public static class FirestoreService
    {
        public static Android.Content.Context Context;
        public static string AppName { get; } = "TaskFlow";
        public static FirebaseApp _app;

        public static FirebaseFirestore Instance
        {
            get
            {
                return FirebaseFirestore.GetInstance(_app);
            }
        }
        public static void Init(Android.Content.Context context)
        {
            // Prevents initializing the named app twice; Firebase rejects a second app registered
            // under a name that is already in use.
            if (_app == null)
            {
                Context = context;

                //Nameing Firebase    
                var options = FirebaseOptions.FromResource(context);
                // The project id is the part of the storage bucket name before the first dot; for
                // example, a bucket a.b.c gives the project id a.
                var newOptions = new FirebaseOptions.Builder(options)
                    .SetProjectId(options.StorageBucket.Split('.')[0])
                    .Build();
                _app = FirebaseApp.InitializeApp(context, newOptions, AppName);

                FirebaseRemoteConfig firebaseRemoteConfig = FirebaseRemoteConfig.GetInstance(_app);
                // Fetches are allowed at most once an hour (3600 seconds); a fetch inside that
                // window is served from the cached values.
                FirebaseRemoteConfigSettings configSettings = new FirebaseRemoteConfigSettings.Builder().SetMinimumFetchIntervalInSeconds(3600).Build();

                // Not awaited, so the settings are applied in the background while Init returns.
                firebaseRemoteConfig.SetConfigSettingsAsync(configSettings);

                DependencyService.Register<MyRemoteConfigurationService>();
            }
        }
    }


    public class MyRemoteConfigurationService : IRemoteConfigurationService
    {
        public MyRemoteConfigurationService()
        {
            // Values from the remote_defaults XML resource answer GetString until a fetched config
            // has been activated.
            FirebaseRemoteConfig.Instance.SetDefaultsAsync(Resource.Xml.remote_defaults);
        }

        public async Task FetchAndActivate()
        {
            // Activation after the fetch is what makes the newly fetched values visible to
            // GetString.
            await FirebaseRemoteConfig.Instance.FetchAsync();
            await FirebaseRemoteConfig.Instance.ActivateAsync();
        }

        public string GetString(string key)
        {
            return FirebaseRemoteConfig.Instance.GetString(key);
        }
    }
}
