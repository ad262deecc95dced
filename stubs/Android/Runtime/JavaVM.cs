// Stand-in for the Java VM behind JNI: a small heap of stand-in Java objects reached through reference handles
// (local and global refs alike), the classes that can be instantiated, method ids, and the callable wrappers
// through which Java calls reach managed overrides (found by the binding's [Register] connectors, as Xamarin does).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.Runtime;

namespace StandIn
{
	/// <summary>An object on the stand-in Java heap.</summary>
	public class JavaObject
	{
		readonly List<string> types = new List<string> ();
		WeakReference<Java.Lang.Object> weakPeer;
		Java.Lang.Object strongPeer;

		public JavaObject (string className, params string[] supertypes)
		{
			ClassName = className;
			types.Add (className);
			types.AddRange (supertypes);
			if (!types.Contains ("java/lang/Object"))
				types.Add ("java/lang/Object");
		}

		public string ClassName { get; private set; }
		public IReadOnlyList<string> Types => types;

		/// <summary>The managed type whose overrides this object calls (a managed subclass or implementer).</summary>
		public Type CallableWrapperOf { get; private set; }

		/// <summary>The managed peer; held strongly for callable wrappers, weakly for plain Java objects.</summary>
		public Java.Lang.Object Peer {
			get {
				if (strongPeer != null)
					return strongPeer;
				return weakPeer != null && weakPeer.TryGetTarget (out var p) ? p : null;
			}
			set {
				if (CallableWrapperOf != null)
					strongPeer = value;
				else
					weakPeer = value == null ? null : new WeakReference<Java.Lang.Object> (value);
			}
		}

		public bool IsInstanceOf (string className) => types.Contains (className);

		public void MakeCallableWrapper (Type managedType)
		{
			CallableWrapperOf = managedType;
			ClassName = "mono/" + managedType.FullName.Replace ('.', '/').Replace ('+', '_');
			types.Insert (0, ClassName);
			foreach (var i in managedType.GetInterfaces ()) {
				var r = i.GetCustomAttribute<RegisterAttribute> (false);
				if (r != null && !types.Contains (r.Name))
					types.Add (r.Name);
			}
		}

		/// <summary>A virtual call: a managed override wins over the Java implementation.</summary>
		public object Invoke (string name, string signature, object[] args)
		{
			if (CallableWrapperOf != null && JavaVM.TryCallManaged (this, name, signature, args, out var result))
				return result;
			return InvokeJava (name, signature, args);
		}

		public override string ToString () => ClassName.Replace ('/', '.') + "@" + GetHashCode ().ToString ("x");

		/// <summary>The Java implementation of the method (a non-virtual call).</summary>
		public virtual object InvokeJava (string name, string signature, object[] args)
		{
			throw new InvalidOperationException ("java.lang.NoSuchMethodError: " + ClassName + "." + name + signature);
		}
	}

	/// <summary>A java.lang.Class object.</summary>
	public sealed class JavaClass : JavaObject
	{
		public JavaClass (string name) : base ("java/lang/Class") { Name = name; }
		public string Name { get; }
	}

	public static unsafe class JavaVM
	{
		static readonly object gate = new object ();
		static readonly Dictionary<IntPtr, JavaObject> refs = new Dictionary<IntPtr, JavaObject> ();
		static long nextRef = 0x1000;
		static readonly Dictionary<string, JavaClass> classObjects = new Dictionary<string, JavaClass> ();
		static readonly Dictionary<string, (Func<string, object[], JavaObject> ctor, Func<string, string, object[], object> statics)> classes =
			new Dictionary<string, (Func<string, object[], JavaObject>, Func<string, string, object[], object>)> ();
		static readonly Dictionary<string, Type> managedTypes = new Dictionary<string, Type> ();
		static readonly List<(string Name, string Signature)> methods = new List<(string, string)> ();
		static readonly ConcurrentDictionary<(Type, string, string), Delegate> handlers = new ConcurrentDictionary<(Type, string, string), Delegate> ();

		static JavaVM ()
		{
			AndroidClasses.Define ();
			BiometricPromptLibrary.Define ();
		}

		// ---- references ----
		public static IntPtr NewRef (JavaObject o)
		{
			if (o == null)
				return IntPtr.Zero;
			lock (gate) {
				nextRef += 8;
				refs [(IntPtr) nextRef] = o;
				return (IntPtr) nextRef;
			}
		}

