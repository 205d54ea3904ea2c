// Stand-in for Plugin.Settings: CrossSettings.Current keeps its values in a JSON file (WELRENIX_SETTINGS_FILE, else
// WelreNix/settings.json in the local application data folder), read again on every access so a new process sees them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		string GetValueOrDefault(string key, string defaultValue);
		bool GetValueOrDefault(string key, bool defaultValue);
		int GetValueOrDefault(string key, int defaultValue);
		DateTime GetValueOrDefault(string key, DateTime defaultValue);
		bool AddOrUpdateValue(string key, string value);
		bool AddOrUpdateValue(string key, bool value);
		bool AddOrUpdateValue(string key, int value);
		bool AddOrUpdateValue(string key, DateTime value);
	}
}

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		public static ISettings Current { get; } = new SettingsImplementation();
	}

	public class SettingsImplementation : ISettings
	{
		static readonly object Gate = new object();

		static string FilePath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("WELRENIX_SETTINGS_FILE");
				return string.IsNullOrEmpty(path)
					? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelreNix", "settings.json")
					: path;
			}
		}

		static Dictionary<string, string> Read()
		{
			var path = FilePath;
			return File.Exists(path)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
				: new Dictionary<string, string>();
		}

		static string Get(string key)
		{
			lock (Gate)
			{
				string value;
				return Read().TryGetValue(key, out value) ? value : null;
			}
		}

		/// <summary>
		/// Every write reads the whole JSON file, changes one key, rewrites the file (creating its
		/// folder if needed) and returns true, while the real plugin writes to the platform's
		/// preferences store.
		/// </summary>
		static bool Set(string key, string value)
		{
			lock (Gate)
			{
				var values = Read();
				values[key] = value;
				var path = FilePath;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
				File.WriteAllText(path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
				return true;
			}
		}

		public string GetValueOrDefault(string key, string defaultValue) => Get(key) ?? defaultValue;
		public bool GetValueOrDefault(string key, bool defaultValue) => bool.TryParse(Get(key), out var value) ? value : defaultValue;
		public int GetValueOrDefault(string key, int defaultValue) => int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
		public DateTime GetValueOrDefault(string key, DateTime defaultValue) => DateTime.TryParse(Get(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;

		public bool AddOrUpdateValue(string key, string value) => Set(key, value);
		public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());
		public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));
	}
}
