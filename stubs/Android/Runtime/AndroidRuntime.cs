// Stand-in for Xamarin.Android's Android.Runtime (the JNI glue of Mono.Android): the attribute, handle
// ownership, JNIEnv and JValue as the generated binding code calls them. They work on the stand-in Java heap
// of StandIn.JavaVM instead of a Java VM.
using System;
using StandIn;

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property |
		AttributeTargets.Field | AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) { Name = name; }
		public RegisterAttribute (string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
		public string Name { get; }
		public string Signature { get; }
		public string Connector { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	/// <summary>The member table of a bound Java type (same as JniPeerMembers here).</summary>
	public class XAPeerMembers : Java.Interop.JniPeerMembers
	{
		public XAPeerMembers (string jniPeerTypeName, Type managedPeerType) : base (jniPeerTypeName, managedPeerType) { }
	}

	public static class JNINativeWrapper
	{
		// The real one wraps the delegate so exceptions don't cross into Java; calls here stay managed.
		public static Delegate CreateDelegate (Delegate dlg) => dlg;
	}

	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct JValue
	{
		[System.Runtime.InteropServices.FieldOffset (0)] internal bool z;
		[System.Runtime.InteropServices.FieldOffset (0)] internal int i;
		[System.Runtime.InteropServices.FieldOffset (0)] internal long j;
		[System.Runtime.InteropServices.FieldOffset (0)] internal float f;
		[System.Runtime.InteropServices.FieldOffset (0)] internal double d;
		[System.Runtime.InteropServices.FieldOffset (0)] internal IntPtr l;
		public JValue (int value) : this () { i = value; }
		public JValue (IntPtr value) : this () { l = value; }
	}

	public static class CharSequence
	{
		public static IntPtr ToLocalJniHandle (Java.Lang.ICharSequence value) => JNIEnv.ToLocalJniHandle (value);
	}

	public static unsafe class JNIEnv
	{
		/// <summary>
		/// Global and local references are the same kind of entry here: a local ref lives until it
		/// is deleted, whereas JNI frees local refs when the native method returns.
		/// </summary>
		public static IntPtr NewGlobalRef (IntPtr jobject) => JavaVM.NewRef (JavaVM.Get (jobject));
		public static void DeleteGlobalRef (IntPtr jobject) => JavaVM.DeleteRef (jobject);
		public static void DeleteLocalRef (IntPtr jobject) => JavaVM.DeleteRef (jobject);

		public static IntPtr ToLocalJniHandle (IJavaObject value)
		{
			if (value == null || value.Handle == IntPtr.Zero)
				return IntPtr.Zero;
			return JavaVM.NewRef (JavaVM.Get (value.Handle));
		}

		public static IntPtr GetObjectClass (IntPtr jobject) => JavaVM.NewRef (JavaVM.ClassOf (JavaVM.Get (jobject).ClassName));

		public static string GetClassNameFromInstance (IntPtr jobject) => JavaVM.Get (jobject)?.ClassName.Replace ('/', '.');

		public static bool IsInstanceOf (IntPtr jobject, IntPtr jclass)
		{
			var o = JavaVM.Get (jobject);
			var c = (JavaClass) JavaVM.Get (jclass);
			// A null object gives false here, whereas JNI IsInstanceOf answers true for null.
			return o != null && o.IsInstanceOf (c.Name);
		}

		public static IntPtr GetMethodID (IntPtr jclass, string name, string signature)
		{
			if (JavaVM.Get (jclass) is not JavaClass)
				throw new ArgumentException ("not a class reference", nameof (jclass));
			// Any name and signature gets an id without checking the class, whereas JNI
			// GetMethodID fails with NoSuchMethodError when the class lacks the method.
			return JavaVM.MethodId (name, signature);
		}

		public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod)
		{
			var m = JavaVM.Method (jmethod);
			return JavaVM.NewRef ((JavaObject) JavaVM.Get (jobject).Invoke (m.Name, m.Signature, Array.Empty<object> ()));
		}

		public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod) => CallVoidMethod (jobject, jmethod, null);

		public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue* parms)
		{
			var m = JavaVM.Method (jmethod);
			JavaVM.Get (jobject).Invoke (m.Name, m.Signature, JavaVM.ReadArgs (m.Signature, (long*) parms));
		}
	}
}
