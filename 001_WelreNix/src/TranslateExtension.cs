/*
 * A XAML markup extension that looks up its Text as a key in the ResourceId resource set, using
 * the culture from the ILocalize dependency service on iOS and Android. A single ResourceManager
 * is created lazily on the first lookup and shared by every instance. A null Text yields an empty
 * string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;
using WelreNix.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelreNix
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;
        const string ResourceId = "WelreNix.AppResources";
        public TranslateExtension()
        {
            // On any other platform ci stays null, and ResourceManager.GetString then uses the
            // current UI culture.
            if(Device.RuntimePlatform==Device.iOS || Device.RuntimePlatform==Device.Android)
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo ();              
            }
        }

        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>
            (() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

            var translation = ResMgr.Value.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }
    }  
}