		public static JavaObject Get (IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				return null;
			lock (gate) {
				if (refs.TryGetValue (handle, out var o))
					return o;
			}
			throw new InvalidOperationException ("JNI ERROR: use of deleted or invalid reference 0x" + handle.ToString ("x"));
		}

		/// <summary>The object of a reference, or null if the reference is gone.</summary>
		public static JavaObject TryGet (IntPtr handle)
		{
			lock (gate)
				return refs.TryGetValue (handle, out var o) ? o : null;
		}

		public static void DeleteRef (IntPtr handle)
		{
			lock (gate)
				refs.Remove (handle);
		}

		// ---- classes ----
		public static void DefineClass (string name, Func<string, object[], JavaObject> ctor, Func<string, string, object[], object> statics = null)
		{
			lock (gate)
				classes [name] = (ctor, statics);
		}

		/// <summary>
		/// Any name gets a Class object here, including one no Java VM could load, whereas JNI
		/// FindClass fails with NoClassDefFoundError for such a name.
		/// </summary>
		public static JavaClass ClassOf (string name)
		{
			lock (gate) {
				if (!classObjects.TryGetValue (name, out var c))
					classObjects [name] = c = new JavaClass (name);
				return c;
			}
		}

		public static JavaObject NewInstance (string className, string signature, object[] args)
		{
			(Func<string, object[], JavaObject> ctor, Func<string, string, object[], object> statics) def;
			lock (gate)
				classes.TryGetValue (className, out def);
			if (def.ctor != null)
				return def.ctor (signature, args) ?? throw new InvalidOperationException ("java.lang.NoSuchMethodError: " + className + ".<init>" + signature);
			// A class with no definition still gets a bare object for a no-argument constructor,
			// even where a Java VM would find no such class.
			if (signature == "()V")
				return new JavaObject (className);
			throw new InvalidOperationException ("java.lang.NoClassDefFoundError: " + className);
		}

		public static object InvokeStatic (string className, string name, string signature, object[] args)
		{
			(Func<string, object[], JavaObject> ctor, Func<string, string, object[], object> statics) def;
			lock (gate)
				classes.TryGetValue (className, out def);
			if (def.statics == null)
				throw new InvalidOperationException ("java.lang.NoSuchMethodError: " + className + "." + name + signature);
			return def.statics (name, signature, args);
		}

		public static IntPtr MethodId (string name, string signature)
		{
			lock (gate) {
				int i = methods.IndexOf ((name, signature));
				if (i < 0) {
					methods.Add ((name, signature));
					i = methods.Count - 1;
				}
				return (IntPtr) (i + 1);
			}
		}

		public static (string Name, string Signature) Method (IntPtr id)
		{
			lock (gate)
				return methods [(int) id - 1];
		}

		// ---- signatures and arguments ----
		public static List<string> ParameterTypes (string signature)
		{
			var list = new List<string> ();
			int i = signature.IndexOf ('(') + 1;
			while (signature [i] != ')') {
				int start = i;
				while (signature [i] == '[')
					i++;
				if (signature [i] == 'L')
					i = signature.IndexOf (';', i);
				i++;
				list.Add (signature.Substring (start, i - start));
			}
			return list;
		}

		/// <summary>Reads a JniArgumentValue/JValue array (8 bytes a slot) as the signature's parameters.</summary>
		public static object[] ReadArgs (string signature, long* slots)
		{
			var types = ParameterTypes (signature);
			var args = new object [types.Count];
			for (int k = 0; k < types.Count; k++) {
				switch (types [k] [0]) {
				case 'Z': args [k] = (slots [k] & 0xFF) != 0; break;
				case 'B': case 'C': case 'S': case 'I': args [k] = (int) slots [k]; break;
				case 'J': args [k] = slots [k]; break;
				case 'F': args [k] = BitConverter.Int32BitsToSingle ((int) slots [k]); break;
				case 'D': args [k] = BitConverter.Int64BitsToDouble (slots [k]); break;
				default: args [k] = Get ((IntPtr) slots [k]); break;
				}
			}
			return args;
		}

		// ---- managed peers ----
		public static void BindManagedType (string className, Type type)
		{
			lock (gate) {
				if (!managedTypes.TryGetValue (className, out var had) || (had.Name.EndsWith ("Invoker") && !type.Name.EndsWith ("Invoker")))
					managedTypes [className] = type;
			}
		}

