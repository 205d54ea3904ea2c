/*
 * Wraps a Java class that has only a no-argument constructor, giving C# a way to create a Java
 * instance or wrap an existing one. Because the class is not sealed, construction branches. A
 * managed subclass is built from its own type and the ()V signature, while a direct instance uses
 * class_ref and the constructor ID cached in id_ctor.
 */
using System;
using Android.Runtime;

namespace Mapzen.Graphics {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='GraphicsModule']"
	[global::Android.Runtime.Register ("com/mapzen/android/graphics/GraphicsModule", DoNotGenerateAcw=true)]
	public class GraphicsModule : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mapzen/android/graphics/GraphicsModule", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (GraphicsModule); }
		}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='GraphicsModule']/constructor[@name='GraphicsModule' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public GraphicsModule () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle already set means the Java object exists, so nothing more is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				if (GetType () != typeof (GraphicsModule)) {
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
		/// Protected so subclasses can wrap existing Java references.
		/// </summary>
		protected GraphicsModule (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
