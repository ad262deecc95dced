// Stand-in for the Java side of the Android framework classes the binding reaches over JNI: java.lang.String and
// android.app.DialogFragment's onCreateDialog. Other framework objects are plain Java objects of their class.
using System;

namespace StandIn
{
	public sealed class JavaString : JavaObject
	{
		public JavaString (string value) : base ("java/lang/String", "java/lang/CharSequence") { Value = value; }
		public string Value { get; }
		public override string ToString () => Value;

		public override object InvokeJava (string name, string signature, object[] args)
		{
			if (name + signature == "toString()Ljava/lang/String;")
				return this;
			return base.InvokeJava (name, signature, args);
		}
	}

	public class JavaDialogFragment : JavaObject
	{
		public JavaDialogFragment (string className, params string[] supertypes)
			: base (className, Append (supertypes, "android/app/DialogFragment", "android/app/Fragment")) { }

		static string[] Append (string[] a, params string[] b)
		{
			var r = new string [a.Length + b.Length];
			a.CopyTo (r, 0);
			b.CopyTo (r, a.Length);
			return r;
		}

		public override object InvokeJava (string name, string signature, object[] args)
		{
			// Gives a bare android/app/Dialog with no context or theme, whereas
			// DialogFragment.onCreateDialog builds a Dialog for the fragment's activity and theme.
			if (name + signature == "onCreateDialog(Landroid/os/Bundle;)Landroid/app/Dialog;")
				return new JavaObject ("android/app/Dialog");
			return base.InvokeJava (name, signature, args);
		}
	}

	static class AndroidClasses
	{
		internal static void Define ()
		{
			JavaVM.DefineClass ("android/app/DialogFragment", (sig, a) => sig == "()V" ? new JavaDialogFragment ("android/app/DialogFragment") : null);
			JavaVM.BindManagedType ("java/lang/String", typeof (Java.Lang.String));
			JavaVM.BindManagedType ("android/os/CancellationSignal", typeof (Android.OS.CancellationSignal));
			JavaVM.BindManagedType ("android/app/Dialog", typeof (Android.App.Dialog));
		}
	}
}
