/*
 * Exposes a Java enum to C#: each static property returns one enum constant, and Values returns
 * all of them as a managed array. Every getter follows the same steps: it looks up the field ID
 * once into its own static slot, reads the static field through class_ref, and wraps the returned
 * local reference with GetObject. The getters store no result, so each read repeats the JNI field
 * access. All JNI IDs live in static IntPtr fields that start at zero, and zero marks an ID not
 * yet looked up.
 */
using System;
using Android.Runtime;

namespace Mapzen.Graphics {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']"
	[global::Android.Runtime.Register ("com/mapzen/android/graphics/DataLayerType", DoNotGenerateAcw=true)]
	public sealed class DataLayerType : global::Java.Lang.Enum {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='CURRENT_LOCATION']"
		[Register ("CURRENT_LOCATION")]
		public static global::Mapzen.Graphics.DataLayerType CurrentLocation {
			get {
				// The type descriptor passed here must match the Java field's declared type
				// exactly, since JNI looks up fields by both name and type.
				if (CURRENT_LOCATION_jfieldId == IntPtr.Zero)
					CURRENT_LOCATION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CURRENT_LOCATION", "Lcom/mapzen/android/graphics/DataLayerType;");
				// GetStaticObjectField yields a local reference; TransferLocalRef lets GetObject
				// take it over, so the getter releases nothing itself.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CURRENT_LOCATION_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='DROPPED_PIN']"
		[Register ("DROPPED_PIN")]
		public static global::Mapzen.Graphics.DataLayerType DroppedPin {
			get {
				// Same pattern as CurrentLocation, with its own field ID slot for DROPPED_PIN.
				if (DROPPED_PIN_jfieldId == IntPtr.Zero)
					DROPPED_PIN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DROPPED_PIN", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DROPPED_PIN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='MARKER']"
		[Register ("MARKER")]
		public static global::Mapzen.Graphics.DataLayerType Marker {
			get {
				// Field IDs are not shared between constants: MARKER keeps its ID in
				// MARKER_jfieldId, and using another constant's slot would return the wrong
				// constant.
				if (MARKER_jfieldId == IntPtr.Zero)
					MARKER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "MARKER", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, MARKER_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='POLYGON']"
		[Register ("POLYGON")]
		public static global::Mapzen.Graphics.DataLayerType Polygon {
			get {
				// Inside this class, Polygon and Polyline name these enum properties, not the
				// model types of the same names that TypeRegistrations maps in another namespace.
				if (POLYGON_jfieldId == IntPtr.Zero)
					POLYGON_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "POLYGON", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, POLYGON_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='POLYLINE']"
		[Register ("POLYLINE")]
		public static global::Mapzen.Graphics.DataLayerType Polyline {
			get {
				if (POLYLINE_jfieldId == IntPtr.Zero)
					POLYLINE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "POLYLINE", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, POLYLINE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='ROUTE_END_PIN']"
		[Register ("ROUTE_END_PIN")]
		public static global::Mapzen.Graphics.DataLayerType RouteEndPin {
			get {
				// The ROUTE_ constants are separate Java fields, and each is resolved and cached
				// on its own first read.
				if (ROUTE_END_PIN_jfieldId == IntPtr.Zero)
					ROUTE_END_PIN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ROUTE_END_PIN", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ROUTE_END_PIN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='ROUTE_LINE']"
		[Register ("ROUTE_LINE")]
		public static global::Mapzen.Graphics.DataLayerType RouteLine {
			get {
				if (ROUTE_LINE_jfieldId == IntPtr.Zero)
					ROUTE_LINE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ROUTE_LINE", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ROUTE_LINE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='ROUTE_PIN']"
		[Register ("ROUTE_PIN")]
		public static global::Mapzen.Graphics.DataLayerType RoutePin {
			get {
				// ROUTE_PIN is a constant of its own, distinct from ROUTE_START_PIN and
				// ROUTE_END_PIN, with its own cached ID.
				if (ROUTE_PIN_jfieldId == IntPtr.Zero)
					ROUTE_PIN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ROUTE_PIN", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ROUTE_PIN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='ROUTE_START_PIN']"
		[Register ("ROUTE_START_PIN")]
		public static global::Mapzen.Graphics.DataLayerType RouteStartPin {
			get {
				if (ROUTE_START_PIN_jfieldId == IntPtr.Zero)
					ROUTE_START_PIN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ROUTE_START_PIN", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ROUTE_START_PIN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='SEARCH_RESULT_PIN']"
		[Register ("SEARCH_RESULT_PIN")]
		public static global::Mapzen.Graphics.DataLayerType SearchResultPin {
			get {
				// Reading a constant requires that class_ref can find the Java class, and
				// class_ref caches the class after the first lookup.
				if (SEARCH_RESULT_PIN_jfieldId == IntPtr.Zero)
					SEARCH_RESULT_PIN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SEARCH_RESULT_PIN", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SEARCH_RESULT_PIN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='TRANSIT_ROUTE_LINE']"
		[Register ("TRANSIT_ROUTE_LINE")]
		public static global::Mapzen.Graphics.DataLayerType TransitRouteLine {
			get {
				// Like the others, the transit constants are read fresh from Java each time the
				// property is used.
				if (TRANSIT_ROUTE_LINE_jfieldId == IntPtr.Zero)
					TRANSIT_ROUTE_LINE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSIT_ROUTE_LINE", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSIT_ROUTE_LINE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/field[@name='TRANSIT_ROUTE_LINE_STATION_ICON']"
		[Register ("TRANSIT_ROUTE_LINE_STATION_ICON")]
		public static global::Mapzen.Graphics.DataLayerType TransitRouteLineStationIcon {
			get {
				// If the field read yields a zero handle, GetObject returns null rather than a
				// wrapper.
				if (TRANSIT_ROUTE_LINE_STATION_ICON_jfieldId == IntPtr.Zero)
					TRANSIT_ROUTE_LINE_STATION_ICON_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSIT_ROUTE_LINE_STATION_ICON", "Lcom/mapzen/android/graphics/DataLayerType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSIT_ROUTE_LINE_STATION_ICON_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Mapzen.Graphics.DataLayerType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// One ID slot per constant, twelve in all, each zero until its property is first read.
		/// </summary>
		static IntPtr CURRENT_LOCATION_jfieldId;
		static IntPtr DROPPED_PIN_jfieldId;
		static IntPtr MARKER_jfieldId;
		static IntPtr POLYGON_jfieldId;
		static IntPtr POLYLINE_jfieldId;
		static IntPtr ROUTE_END_PIN_jfieldId;
		static IntPtr ROUTE_LINE_jfieldId;
		static IntPtr ROUTE_PIN_jfieldId;
		static IntPtr ROUTE_START_PIN_jfieldId;
		static IntPtr SEARCH_RESULT_PIN_jfieldId;
		static IntPtr TRANSIT_ROUTE_LINE_jfieldId;
		static IntPtr TRANSIT_ROUTE_LINE_STATION_ICON_jfieldId;
		/// <summary>
		/// Cached Java class reference shared by every getter, by Values and by ThresholdClass.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// Java class names here use slashes, which is the JNI form, not dots.
				return JNIEnv.FindClass ("com/mapzen/android/graphics/DataLayerType", ref java_class_handle);
			}
		}

		/// <summary>
		/// Tells the Java.Lang.Object base which Java class and managed type this wrapper stands
		/// for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (DataLayerType); }
		}

		static IntPtr id_valueOf_Ljava_lang_String_;
		/// <summary>
		/// Method ID of the static values() method, resolved on the first call to Values.
		/// </summary>
		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mapzen.android.graphics']/class[@name='DataLayerType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mapzen/android/graphics/DataLayerType;", "")]
		public static unsafe global::Mapzen.Graphics.DataLayerType[] Values ()
		{
			// values() takes no arguments and returns an array of DataLayerType, which is what the
			// ()[L...; signature says.
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mapzen/android/graphics/DataLayerType;");
			try {
				// CallStaticObjectMethod returns a local reference to a new Java array. GetArray
				// builds a DataLayerType[] of wrappers from it and, with TransferLocalRef, takes
				// over that reference, so the result's order and length follow the Java array.
				return (global::Mapzen.Graphics.DataLayerType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Mapzen.Graphics.DataLayerType));
			} finally {
			}
		}

		/// <summary>
		/// The only constructor wraps an existing Java reference; there is no public one, as enum
		/// constants come only from the Java side.
		/// </summary>
		internal DataLayerType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
