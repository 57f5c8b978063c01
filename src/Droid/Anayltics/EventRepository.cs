/*
 * Reads update records from the Taskflow collection in the Firestore of the named Firebase app,
 * signing in first when no user is signed in. It also starts the Android package installer for a
 * downloaded APK. Both methods rely on FirestoreService.Init having already set Context and _app,
 * and the sign-in email and password come from remote config through the dependency service.
 */
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.Widget;
using AndroidX.Core.Content;
using Firebase.Analytics;
using Firebase.Iid;
using Firebase.Messaging;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Update;
using BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics.FireStore;
using Java.IO;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics.EventRepository))]

namespace BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics
{
    public class EventRepository : IFireStoreRepository<FireStoreDocument>
    {
        public void Install(string apkName)
        {
            // The APK is looked up under a taskflow folder in the public Downloads directory.
            Java.IO.File toInstall = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(), "taskflow/" + apkName);
            // The authority is the package name plus a fixed suffix; it must match a FileProvider
            // declared for the app, or GetUriForFile throws.
            Android.Net.Uri apkUri = FileProvider.GetUriForFile(FirestoreService.Context, FirestoreService.Context.ApplicationContext.PackageName + ".com.package.name.provider", toInstall);
            Intent intent = new Intent(Intent.ActionInstallPackage);
            // The URI grant flags let the installer activity open the content URI that this app
            // owns.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
            intent.AddFlags(ActivityFlags.GrantPersistableUriPermission);
            intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
            FirestoreService.Context.StartActivity(intent);
        }
        public async Task<IEnumerable<FireStoreDocument>> GetAllAsync()
        {
            var authInstance = Firebase.Auth.FirebaseAuth.GetInstance(FirestoreService._app);
            // Sign-in only happens when the named app has no current user; later calls go straight
            // to the query.
            if (authInstance.CurrentUser == null)
            {
                IRemoteConfigurationService remoteConfigurationService = DependencyService.Get<IRemoteConfigurationService>();
                await remoteConfigurationService.FetchAndActivate();
                var email = remoteConfigurationService.GetString("PUSH_TO_UPDATE_USER_EMAIL");
                var password = remoteConfigurationService.GetString("PUSH_TO_UPDATE_USER_PASSWORD");

                // Polls once a second, fetching remote config again each round, until a non-empty
                // email comes back; the password is reread in the same round, so both values come
                // from the same fetch.
                while (string.IsNullOrEmpty(email))
                {
                    await System.Threading.Tasks.Task.Delay(1000);
                    await remoteConfigurationService.FetchAndActivate();
                    email = remoteConfigurationService.GetString("PUSH_TO_UPDATE_USER_EMAIL");
                    password = remoteConfigurationService.GetString("PUSH_TO_UPDATE_USER_PASSWORD");
                }
                await authInstance.SignInWithEmailAndPasswordAsync(email, password);
            }

            // Each document is mapped onto a FireStoreDocument by the reflection-based Cast in
            // FirestoreExtension.
            return await FirestoreService.Instance.Collection("Taskflow").GetCollectionAsync<FireStoreDocument>();
        }
    }
}
