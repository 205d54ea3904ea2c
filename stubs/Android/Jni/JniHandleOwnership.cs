// Stand-in for Mono.Android (JNI layer): Android.Runtime.JniHandleOwnership and JValue (a JNI argument).
using System;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer,
		TransferLocalRef,
	}

	public struct JValue
	{
		internal readonly IntPtr Handle;

		public JValue (Java.Lang.Object value)
		{
			Handle = value == null ? IntPtr.Zero : value.Handle;
		}
	}
}
