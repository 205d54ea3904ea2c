using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using WelreNix.Server;
using Xamarin.Forms;
using WelreNix.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelreNix.Tests
{
	// The app started from MainActivity as the example host starts it, with its own settings file.
	public class AppSession : IDisposable
	{
		/// <summary>
		/// Each session has its own folder, deleted in Dispose.
		/// </summary>
		public readonly string Folder = Directory.CreateTempSubdirectory("welrenix-").FullName;
		public DeviceHost Host { get; private set; }
		public NavCenterServer Server { get; private set; }

		public AppSession()
		{
			// Process-wide, so it must be set before the host starts. This is also why test
			// parallelization is off.
			Environment.SetEnvironmentVariable("WELRENIX_SETTINGS_FILE", Path.Combine(Folder, "settings.json"));
		}

		public string Start()
		{
			Host = DeviceHost.Start();
			return Host.Show();
		}

		// The server replacement on a free loopback port, with its own copy of the data; gives its URL.
		public string StartServer()
		{
			var data = Path.Combine(Folder, "data.xml");
			// The copy keeps changes away from the shipped file. File.Copy throws if the target
			// exists, so this can run only once per session.
			File.Copy(Path.Combine(AppContext.BaseDirectory, "data.xml"), data);
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = new NavCenterServer(port, data);
			Server.Start();
			return Server.BaseAddress;
		}

		public string Run(params string[] commands)
		{
			string screen = null;
			foreach (var command in commands)
				screen = Host.Run(command);
			return screen;
		}

		// Logs in on the login page against the server replacement; gives the screen after LOG IN.
		// A session with the server, the app started and the user logged in.
		public static AppSession LoggedIn(string user = "admin@example.com", string password = "admin123", Action<AppSession> before = null)
		{
			var app = new AppSession();
			app.StartServer();
			before?.Invoke(app);
			app.Start();
			app.LogIn(user, password);
			return app;
		}

		public string LogIn(string user, string password)
		{
			return Run("type " + AppResources.UserName + " " + user, "type " + AppResources.Password + " " + password,
				"type " + AppResources.PrivateServer + " " + Server.BaseAddress, "tap " + AppResources.LoginText.ToUpper());
		}

		public virtual void Dispose()
		{
			// SendSleep runs on the app's loop before the server stops and the folder is removed.
			// Host is null if Start was never called.
			Host?.Loop.Send(_ => Application.Current?.SendSleep(), null);
			Server?.Dispose();
			Directory.Delete(Folder, true);
		}
	}
}
