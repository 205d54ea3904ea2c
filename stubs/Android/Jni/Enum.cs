// Stand-in for Mono.Android (JNI layer): Java.Lang.Enum, the managed peer of a Java enum constant.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public abstract partial class Enum : Object
	{
		protected Enum (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
