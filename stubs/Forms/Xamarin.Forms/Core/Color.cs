// Stand-in for Xamarin.Forms: Color (RGBA in 0..1, hex and RGB factories, the named colors the app uses).
using System;
using System.Globalization;

namespace Xamarin.Forms
{
	public struct Color : IEquatable<Color>
	{
		readonly bool _isDefault;

		public Color(double r, double g, double b) : this(r, g, b, 1) { }

		public Color(double r, double g, double b, double a)
		{
			R = Clamp(r);
			G = Clamp(g);
			B = Clamp(b);
			A = Clamp(a);
			_isDefault = false;
		}

		Color(bool isDefault) : this(-1, -1, -1, -1)
		{
			R = G = B = A = -1;
			_isDefault = isDefault;
		}

		public double R { get; }
		public double G { get; }
		public double B { get; }
		public double A { get; }

		static double Clamp(double value) => Math.Min(1, Math.Max(0, value));

		public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);

		public static Color FromHex(string hex)
		{
			hex = hex.TrimStart('#');
			if (hex.Length == 3 || hex.Length == 4)
			{
				var expanded = "";
				foreach (var c in hex)
					expanded += new string(c, 2);
				hex = expanded;
			}
			// Input that isn't hex throws here, as does a string of fewer than three characters.
			// Xamarin.Forms returns Color.Default for strings that short.
			var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			if (hex.Length == 6)
				value |= 0xFF000000;
			return new Color(((value >> 16) & 0xFF) / 255.0, ((value >> 8) & 0xFF) / 255.0, (value & 0xFF) / 255.0, ((value >> 24) & 0xFF) / 255.0);
		}

		public static readonly Color Default = new Color(true);
		public static readonly Color Transparent = new Color(1, 1, 1, 0);
		public static readonly Color White = new Color(1, 1, 1);
		public static readonly Color Black = new Color(0, 0, 0);
		public static readonly Color Red = new Color(1, 0, 0);
		public static readonly Color Orange = new Color(1, 165 / 255.0, 0);
		public static readonly Color Gray = new Color(128 / 255.0, 128 / 255.0, 128 / 255.0);
		public static readonly Color Silver = new Color(192 / 255.0, 192 / 255.0, 192 / 255.0);

		public bool Equals(Color other) => _isDefault == other._isDefault && R == other.R && G == other.G && B == other.B && A == other.A;
		public override bool Equals(object obj) => obj is Color other && Equals(other);
		public override int GetHashCode() => HashCode.Combine(R, G, B, A, _isDefault);
		public static bool operator ==(Color a, Color b) => a.Equals(b);
		public static bool operator !=(Color a, Color b) => !a.Equals(b);

		public override string ToString()
		{
			if (_isDefault)
				return "Default";
			// For example, Orange gives #FFFFA500. Xamarin.Forms' ToString lists the components
			// and hue values instead.
			return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", (int)Math.Round(A * 255), (int)Math.Round(R * 255), (int)Math.Round(G * 255), (int)Math.Round(B * 255));
		}
	}
}
