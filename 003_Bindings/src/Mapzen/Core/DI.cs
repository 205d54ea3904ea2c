/*
 * Wraps a sealed Java class with two Java constructors: a public one with no arguments and an
 * internal one taking an Android Context. Each keeps its own cached method ID, because JNI
 * identifies constructors by signature. Both create the Java object in two steps:
 * StartCreateInstance allocates it and FinishCreateInstance runs the matching constructor.
 */
using System;
using Android.Runtime;

namespace Mapzen.Core {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='DI']"
	[global::Android.Runtime.Register ("com/mapzen/android/core/DI", DoNotGenerateAcw=true)]
	public sealed class DI : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mapzen/android/core/DI", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (DI); }
		}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='DI']/constructor[@name='DI' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public DI () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				if (GetType () != typeof (DI)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Method ID for the (Landroid/content/Context;)V constructor, kept apart from id_ctor
		/// because the signatures differ.
		/// </summary>
		static IntPtr id_init_Landroid_content_Context_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='DI']/constructor[@name='DI' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		internal unsafe DI (global::Android.Content.Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// When a Java handle is already present, the Context is not passed to Java again.
			if (Handle != IntPtr.Zero)
				return;

			try {
				if (GetType () != typeof (DI)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", new JValue (p0)),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", new JValue (p0));
					return;
				}

				if (id_init_Landroid_content_Context_ == IntPtr.Zero)
					id_init_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
				// The Context is wrapped in a JValue for both calls, and the arguments must agree
				// in count and type with the signature string for the JNI call.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_init_Landroid_content_Context_, new JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_init_Landroid_content_Context_, new JValue (p0));
			} finally {
			}
		}

		/// <summary>
		/// Wraps an existing Java reference instead of creating one; transfer decides who owns the
		/// JNI reference.
		/// </summary>
		internal DI (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
