// Stand-in for the Android Java bridge of Unity (AndroidJavaClass, AndroidJavaObject, AndroidJNI,
// AndroidJNIHelper), and for the Java side behind it: the Flurry SDK (com.flurry.android.FlurryAgent),
// the Distimo SDK (com.distimo.sdk.DistimoSDK) and the UnityPlayer activity. java.lang.String,
// java.lang.Throwable and java.util.HashMap hold their values; every other Java call prints one
// line, `Class.method(arg1, arg2, ...)`, to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine {

	public delegate void AndroidJavaRunnable();

#pragma warning disable CS8981 // the lower-case name is the one the callers use
	/// <summary>
	/// Unity's jvalue also has the primitive fields; this stub holds only the object reference l,
	/// so only objects and null can be passed.
	/// </summary>
	public struct jvalue {
		public IntPtr l;
	}
#pragma warning restore CS8981

	public class AndroidJavaObject : IDisposable {
		// Full Java class name, e.g. "java.util.HashMap".
		internal readonly string className;
		// For an object read from a static field: its printed name, e.g. "UnityPlayer.currentActivity".
		internal readonly string fieldName;
		// java.lang.String: its value; java.lang.Throwable: its message object.
		internal readonly object value;
		// java.util.HashMap: keys in insertion order and their entries.
		internal readonly List<string> mapKeys;
		internal readonly Dictionary<string, KeyValuePair<object, object>> mapEntries;
		internal IntPtr handle;

		public AndroidJavaObject(string className, params object[] args) : this(className, null, args) {
		}

		internal AndroidJavaObject(string className, string fieldName, object[] args) {
			this.className = className;
			this.fieldName = fieldName;
			object first = (args != null && args.Length > 0) ? args[0] : null;
			if (className == "java.lang.String") {
				AndroidJavaObject s = first as AndroidJavaObject;
				value = (s != null && s.className == "java.lang.String") ? s.value : first;
			} else if (className == "java.lang.Throwable") {
				value = first;
			} else if (className == "java.util.HashMap") {
				mapKeys = new List<string>();
				mapEntries = new Dictionary<string, KeyValuePair<object, object>>();
			}
			handle = AndroidJNI.Register(this);
		}

		public IntPtr GetRawObject() {
			return handle;
		}

		public IntPtr GetRawClass() {
			return AndroidJNI.ClassHandle(className);
		}

		/// <summary>
		/// Unity runs the Java method; here the call only prints its line, then runs at once any
		/// AndroidJavaRunnable among the arguments.
		/// </summary>
		public void Call(string methodName, params object[] args) {
			Invoke(PrintedName(), methodName, args);
		}

		public void CallStatic(string methodName, params object[] args) {
			Invoke(ShortName(className), methodName, args);
		}

		/// <summary>
		/// Unity reads the Java static field; here an object field gives a named placeholder, and
		/// any other type prints the field's name and gives its default.
		/// </summary>
		public T GetStatic<T>(string fieldName) {
			string name = ShortName(className) + "." + fieldName;
			if (typeof(T) == typeof(AndroidJavaObject)) {
				return (T)(object)new AndroidJavaObject(className + "." + fieldName, name, null);
			}
			Console.WriteLine(name);
			return default(T);
		}

		public void Dispose() {
			if (handle != IntPtr.Zero) {
				AndroidJNI.Release(handle);
				handle = IntPtr.Zero;
			}
		}

		// HashMap.put: stores the pair (a key already there keeps its place) and answers the old value.
		internal object Put(object key, object val) {
			string k = Format(key);
			KeyValuePair<object, object> old;
			bool had = mapEntries.TryGetValue(k, out old);
			if (!had) {
				mapKeys.Add(k);
			}
			mapEntries[k] = new KeyValuePair<object, object>(key, val);
			return had ? old.Value : null;
		}

		private static void Invoke(string target, string methodName, object[] args) {
			StringBuilder line = new StringBuilder(target).Append('.').Append(methodName).Append('(');
			if (args != null) {
				for (int i = 0; i < args.Length; i++) {
					if (i > 0) {
						line.Append(", ");
					}
					line.Append(Format(args[i]));
				}
			}
			Console.WriteLine(line.Append(')').ToString());
			if (args != null) {
				foreach (object a in args) {
					AndroidJavaRunnable r = a as AndroidJavaRunnable;
					if (r != null) {
						r();
					}
				}
			}
		}

		private string PrintedName() {
			return fieldName ?? ShortName(className);
		}

		private static string ShortName(string className) {
			int dot = className.LastIndexOf('.');
			return dot < 0 ? className : className.Substring(dot + 1);
		}

		internal static string Format(object o) {
			if (o == null) {
				return "null";
			}
			if (o is string) {
				return (string)o;
			}
			if (o is AndroidJavaRunnable) {
				return "Runnable";
			}
			AndroidJavaObject j = o as AndroidJavaObject;
			if (j == null) {
				IFormattable f = o as IFormattable;
				return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : o.ToString();
			}
			if (j.fieldName != null) {
				return j.fieldName;
			}
			if (j is AndroidJavaClass) {
				return ShortName(j.className);
			}
			switch (j.className) {
			case "java.lang.String":
				return Format(j.value);
			case "java.lang.Throwable":
				return "Throwable(" + Format(j.value) + ")";
			case "java.util.HashMap":
				StringBuilder sb = new StringBuilder("{");
				for (int i = 0; i < j.mapKeys.Count; i++) {
					if (i > 0) {
						sb.Append(", ");
					}
					sb.Append(j.mapKeys[i]).Append('=').Append(Format(j.mapEntries[j.mapKeys[i]].Value));
				}
				return sb.Append('}').ToString();
			default:
				return ShortName(j.className);
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className, null, null) {
		}
	}

	public static class AndroidJNIHelper {
		/// <summary>
		/// Unity looks the method up in the Java class; here every name and signature gets a
		/// handle, made once per class, name and signature.
		/// </summary>
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) {
			return AndroidJNI.MethodHandle(AndroidJNI.Resolve(javaClass) as string, methodName, signature);
		}

		// Only AndroidJavaObjects (passed by their raw handle) and null are taken.
		public static jvalue[] CreateJNIArgArray(object[] args) {
			jvalue[] result = new jvalue[args.Length];
			for (int i = 0; i < args.Length; i++) {
				if (args[i] != null && !(args[i] is AndroidJavaObject)) {
					throw new NotSupportedException("CreateJNIArgArray: " + args[i].GetType().Name);
				}
				result[i].l = args[i] == null ? IntPtr.Zero : ((AndroidJavaObject)args[i]).handle;
			}
			return result;
		}
	}

	public static class AndroidJNI {
		private sealed class MethodRef {
			public string className, name, signature;
		}

		// Raw handles (objects, classes, method ids) and what they stand for.
		private static readonly Dictionary<IntPtr, object> table = new Dictionary<IntPtr, object>();
		private static readonly Dictionary<string, IntPtr> classes = new Dictionary<string, IntPtr>();
		private static readonly Dictionary<string, IntPtr> methods = new Dictionary<string, IntPtr>();
		private static long next;

		// Only HashMap.put is held; any other method prints its line and answers a null handle.
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) {
			AndroidJavaObject target = Resolve(obj) as AndroidJavaObject;
			MethodRef m = Resolve(methodID) as MethodRef;
			if (target == null || m == null) {
				throw new ArgumentException("AndroidJNI.CallObjectMethod: unknown object or method id");
			}
			object[] values = new object[args == null ? 0 : args.Length];
			for (int i = 0; i < values.Length; i++) {
				values[i] = Resolve(args[i].l);
			}
			if (target.mapKeys != null && m.name == "put" && values.Length == 2) {
				object old = target.Put(values[0], values[1]);
				AndroidJavaObject oldObj = old as AndroidJavaObject;
				return oldObj == null ? IntPtr.Zero : oldObj.handle;
			}
			target.Call(m.name, values);
			return IntPtr.Zero;
		}

		internal static IntPtr Register(object o) {
			lock (table) {
				IntPtr h = new IntPtr(++next);
				table[h] = o;
				return h;
			}
		}

		internal static void Release(IntPtr h) {
			lock (table) {
				table.Remove(h);
			}
		}

		internal static object Resolve(IntPtr h) {
			lock (table) {
				object o;
				return table.TryGetValue(h, out o) ? o : null;
			}
		}

		internal static IntPtr ClassHandle(string className) {
			lock (table) {
				IntPtr h;
				if (!classes.TryGetValue(className, out h)) {
					h = Register(className);
					classes[className] = h;
				}
				return h;
			}
		}

		internal static IntPtr MethodHandle(string className, string name, string signature) {
			string key = className + "." + name + signature;
			lock (table) {
				IntPtr h;
				if (!methods.TryGetValue(key, out h)) {
					h = Register(new MethodRef { className = className, name = name, signature = signature });
					methods[key] = h;
				}
				return h;
			}
		}
	}
}
