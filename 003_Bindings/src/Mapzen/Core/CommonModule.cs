/*
 * Wraps a Java class that has only a no-argument constructor, so C# can create new Java instances
 * or wrap existing ones. The class is not sealed. A managed subclass is created from its own
 * type's ()V signature, while a direct instance uses the class reference from class_ref and the
 * constructor ID cached in id_ctor.
 */
using System;
using Android.Runtime;

namespace Mapzen.Core {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='CommonModule']"
	[global::Android.Runtime.Register ("com/mapzen/android/core/CommonModule", DoNotGenerateAcw=true)]
	public class CommonModule : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mapzen/android/core/CommonModule", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommonModule); }
		}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='CommonModule']/constructor[@name='CommonModule' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public CommonModule () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// An existing handle means the Java object is already attached, so construction stops
			// here.
			if (Handle != IntPtr.Zero)
				return;

			try {
				if (GetType () != typeof (CommonModule)) {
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
		/// Wraps an existing reference; transfer says whether the JNI reference is taken over.
		/// </summary>
		protected CommonModule (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
