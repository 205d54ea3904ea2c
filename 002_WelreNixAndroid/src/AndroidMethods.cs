/*
 * Sends the app to the background instead of closing it, and only when the top page of the
 * Xamarin.Forms navigation stack is MainPageByMapCat; on any other page the call does nothing.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using WelreNix.DependencyServices;
using WelreNix.Pages;
using System.Linq;
using Xamarin.Forms;

[assembly: Dependency(typeof(WelreNix.Droid.AndroidMethods))]
namespace WelreNix.Droid
{
    public class AndroidMethods : IAndroidMethods
    {
        public void CloseApp()
        {
            //check to see if the app is on the home page!
            if (Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault().GetType() != typeof(MainPageByMapCat))
                return;
            MainActivity.Instance.MoveTaskToBack(true);
        }
    }
}
