// The Android host's part: starts MainActivity, then takes one command a line from standard input
// (tap TEXT, tap TEXT @ ROWTEXT, type PLACEHOLDER TEXT, toggle TEXT, pick TEXT, slide VALUE, pull, back, yes, no, wait MS, show, renderers, quit)
// and prints the current page after each.
using System;

namespace WelreNix.Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var host = DeviceHost.Start();
			Console.Write(host.Show());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
					break;
				if (line.Trim().Length == 0)
					continue;
				Console.WriteLine("> " + line);
				Console.Write(host.Run(line));
			}
		}
	}
}
