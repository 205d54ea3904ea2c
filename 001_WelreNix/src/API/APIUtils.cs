/*
 * Supplies per-platform API credentials and turns a server name or URL into a base URL.
 * GetServerURL matches the input case-insensitively against a fixed set of aliases, several of
 * which share one server, and treats anything unmatched as a literal URL. Every result passes
 * through CorrectURLFormat, so callers get a base address without a trailing slash.
 */
using System;
using WelreNix.Helpers;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace WelreNix.API
{
    public static class APIUtils
    {
        /// <summary>
        /// Returns a pair of strings chosen by Device.RuntimePlatform; only iOS, Android and UWP
        /// are covered, and on any other platform the call throws NotSupportedException.
        /// </summary>
        public static Tuple<string, string> GetAPIKey()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return new Tuple<string, string>("<IOS_API_KEY>", "<IOS_API_CODE>");
                case Device.Android:
                    return new Tuple<string, string>("<ANDROID_API_KEY>", "<ANDROID_API_CODE>");
                case Device.UWP:
                    return new Tuple<string, string>("<UWP_API_KEY>", "<UWP_API_CODE>");
                default:
                    throw new NotSupportedException("OS API key");
            }
        }

        /// <summary>
        /// The lowered copy is used only for matching; an unmatched input keeps its original
        /// casing, so an input ending in "/Api/" comes back ending in "/Api". A null argument
        /// throws at ToLower.
        /// </summary>
        public static string GetServerURL(string url)
        {
            switch (url.ToLower())
            {
                case "":
                case "norbeno":
                    return CorrectURLFormat("https://203.0.113.1:59386/velriza3");
                case "home":
                    return CorrectURLFormat("http://203.0.113.2:8732/velriza3");
                case "test":
                case "nvcappreview":
                case "teszt":
                    return CorrectURLFormat("https://server0.example:59386/velriza3");
                case "jss":
                case "j&s":
                case "priredex":
                case "dk":
                case "quatebex":
                    return CorrectURLFormat("http://fleet-a.example:65102/velriza3");
                case "ralbefen":
                    return CorrectURLFormat("http://203.0.113.3:65102/velriza3");
                case "obteno":
                    return CorrectURLFormat("http://203.0.113.4:44891/velriza3");
                case "rentabex":
                    return CorrectURLFormat("http://203.0.113.5:61050/velriza3");
                case "velrevik":
                    return CorrectURLFormat("http://fleet-b.example:59385/velriza3");
                case "velranex":
                    return CorrectURLFormat("http://203.0.113.6:59382/velriza3");
                case "elnotix":
                case "stark":
                case "caldetra":
                    return CorrectURLFormat("http://fleet-c.example:10050/velriza3");
                case "bearing":
                    return CorrectURLFormat("http://203.0.113.7:1080/velriza3");
                case "quarotia":
                    return CorrectURLFormat("http://203.0.113.8:59385/velriza3");
                case "telrevia":
                    return CorrectURLFormat("http://203.0.113.9:47529/velriza3");
                case "galbeno":
                    return CorrectURLFormat("http://203.0.113.10:55447/velriza3");
                default:
                    return CorrectURLFormat(url);
            }
        }

        /// <summary>
        /// Removes at most one trailing '/', so "a//" becomes "a/". It reads the last character and
        /// so needs a non-empty string; GetServerURL never passes an empty one because that input
        /// has its own case.
        /// </summary>
        static string CorrectURLFormat(string url)
        {
            return url[url.Length - 1] == '/' ? url.Substring(0, url.Length - 1) : url;
        }
    }
}
