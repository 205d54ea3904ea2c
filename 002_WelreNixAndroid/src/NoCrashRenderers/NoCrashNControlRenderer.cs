/*
 * Applies the same guard as NoCrashLabelRenderer to NoCrashNControlView views, building on the
 * NControl renderer that MainActivity initializes with NControlViewRenderer.Init. Exceptions
 * thrown while the base renderer attaches to the window or disposes are reported to App Center
 * Crashes with the class and method name. They are then printed and not rethrown.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Microsoft.AppCenter.Crashes;
using NControl.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WelreNix.CustomViews.NoCrashNControlView), typeof(WelreNix.Droid.NoCrashNControlRenderer))]
namespace WelreNix.Droid
{
    /// <summary>
    /// This file allows for NControl bindings to be used without crashing the app
    /// </summary>
    public class NoCrashNControlRenderer : NControlViewRenderer
    {

        protected override void OnAttachedToWindow()
        {
            try
            {
                base.OnAttachedToWindow();
            }
            catch (Exception e)
            {
                // These two properties let App Center reports tell this renderer and its failing
                // override apart from NoCrashLabelRenderer, which handles errors the same way.
                Dictionary<String, String> properties = new Dictionary<String, String>
                {
                    { "AndroidClass", "NoCrashNControlRenderer" },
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
                    { "AndroidClass", "NoCrashNControlRenderer" },
                    { "Method", "Dispose" }
                };
                Crashes.TrackError(e, properties);
                Console.WriteLine(e);
            }
        }
    }
}