		internal static bool IsBound (Type t) => t.GetCustomAttribute<RegisterAttribute> (false)?.DoNotGenerateAcw == true;

		/// <summary>The Java class a managed type's object is made of: its nearest bound base.</summary>
		internal static string BoundClassName (Type t)
		{
			for (; t != null; t = t.BaseType)
				if (IsBound (t))
					return t.GetCustomAttribute<RegisterAttribute> (false).Name;
			return "java/lang/Object";
		}

		/// <summary>The managed type to wrap a Java object with, when it has no live peer.</summary>
		internal static Type WrapperType (Type wanted, JavaObject o)
		{
			lock (gate) {
				foreach (var name in o.Types)
					if (managedTypes.TryGetValue (name, out var m) && wanted.IsAssignableFrom (m) && !m.IsAbstract && !m.IsInterface)
						return m;
			}
			if (wanted.IsInterface) {
				var r = wanted.GetCustomAttribute<RegisterAttribute> (false);
				var invoker = r?.Connector == null ? null : FindType (r.Connector, wanted);
				return invoker ?? throw new InvalidCastException ("No invoker for " + wanted.FullName);
			}
			if (wanted.IsAbstract)
				return wanted.Assembly.GetType (wanted.FullName + "Invoker") ?? throw new InvalidCastException ("No invoker for " + wanted.FullName);
			return wanted;
		}

		static Type FindType (string name, Type near)
		{
			name = name.Split (',') [0].Trim ().Replace ('/', '+');
			return near.Assembly.GetType (name) ?? Type.GetType (name);
		}

		// ---- callable wrappers: Java -> managed ----
		internal static bool TryCallManaged (JavaObject o, string name, string signature, object[] args, out object result)
		{
			result = null;
			var handler = handlers.GetOrAdd ((o.CallableWrapperOf, name, signature), k => FindHandler (k.Item1, k.Item2, k.Item3));
			if (handler == null)
				return false;
			var ps = handler.Method.GetParameters ();
			var call = new object [ps.Length];
			var made = new List<IntPtr> ();
			// The JNIEnv argument of every connector handler is IntPtr.Zero here, while
			// Mono.Android passes the thread's JNIEnv pointer.
			call [0] = IntPtr.Zero;
			call [1] = NewRef (o);
			made.Add ((IntPtr) call [1]);
			for (int k = 0; k < args.Length; k++) {
				if (ps [k + 2].ParameterType == typeof (IntPtr)) {
					var h = NewRef (args [k] as JavaObject);
					made.Add (h);
					call [k + 2] = h;
				} else
					call [k + 2] = args [k];
			}
			try {
				var r = handler.DynamicInvoke (call);
				if (r is IntPtr h && h != IntPtr.Zero) {
					result = Get (h);
					DeleteRef (h);
				}
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
			} finally {
				foreach (var h in made)
					DeleteRef (h);
			}
			return true;
		}

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static Delegate FindHandler (Type t, string name, string signature)
		{
			foreach (var i in t.GetInterfaces ())
				foreach (var m in i.GetMethods ()) {
					var r = m.GetCustomAttribute<RegisterAttribute> (false);
					if (r != null && r.Name == name && r.Signature == signature && !string.IsNullOrEmpty (r.Connector))
						return Handler (r.Connector, i);
				}
			for (var b = t; b != null; b = b.BaseType)
				foreach (var m in b.GetMethods (All | BindingFlags.DeclaredOnly)) {
					var r = m.GetCustomAttribute<RegisterAttribute> (false);
					if (r == null || r.Name != name || r.Signature != signature || string.IsNullOrEmpty (r.Connector) || !m.IsVirtual)
						continue;
					var definition = m.GetBaseDefinition ();
					foreach (var impl in t.GetMethods (All))
						if (impl.GetBaseDefinition () == definition && !IsBound (impl.DeclaringType))
							return Handler (r.Connector, b);
					return null;
				}
			return null;
		}

		static Delegate Handler (string connector, Type declaring)
		{
			var parts = connector.Split (new [] { ':' }, 2);
			var type = parts.Length > 1 ? FindType (parts [1], declaring) : declaring;
			var get = type?.GetMethod (parts [0], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
				?? throw new InvalidOperationException ("Connector not found: " + connector);
			return (Delegate) get.Invoke (null, null);
		}
	}
}
