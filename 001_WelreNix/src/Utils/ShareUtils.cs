/*
 * Opens a web address in the Share plugin's browser with the page title shown and a toolbar colour
 * taken from DarkOrange. A null or empty address returns without doing anything. Any exception is
 * reported to crash tracking along with the server and user name settings rather than propagating
 * to the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using WelreNix.Helpers;
using WelreNix.Style;
using Plugin.Share;
using Plugin.Share.Abstractions;

namespace WelreNix.Utils
{
    public static class ShareUtils
    {
        public static void OpenURLVIABrowser(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                    return;

                BrowserOptions options = new BrowserOptions();
                options.ChromeShowTitle = true;
                ShareColor col = new ShareColor() { R = (int)WELNOLIOColors.DarkOrange.R, G = (int)WELNOLIOColors.DarkOrange.G, B = (int)WELNOLIOColors.DarkOrange.B };
                options.ChromeToolbarColor = col;
                CrossShare.Current.OpenBrowser(url, options);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName",Settings.UserNameSettings  }
                });
            }
        }
    }
}
