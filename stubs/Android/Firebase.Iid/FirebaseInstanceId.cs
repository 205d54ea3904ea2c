// Stand-in for Xamarin.Firebase.Iid: FirebaseInstanceId.Instance.Token (one token per run of the app).
using System;

namespace Firebase.Iid
{
	public sealed class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

		public string Token { get; } = Guid.NewGuid().ToString("N");
	}
}
