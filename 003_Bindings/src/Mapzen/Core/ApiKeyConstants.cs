/*
 * Exposes three string constants of a Java class as C# constants: one naming the API key, and the
 * resource name and resource type used for it. The class is also wrapped for construction through
 * JNI. Its constructor picks one of two creation paths, depending on whether the object is exactly
 * this type or a managed subclass.
 */
using System;
using Android.Runtime;

namespace Mapzen.Core {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='ApiKeyConstants']"
	[global::Android.Runtime.Register ("com/mapzen/android/core/ApiKeyConstants", DoNotGenerateAcw=true)]
	public class ApiKeyConstants : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='ApiKeyConstants']/field[@name='API_KEY']"
		[Register ("API_KEY")]
		public const string ApiKey = (string) "api_key";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='ApiKeyConstants']/field[@name='API_KEY_RES_NAME']"
		[Register ("API_KEY_RES_NAME")]
		public const string ApiKeyResName = (string) "api_key";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='ApiKeyConstants']/field[@name='API_KEY_RES_TYPE']"
		[Register ("API_KEY_RES_TYPE")]
		public const string ApiKeyResType = (string) "string";
		/// <summary>
		/// Cache for the Java class reference, filled by FindClass through class_ref on first use.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mapzen/android/core/ApiKeyConstants", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ApiKeyConstants); }
		}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.mapzen.android.core']/class[@name='ApiKeyConstants']/constructor[@name='ApiKeyConstants' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public ApiKeyConstants () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The class is not sealed, so a C# subclass comes here: the Java object is created
				// from the subclass's own type and the ()V signature rather than from this class's
				// constructor ID.
				if (GetType () != typeof (ApiKeyConstants)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// Direct instances use id_ctor, which is looked up once.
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
		/// Protected so subclasses can also wrap an existing Java reference.
		/// </summary>
		protected ApiKeyConstants (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
