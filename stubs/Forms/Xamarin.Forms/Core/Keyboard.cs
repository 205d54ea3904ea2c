// Stand-in for Xamarin.Forms: Keyboard, KeyboardFlags (which keyboard an entry asks for).
using System;

namespace Xamarin.Forms
{
	[Flags]
	public enum KeyboardFlags { None = 0, CapitalizeSentence = 1, Spellcheck = 2, Suggestions = 4 }

	public class Keyboard
	{
		readonly string _name;

		Keyboard(string name)
		{
			_name = name;
		}

		public static Keyboard Default { get; } = new Keyboard("Default");
		public static Keyboard Numeric { get; } = new Keyboard("Numeric");
		public static Keyboard Url { get; } = new Keyboard("Url");
		public static Keyboard Email { get; } = new Keyboard("Email");

		public static Keyboard Create(KeyboardFlags flags) => new Keyboard("Custom " + flags);

		/// <summary>
		/// This gives the keyboard's name, while Xamarin.Forms keyboards keep the default ToString.
		/// </summary>
		public override string ToString() => _name;
	}
}
