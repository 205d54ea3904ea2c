// Stand-in for Xamarin.Forms: Device (platform name set by the platform's Forms.Init, main-thread posting through StubHost.MainThread, OpenUri recorded for the host, named font sizes).
using System;

namespace Xamarin.Forms
{
	public static class Device
	{
		public const string iOS = "iOS";
		public const string Android = "Android";
		public const string UWP = "UWP";

		public static string RuntimePlatform { get; set; }

		public static TargetPlatform OS => RuntimePlatform == iOS ? TargetPlatform.iOS : RuntimePlatform == Android ? TargetPlatform.Android : TargetPlatform.Other;

		public static T OnPlatform<T>(T iOS, T Android, T WinPhone)
		{
			switch (OS)
			{
				case TargetPlatform.iOS: return iOS;
				case TargetPlatform.Android: return Android;
				default: return WinPhone;
			}
		}

		/// <summary>
		/// With no main-thread context the action runs at once on the calling thread. Xamarin.Forms
		/// always queues it to the UI thread.
		/// </summary>
		public static void BeginInvokeOnMainThread(Action action)
		{
			var mainThread = StubHost.MainThread;
			if (mainThread != null)
				mainThread.Post(state => action(), null);
			else
				action();
		}

		public static void OpenUri(Uri uri)
		{
			StubHost.Record("open: " + uri);
		}

		public static double GetNamedSize(NamedSize size, Type targetElementType)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				default: return 14;
			}
		}
	}
}
