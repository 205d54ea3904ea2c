// Stand-in for Mono.Android (JNI layer): Java.Lang.Object, the managed peer of a Java-side object.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	public partial class Object : IDisposable
	{
		static readonly Dictionary<IntPtr, Object> peers = new Dictionary<IntPtr, Object> ();

		public Object ()
		{
			SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, "()V");
		}

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			SetHandle (handle, transfer);
		}

		public IntPtr Handle { get; private set; }

		protected virtual IntPtr ThresholdClass {
			get { return JNIEnv.ClassOf ("java/lang/Object"); }
		}

		protected virtual Type ThresholdType {
			get { return typeof (Object); }
		}

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
			if (value != IntPtr.Zero)
				lock (peers)
					peers [value] = this;
		}

		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class
		{
			return (T) (object) GetObject (handle, transfer, typeof (T));
		}

		internal static Object GetObject (IntPtr handle, JniHandleOwnership transfer, Type type)
		{
			if (handle == IntPtr.Zero)
				return null;
			lock (peers) {
				if (peers.TryGetValue (handle, out var peer))
					return peer;
				return (Object) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { handle, transfer }, null);
			}
		}

		public override string ToString ()
		{
			return Handle == IntPtr.Zero ? base.ToString () : JNIEnv.JavaToString (Handle);
		}

		/// <summary>
		/// Forgets the peer and clears the handle but releases no Java reference, unlike
		/// Mono.Android.
		/// </summary>
		public void Dispose ()
		{
			Dispose (true);
			lock (peers)
				peers.Remove (Handle);
			Handle = IntPtr.Zero;
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
		}
	}
}
