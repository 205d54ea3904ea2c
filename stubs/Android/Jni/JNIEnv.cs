// Stand-in for Mono.Android (JNI layer): Android.Runtime.JNIEnv, the calls into the Java VM, here a table of Java-side objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
	public static partial class JNIEnv
	{
		sealed class JavaSideObject
		{
			public string ClassName;
			public string Name;
			public IntPtr[] Items;
		}

		sealed class JavaSideMember
		{
			public string ClassName;
			public string Name;
			public string Signature;
		}

		static readonly object table = new object ();
		static long lastId;
		static readonly Dictionary<IntPtr, JavaSideObject> objects = new Dictionary<IntPtr, JavaSideObject> ();
		static readonly Dictionary<IntPtr, JavaSideMember> members = new Dictionary<IntPtr, JavaSideMember> ();
		static readonly Dictionary<string, IntPtr> ids = new Dictionary<string, IntPtr> ();

		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
				cachedJniClassHandle = ClassOf (classname);
			return cachedJniClassHandle;
		}

		/// <summary>
		/// Every name and signature gets an id, whereas JNI throws for a missing method.
		/// </summary>
		public static IntPtr GetMethodID (IntPtr kls, string name, string signature)
		{
			return MemberId ("method", kls, name, signature);
		}

		public static IntPtr GetStaticMethodID (IntPtr jclass, string name, string signature)
		{
			return MemberId ("static method", jclass, name, signature);
		}

		public static IntPtr GetStaticFieldID (IntPtr jclass, string name, string sig)
		{
			return MemberId ("static field", jclass, name, sig);
		}

		public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
		{
			// Ignores the constructor id and arguments, whereas Mono.Android allocates the Java
			// object here.
			return NewObject (ClassName (jclass), null, null);
		}

		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, params JValue[] constructorParameters)
		{
			var register = type.GetCustomAttribute<RegisterAttribute> (false);
			return NewObject (register != null ? register.Name : type.FullName.Replace ('.', '/'), null, null);
		}

		/// <summary>
		/// Empty, unlike Mono.Android, which runs the Java constructor in this step.
		/// </summary>
		public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
		{
		}

		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters)
		{
		}

		public static IntPtr GetStaticObjectField (IntPtr jclass, IntPtr jfieldID)
		{
			JavaSideMember field;
			lock (table)
				field = members [jfieldID];
			// Only fields typed as their own class, enum-style constants, give a handle; other
			// static object fields give IntPtr.Zero, whereas JNI reads the field.
			if (field.Signature != "L" + field.ClassName + ";")
				return IntPtr.Zero;
			return EnumConstant (field.ClassName, field.Name);
		}

		public static IntPtr CallStaticObjectMethod (IntPtr jclass, IntPtr jmethod)
		{
			JavaSideMember method;
			lock (table)
				method = members [jmethod];
			// Only values() is supported; other static object methods throw, whereas JNI would
			// call them.
			if (method.Name != "values" || method.Signature != "()[L" + method.ClassName + ";")
				throw new NotSupportedException (method.ClassName + "." + method.Name + method.Signature);
			var constants = EnumConstantNames (method.ClassName).Select (name => EnumConstant (method.ClassName, name)).ToArray ();
			return NewObject ("[L" + method.ClassName + ";", null, constants);
		}

		public static Array GetArray (IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
		{
			if (array_ptr == IntPtr.Zero)
				return null;
			IntPtr[] items;
			lock (table)
				items = objects [array_ptr].Items;
			var result = Array.CreateInstance (element_type, items.Length);
			for (int i = 0; i < items.Length; i++)
				result.SetValue (Java.Lang.Object.GetObject (items [i], JniHandleOwnership.DoNotTransfer, element_type), i);
			return result;
		}

		internal static string JavaToString (IntPtr handle)
		{
			lock (table) {
				var obj = objects [handle];
				return obj.Name ?? obj.ClassName.Replace ('/', '.') + "@" + handle.ToInt64 ().ToString ("x");
			}
		}

		internal static IntPtr ClassOf (string classname)
		{
			lock (table) {
				if (!ids.TryGetValue ("class " + classname, out var id))
					ids ["class " + classname] = id = NewObject ("java/lang/Class", classname, null);
				return id;
			}
		}

		static string ClassName (IntPtr jclass)
		{
			lock (table)
				return objects [jclass].Name;
		}

		static IntPtr MemberId (string kind, IntPtr jclass, string name, string signature)
		{
			lock (table) {
				var member = new JavaSideMember { ClassName = ClassName (jclass), Name = name, Signature = signature };
				var key = kind + " " + member.ClassName + "." + name + signature;
				if (!ids.TryGetValue (key, out var id)) {
					ids [key] = id = new IntPtr (++lastId);
					members [id] = member;
				}
				return id;
			}
		}

		static IntPtr NewObject (string className, string name, IntPtr[] items)
		{
			lock (table) {
				var id = new IntPtr (++lastId);
				objects [id] = new JavaSideObject { ClassName = className, Name = name, Items = items };
				return id;
			}
		}

		static IntPtr EnumConstant (string className, string name)
		{
			lock (table) {
				var key = "constant " + className + "." + name;
				if (!ids.TryGetValue (key, out var id))
					ids [key] = id = NewObject (className, name, null);
				return id;
			}
		}

		static IEnumerable<string> EnumConstantNames (string className)
		{
			var stubs = typeof (JNIEnv).Assembly;
			var peer = AppDomain.CurrentDomain.GetAssemblies ()
				.Where (a => a == stubs || a.GetReferencedAssemblies ().Any (n => n.Name == stubs.GetName ().Name))
				.SelectMany (a => a.GetTypes ())
				.First (t => t.GetCustomAttribute<RegisterAttribute> (false)?.Name == className);
			return peer.GetProperties (BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
				.Where (p => p.PropertyType == peer && p.GetCustomAttribute<RegisterAttribute> () != null)
				.Select (p => p.GetCustomAttribute<RegisterAttribute> ().Name);
		}
	}
}
