// Stand-in for Xamarin.Firebase.Iid: FirebaseInstanceId.Instance.Token (one token per install of the app, kept in the
// app's settings as Firebase keeps its instance id in the app's storage, so a restart gives the same token).
using System;
using Plugin.Settings;

namespace Firebase.Iid
{
	public sealed class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

		public string Token
		{
			get
			{
				var token = CrossSettings.Current.GetValueOrDefault("firebase_instance_token", string.Empty);
				if (token.Length == 0)
				{
					token = Guid.NewGuid().ToString("N");
					CrossSettings.Current.AddOrUpdateValue("firebase_instance_token", token);
				}
				return token;
			}
		}
	}
}
