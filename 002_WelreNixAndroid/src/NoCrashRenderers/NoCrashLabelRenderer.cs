/*
 * Renders NoCrashLabel views with the standard Xamarin.Forms label renderer, but wraps attaching
 * to the window and disposal in try/catch. An exception from either base call is sent to App
 * Center Crashes, tagged with the class and method name, and written to the console. It is then
 * swallowed rather than rethrown, so it does not end the app.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Microsoft.AppCenter.Crashes;
using NControl.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WelreNix.CustomViews.NoCrashLabel), typeof(WelreNix.Droid.NoCrashLabelRenderer))]
namespace WelreNix.Droid
{
    public class NoCrashLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// Passes the Android context through to LabelRenderer, the constructor form Xamarin.Forms
        /// uses when it creates this renderer.
        /// </summary>
        public NoCrashLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnAttachedToWindow()
        {
            try
            {
                base.OnAttachedToWindow();
            }
            catch (Exception e)
            {
                Dictionary<String, String> properties = new Dictionary<String, String>
                {
                    { "AndroidClass", "NoCrashLabelRenderer" },
                    { "Method", "OnAttachedToWindow" }
                };
                Crashes.TrackError(e, properties);
                Console.WriteLine(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch (Exception e)
            {
                Dictionary<String, String> properties = new Dictionary<String, String>
                {
                    { "AndroidClass", "NoCrashLabelRenderer" },
                    { "Method", "Dispose" }
                };
                Crashes.TrackError(e, properties);
                Console.WriteLine(e);
            }
        }
    }
}
