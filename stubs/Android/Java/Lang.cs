// Stand-in for Mono.Android's java.lang bindings: Java.Lang.Object (the managed peer of a Java object, kept in
// the peer table of StandIn.JavaVM), Java.Lang.String and ICharSequence.
using System;
using Android.Runtime;
using StandIn;

namespace Java.Lang
{
	public interface ICharSequence : IJavaObject
	{
	}

	[Register ("java/lang/Object", DoNotGenerateAcw = true)]
	public class Object : IJavaObject
	{
		static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers ("java/lang/Object", typeof (Object));
		IntPtr handle;

		/// <summary>Creates the Java object: of its bound class, or a callable wrapper for a managed subclass.</summary>
		public Object ()
		{
			var o = JavaVM.NewInstance (JavaVM.BoundClassName (GetType ()), "()V", System.Array.Empty<object> ());
			if (!JavaVM.IsBound (GetType ()))
				o.MakeCallableWrapper (GetType ());
			SetHandle (JavaVM.NewRef (o), JniHandleOwnership.TransferLocalRef);
		}

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle != IntPtr.Zero)
				SetHandle (handle, transfer);
		}

		~Object ()
		{
			Dispose (false);
		}

		public IntPtr Handle => handle;

		public virtual Java.Interop.JniPeerMembers JniPeerMembers => _members;
		protected virtual IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;
		protected virtual Type ThresholdType => _members.ManagedPeerType;

		/// <summary>Takes a reference to the Java object as this peer's own (global) reference.</summary>
		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			var o = JavaVM.Get (value);
			handle = transfer == JniHandleOwnership.TransferGlobalRef ? value : JavaVM.NewRef (o);
			if (transfer == JniHandleOwnership.TransferLocalRef)
				JavaVM.DeleteRef (value);
			if (o != null)
				o.Peer = this;
		}

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
			=> GetObject<T> (handle, transfer);

		/// <summary>The managed peer of a Java reference: the live one, or a new wrapper (invoker for interfaces).</summary>
		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			if (handle == IntPtr.Zero)
				return null;
			var o = JavaVM.Get (handle);
			var peer = o.Peer;
			if (peer != null) {
				if (transfer != JniHandleOwnership.DoNotTransfer)
					JavaVM.DeleteRef (handle);
				return (T) (object) peer;
			}
			var type = JavaVM.WrapperType (typeof (T), o);
			return (T) Activator.CreateInstance (type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
				null, new object [] { handle, transfer }, null);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (handle == IntPtr.Zero)
				return;
			var o = JavaVM.TryGet (handle);
			if (o != null && o.Peer == this)
				o.Peer = null;
			JavaVM.DeleteRef (handle);
			handle = IntPtr.Zero;
		}

		public override string ToString () => handle == IntPtr.Zero ? base.ToString () : JavaVM.Get (handle).ToString ();
	}

	[Register ("java/lang/String", DoNotGenerateAcw = true)]
	public sealed class String : Object, ICharSequence
	{
		public String (string value) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			SetHandle (JavaVM.NewRef (new JavaString (value)), JniHandleOwnership.TransferLocalRef);
		}

		internal String (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
	}
}

namespace Java.IO
{
	[Register ("java/io/File", DoNotGenerateAcw = true)]
	public class File : Java.Lang.Object
	{
		public File (File parent, string child) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A null parent throws NullReferenceException here, whereas java.io.File then uses the
			// child alone. An absolute child also replaces the parent in Path.Combine, while
			// java.io.File still places it under the parent.
			Path = System.IO.Path.Combine (parent.Path, child);
			SetHandle (JavaVM.NewRef (new JavaObject ("java/io/File")), JniHandleOwnership.TransferLocalRef);
		}

		internal File (string path) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			Path = path;
			SetHandle (JavaVM.NewRef (new JavaObject ("java/io/File")), JniHandleOwnership.TransferLocalRef);
		}

		public string Path { get; }
	}
}

namespace Java.Security
{
	[Register ("java/security/Signature", DoNotGenerateAcw = true)]
	public class Signature : Java.Lang.Object
	{
		protected Signature (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}
}

namespace Javax.Crypto
{
	[Register ("javax/crypto/Cipher", DoNotGenerateAcw = true)]
	public class Cipher : Java.Lang.Object
	{
		protected Cipher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	[Register ("javax/crypto/Mac", DoNotGenerateAcw = true)]
	public class Mac : Java.Lang.Object
	{
		protected Mac (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}
}
