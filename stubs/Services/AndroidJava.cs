// Stand-in for the Android device's Java bridge (AndroidJavaClass, AndroidJavaObject): nothing runs on a device;
// constructions and calls are logged with readable arguments, static fields read their own name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string name;
		readonly List<string> calls = new List<string>();

		internal AndroidJavaObject(string name, bool quiet) { this.name = name; }

		public AndroidJavaObject(string className, params object[] args) : this(className, true)
		{
			Debug.Log("Android: new " + className + "(" + join(args) + ")");
		}

		static string join(object[] args)
		{
			return args == null ? "" : string.Join(", ", args.Select(a => a == null ? "null" : a.ToString()));
		}

		string invoke(string method, object[] args)
		{
			string call = method + "(" + join(args) + ")";
			calls.Add(call);
			Debug.Log("Android: " + name + "." + call);
			return name + "." + call;
		}

		static T result<T>(string text)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(text, true);
			if (typeof(T) == typeof(string)) return (T)(object)text;
			return default(T);
		}

		public void Call(string methodName, params object[] args) { invoke(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return result<T>(invoke(methodName, args)); }
		public T CallStatic<T>(string methodName, params object[] args) { return result<T>(invoke(methodName, args)); }

		public T GetStatic<T>(string fieldName)
		{
			// For string the field name itself comes back, and other types get a new logged object
			// or default, whereas Unity reads the Java static field's value.
			return typeof(T) == typeof(string) ? (T)(object)fieldName : result<T>(name + "." + fieldName);
		}

		public override string ToString()
		{
			return calls.Count == 0 ? name : name + " {" + string.Join("; ", calls) + "}";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
