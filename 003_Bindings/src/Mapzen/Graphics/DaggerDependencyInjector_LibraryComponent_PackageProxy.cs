/*
 * Wraps a sealed Java class whose only member here is a no-argument constructor, so C# can create
 * a Java instance or wrap an existing reference. The Java class is resolved lazily through
 * class_ref and cached in java_class_handle. The constructor ID is looked up on the first
 * construction and kept in id_ctor for later ones.
 */
using System;
using Android.Runtime;

namespace Mapzen.Graphics {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DaggerDependencyInjector_LibraryComponent_PackageProxy']"
	[global::Android.Runtime.Register ("com/mapzen/android/graphics/DaggerDependencyInjector_LibraryComponent_PackageProxy", DoNotGenerateAcw=true)]
	public sealed class DaggerDependencyInjector_LibraryComponent_PackageProxy : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mapzen/android/graphics/DaggerDependencyInjector_LibraryComponent_PackageProxy", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (DaggerDependencyInjector_LibraryComponent_PackageProxy); }
		}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DaggerDependencyInjector_LibraryComponent_PackageProxy']/constructor[@name='DaggerDependencyInjector_LibraryComponent_PackageProxy' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public DaggerDependencyInjector_LibraryComponent_PackageProxy () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creating a Java object when a handle is already attached.
			if (Handle != IntPtr.Zero)
				return;

			try {
				if (GetType () != typeof (DaggerDependencyInjector_LibraryComponent_PackageProxy)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// SetHandle takes over the local reference from StartCreateInstance, and only then
				// does FinishCreateInstance run the Java constructor on that handle.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Wraps an existing reference; transfer decides ownership of the JNI reference.
		/// </summary>
		internal DaggerDependencyInjector_LibraryComponent_PackageProxy (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
