/*
 * Hosts the Xamarin.Forms app as the launcher activity. OnCreate sets the static Instance,
 * initializes the UI libraries and Mapbox, and loads App. When IsPlayServicesAvailable passes, it
 * then creates the notification channel and publishes the Firebase token to App through
 * MessagingCenter. Failures in that Firebase step are reported to App Center and do not stop
 * startup.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;
using Firebase.Iid;
using Java.Net;
using NControl.Droid;
using Syncfusion.Licensing;
using Xamarin.Forms;
using WelreNix.DependencyServices;
using Acr.UserDialogs;
using Xamarin.Forms.Platform.Android;
using Microsoft.AppCenter.Crashes;
using System.Net.Security;
using Plugin.CurrentActivity;
using Com.Mapbox.Mapboxsdk;
using Android.Net;

namespace WelreNix.Droid
{
    /// <summary>
    /// Orientation and screen size changes are handled in place, so rotating the device does not
    /// recreate the activity or rerun OnCreate; SingleTask keeps one instance in its task.
    /// </summary>
    [Activity(Label = "NavCenter Plus", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, LaunchMode = LaunchMode.SingleTask, ClearTaskOnLaunch = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        internal static readonly string CHANNEL_ID = "welnolio_plus_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        /// <summary>
        /// Set first thing in OnCreate so other platform classes, such as AndroidMethods.CloseApp,
        /// can reach the running activity.
        /// </summary>
        internal static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;

            // Both layouts must be assigned before base.OnCreate, which builds the tab bar and
            // toolbar from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            
            base.OnCreate(bundle);

            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            Com.Mapbox.Mapboxsdk.Mapbox.GetInstance(this, "YOUR_MAPBOX_ACCESS_TOKEN");
            // Flags only take effect when set before Forms.Init runs.
            Forms.SetFlags(new[] { "FastRenderers_Experimental" });
            Xamarin.Forms.Forms.Init(this, bundle);
            FormsMaterial.Init(this, bundle);
            NControlViewRenderer.Init();
            UserDialogs.Init(this);

            // Runs after every library init above, so App is created only once those libraries are
            // ready.
            LoadApplication(new App());

            //Test for firebase notifications
            if (Intent.Extras != null)
            {
                // Logs every key of the launch intent's extras with its value read as a string.
                foreach (var key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Log.Debug(Title, "Key: {0} Value: {1}", key, value);
                }
            }

            try
            {
                if (IsPlayServicesAvailable())
                {
                    CreateNotificationChannel();

                    Log.Debug(Title, "InstanceID token: " + FirebaseInstanceId.Instance.Token);
                    // Subscribers must use the App sender and this exact message name, spelling
                    // included, to receive the token.
                    MessagingCenter.Send(((App)Xamarin.Forms.Application.Current), "DeviceTokenRecieved", FirebaseInstanceId.Instance.Token);
                }
            }
            catch (Exception ex)
            {
                Dictionary<String, String> properties = new Dictionary<String, String>
                {
                    { "AndroidClass", "MainActivity" },
                    { "Method", "OnCreate" }
                };
                Crashes.TrackError(ex, properties);
                Log.Debug(Title, "FireBase message id exception: " + ex.Message);
            }
        }

        public bool IsPlayServicesAvailable()
        {
            int resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != Android.Gms.Common.ConnectionResult.Success)
            {
                if (Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Log.Debug(Title, Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    Log.Debug(Title, "This device is not supported");
                    // Closes the activity only when the user cannot resolve the problem; a
                    // user-resolvable error is just logged, and both cases return false so
                    // OnCreate skips the Firebase setup.
                    Finish();
                }
                return false;
            }
            else
            {
                Log.Debug(Title, "Google Play Services is available.");
                return true;
            }
        }

        void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (API 26); on older versions the
            // method returns without creating one.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
