using System;
using System.IO;
using WelreNix.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelreNix.Tests
{
	// The app started from MainActivity as the example host starts it, with its own settings file.
	public class AppSession : IDisposable
	{
		public readonly string Folder = Directory.CreateTempSubdirectory("welrenix-").FullName;
		public DeviceHost Host { get; private set; }

		public AppSession()
		{
			Environment.SetEnvironmentVariable("WELRENIX_SETTINGS_FILE", Path.Combine(Folder, "settings.json"));
		}

		public string Start()
		{
			Host = DeviceHost.Start();
			return Host.Show();
		}

		public string Run(params string[] commands)
		{
			string screen = null;
			foreach (var command in commands)
				screen = Host.Run(command);
			return screen;
		}

		public virtual void Dispose()
		{
			Directory.Delete(Folder, true);
		}
	}
}
