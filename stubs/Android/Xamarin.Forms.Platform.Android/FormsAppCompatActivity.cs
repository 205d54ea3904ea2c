// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity (LoadApplication starts the app and shows its
// main page; the back key goes to the page first).
namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		protected void LoadApplication(Application application)
		{
			Application.Current = application;
			Platform.SetApplication(application);
			application.SendStart();
		}

		public override void OnBackPressed()
		{
			if (Application.Current?.MainPage?.SendBackButtonPressed() == true)
				return;
			base.OnBackPressed();
		}
	}
}
