// Stand-in for Android's android.app classes the code calls: Activity (a Context), Dialog, DialogFragment (its
// onCreateDialog reached through the Java side), the [IntentFilter] attribute.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Activity", DoNotGenerateAcw = true)]
	public class Activity : Android.Content.Context
	{
		public Activity ()
		{
		}

		/// <summary>
		/// The body is empty in this stub. Android's onCreate restores saved state, and Android
		/// throws SuperNotCalledException when an override skips base.OnCreate; neither happens
		/// here.
		/// </summary>
		protected virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		internal void PerformCreate (Bundle savedInstanceState) => OnCreate (savedInstanceState);
	}

	[Register ("android/app/Dialog", DoNotGenerateAcw = true)]
	public class Dialog : Java.Lang.Object
	{
		protected Dialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}

	[Register ("android/app/DialogFragment", DoNotGenerateAcw = true)]
	public class DialogFragment : Java.Lang.Object
	{
		static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("android/app/DialogFragment", typeof (DialogFragment));

		protected DialogFragment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public override Java.Interop.JniPeerMembers JniPeerMembers => _members;

		public virtual unsafe Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			var args = stackalloc Java.Interop.JniArgumentValue [1];
			args [0] = new Java.Interop.JniArgumentValue (savedInstanceState == null ? IntPtr.Zero : savedInstanceState.Handle);
			var r = _members.InstanceMethods.InvokeVirtualObjectMethod ("onCreateDialog.(Landroid/os/Bundle;)Landroid/app/Dialog;", this, args);
			return GetObject<Dialog> (r.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	/// <summary>
	/// Only Actions and Categories are modelled here; Xamarin's IntentFilterAttribute also carries
	/// data-scheme, priority and label properties.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute (string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public string[] Categories { get; set; }
	}
}
