/*
 * Binds a Java biometric prompt class and its nested types to C#, so managed code can build a
 * prompt, start authentication and receive the outcome through JNI. Control flows from a Builder,
 * whose setters forward title, subtitle, description and negative-button settings to Java and
 * return a builder for chaining, to Build, which yields a BiometricPromptCompat. Its Authenticate
 * overloads pass an optional crypto object, cancellation signal and callback to Java as raw
 * handles. Results travel the other way: when a managed type implements IAuthenticationCallback,
 * Java calls static n_ entry points that find that managed object and invoke it. The outer class,
 * Builder and DefaultCryptoObject look up method IDs through a static JniPeerMembers table by name
 * and signature, while each internal invoker looks up IDs on its wrapped object's own class and
 * caches them per instance.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Ellatec.Drabetor.Support.Biometricprompt
{
	// Metadata.xml XPath class reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']"
	[global::Android.Runtime.Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat", DoNotGenerateAcw=true)]
	public sealed class BiometricPromptCompat : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ACQUIRED_GOOD']"
		[Register ("BIOMETRIC_ACQUIRED_GOOD")]
		public const int BiometricAcquiredGood = (int) 0;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ACQUIRED_IMAGER_DIRTY']"
		[Register ("BIOMETRIC_ACQUIRED_IMAGER_DIRTY")]
		public const int BiometricAcquiredImagerDirty = (int) 3;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ACQUIRED_INSUFFICIENT']"
		[Register ("BIOMETRIC_ACQUIRED_INSUFFICIENT")]
		public const int BiometricAcquiredInsufficient = (int) 2;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ACQUIRED_PARTIAL']"
		[Register ("BIOMETRIC_ACQUIRED_PARTIAL")]
		public const int BiometricAcquiredPartial = (int) 1;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ACQUIRED_TOO_FAST']"
		[Register ("BIOMETRIC_ACQUIRED_TOO_FAST")]
		public const int BiometricAcquiredTooFast = (int) 5;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ACQUIRED_TOO_SLOW']"
		[Register ("BIOMETRIC_ACQUIRED_TOO_SLOW")]
		public const int BiometricAcquiredTooSlow = (int) 4;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_CANCELED']"
		[Register ("BIOMETRIC_ERROR_CANCELED")]
		public const int BiometricErrorCanceled = (int) 5;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_HW_NOT_PRESENT']"
		[Register ("BIOMETRIC_ERROR_HW_NOT_PRESENT")]
		public const int BiometricErrorHwNotPresent = (int) 12;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_HW_UNAVAILABLE']"
		[Register ("BIOMETRIC_ERROR_HW_UNAVAILABLE")]
		public const int BiometricErrorHwUnavailable = (int) 1;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_LOCKOUT']"
		[Register ("BIOMETRIC_ERROR_LOCKOUT")]
		public const int BiometricErrorLockout = (int) 7;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_LOCKOUT_PERMANENT']"
		[Register ("BIOMETRIC_ERROR_LOCKOUT_PERMANENT")]
		public const int BiometricErrorLockoutPermanent = (int) 9;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_NO_BIOMETRICS']"
		[Register ("BIOMETRIC_ERROR_NO_BIOMETRICS")]
		public const int BiometricErrorNoBiometrics = (int) 11;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_NO_SPACE']"
		[Register ("BIOMETRIC_ERROR_NO_SPACE")]
		public const int BiometricErrorNoSpace = (int) 4;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_TIMEOUT']"
		[Register ("BIOMETRIC_ERROR_TIMEOUT")]
		public const int BiometricErrorTimeout = (int) 3;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_UNABLE_TO_PROCESS']"
		[Register ("BIOMETRIC_ERROR_UNABLE_TO_PROCESS")]
		public const int BiometricErrorUnableToProcess = (int) 2;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_USER_CANCELED']"
		[Register ("BIOMETRIC_ERROR_USER_CANCELED")]
		public const int BiometricErrorUserCanceled = (int) 10;
		// Metadata.xml XPath field reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/field[@name='BIOMETRIC_ERROR_VENDOR']"
		[Register ("BIOMETRIC_ERROR_VENDOR")]
		public const int BiometricErrorVendor = (int) 8;

		/// <summary>
		/// Static peer-member table for the outer class, keyed by its Java class name and tied to
		/// this managed type; all three Authenticate overloads and both static checks resolve and
		/// cache their Java method IDs through it, so it must be initialised before any of them
		/// runs.
		/// </summary>
		internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat", typeof (BiometricPromptCompat));

		/// <summary>
		/// JNI class handle of the Java peer type, taken from the shared member table rather than
		/// looked up per call; ThresholdClass returns it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base Java.Lang.Object this class's member table, so inherited calls resolve
		/// against this Java class rather than java.lang.Object.
		/// </summary>
		public override Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType together tell the binding runtime which Java class and
		/// managed type this wrapper stands for; virtual-call helpers compare an instance's type
		/// against them.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Uses the managed type registered in the member table, which is BiometricPromptCompat
		/// itself.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference; transfer decides whether the wrapper takes ownership
		/// of that reference. No public constructor exists, so user code gets instances from
		/// Builder.Build.
		/// </summary>
		internal BiometricPromptCompat (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/method[@name='authenticate' and count(parameter)=2 and parameter[1][@type='android.os.CancellationSignal'] and parameter[2][@type='ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.IAuthenticationCallback']]"
		[Register ("authenticate", "(Landroid/os/CancellationSignal;Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback;)V", "")]
		public unsafe void Authenticate (global::Android.OS.CancellationSignal? cancel, global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback? callback)
		{
			// Method name plus JNI signature; the member table uses this exact string as the cache
			// key for the method ID, so it must match the Java method's parameter and return
			// types.
			const string __id = "authenticate.(Landroid/os/CancellationSignal;Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback;)V";
			
			try {
				// Argument slots live on the stack and vanish when the method returns, so nothing
				// here needs freeing.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null signal is sent as IntPtr.Zero, which Java sees as null; otherwise the
				// wrapper's own handle is passed without a new reference, so the caller must keep
				// the object alive until the call ends.
				__args [0] = new JniArgumentValue ((cancel == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cancel).Handle);
				__args [1] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				// Dispatches virtually on the Java instance. The Java method returns void, so
				// success, failure, help and errors reach the caller only through the callback's
				// methods.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/method[@name='authenticate' and count(parameter)=1 and parameter[1][@type='ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.IAuthenticationCallback']]"
		[Register ("authenticate", "(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback;)V", "")]
		public unsafe void Authenticate (global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback? callback)
		{
			// Key for the overload that takes only a callback, with no cancellation signal or
			// crypto object.
			const string __id = "authenticate.(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback;)V";
			
			try {
				// One stack slot, matching the single object parameter in the signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Null maps to a Java null; a live callback is passed by its existing handle.
				__args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				// Same virtual dispatch as the other overloads; only the signature key differs.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/method[@name='authenticate' and count(parameter)=3 and parameter[1][@type='ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.ICryptoObject'] and parameter[2][@type='android.os.CancellationSignal'] and parameter[3][@type='ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.IAuthenticationCallback']]"
		[Register ("authenticate", "(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject;Landroid/os/CancellationSignal;Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback;)V", "")]
		public unsafe void Authenticate (global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject? crypto, global::Android.OS.CancellationSignal? cancel, global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback? callback)
		{
			// Key for the three-argument overload; argument order in the array must follow the
			// order in this signature: crypto, signal, callback.
			const string __id = "authenticate.(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject;Landroid/os/CancellationSignal;Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback;)V";
			
			try {
				// Three slots, filled in signature order below.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// The crypto object can be a DefaultCryptoObject or any other ICryptoObject; both
				// are cast to Java.Lang.Object to read their handle.
				__args [0] = new JniArgumentValue ((crypto == null) ? IntPtr.Zero : ((global::Java.Lang.Object) crypto).Handle);
				// Null signal becomes a Java null, as in the two-argument overload.
				__args [1] = new JniArgumentValue ((cancel == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cancel).Handle);
				// Callback handle goes last to match the signature.
				__args [2] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				// Invokes the Java method on this prompt; whatever the callback later receives
				// comes from Java, not from this return.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/method[@name='hasEnrolledFingerprints' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("hasEnrolledFingerprints", "(Landroid/content/Context;)Z", "")]
		public static unsafe bool HasEnrolledFingerprints (global::Android.Content.Context? context)
		{
			// Static method key: takes a Context and returns a JNI boolean.
			const string __id = "hasEnrolledFingerprints.(Landroid/content/Context;)Z";
			
			try {
				// One slot for the context handle.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is forwarded as Java null; how Java treats that is decided by the
				// Java method.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Static call needs no instance; the class is resolved through the member table,
				// and the JNI boolean converts directly to a C# bool.
				bool __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat']/method[@name='isHardwareDetected' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("isHardwareDetected", "(Landroid/content/Context;)Z", "")]
		public static unsafe bool IsHardwareDetected (global::Android.Content.Context? context)
		{
			// Static method key with the same Context-to-boolean shape as HasEnrolledFingerprints.
			const string __id = "isHardwareDetected.(Landroid/content/Context;)Z";
			
			try {
				// Single stack slot for the context.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Context handle is borrowed, not duplicated, for the duration of the call.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Result comes straight from the Java static method; no caching, so each call asks
				// Java again.
				bool __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']"
		[global::Android.Runtime.Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$Builder", DoNotGenerateAcw=true)]
		public sealed class Builder : global::Java.Lang.Object {
			/// <summary>
			/// Builder's own peer-member table, separate from the outer class's, keyed by the
			/// nested Java class name.
			/// </summary>
			internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$Builder", typeof (Builder));

			/// <summary>
			/// JNI class handle for the nested Builder type, from its member table.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Gives the base class the Builder's member table for method lookups.
			/// </summary>
			public override Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Threshold class for the Builder is its own Java class handle.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Threshold type is the managed Builder type registered with the member table.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java builder reference, used when Java hands back a builder from a
			/// setter.
			/// </summary>
			internal Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/constructor[@name='BiometricPromptCompat.Builder' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
			[Register (".ctor", "(Landroid/content/Context;)V", "")]
			public unsafe Builder (global::Android.Content.Context? context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Constructor key: constructors have no method name, only the signature taking a
				// Context.
				const string __id = "(Landroid/content/Context;)V";
				// If a Java peer is already attached, the object is being wrapped around an
				// existing Java instance, and creating a second one would replace that handle, so
				// construction stops here.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				
				try {
					// One stack slot for the context argument.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Context is passed as a borrowed handle; null becomes Java null.
					__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
					// Starts creating the Java object; passing the runtime type lets a managed
					// subclass map to its own Java class instead of the base one.
					var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
					// Attaches the new reference to this wrapper, which takes ownership of the
					// local reference; this must happen before the next step so callbacks during
					// construction find this instance.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					// Completes construction so the Java constructor has run with the context
					// argument.
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat Build ()
			{
				// Key for build, which takes no arguments and returns the prompt class.
				const string __id = "build.()Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat;";
				try {
					// No arguments, so null replaces the argument array.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// The returned local reference is handed to the wrapper, which then owns it.
					// The trailing ! only silences nullability analysis; it performs no check.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setDescription' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setDescription", "(I)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetDescription (int descriptionRes)
			{
				// Key for the resource-id variant of setDescription; the int goes through as-is.
				const string __id = "setDescription.(I)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;";
				try {
					// One slot for the int resource id.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Primitive int goes straight into the slot; no handle or reference is
					// involved.
					__args [0] = new JniArgumentValue (descriptionRes);
					// Calls the Java setter on this builder.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Wraps whatever builder Java returned, so setters can be chained; the wrapper
					// owns the returned local reference.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setDescription' and count(parameter)=1 and parameter[1][@type='java.lang.CharSequence']]"
			[Register ("setDescription", "(Ljava/lang/CharSequence;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetDescription (global::Java.Lang.ICharSequence? description)
			{
				// Key for the CharSequence variant of setDescription.
				const string __id = "setDescription.(Ljava/lang/CharSequence;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;";
				// Creates a new local reference for the text; unlike object arguments elsewhere,
				// this one must be released, which the finally block does.
				var native_description = CharSequence.ToLocalJniHandle (description);
				try {
					// Single slot for the text reference.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The local reference from above is the argument.
					__args [0] = new JniArgumentValue (native_description);
					// Java receives the text reference during this call only.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Builder returned by Java is wrapped and owned by the result.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Frees the text's local reference even when the call throws, since local
					// references are limited in number.
					JNIEnv.DeleteLocalRef (native_description);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setDescription' and count(parameter)=1 and parameter[1][@type='java.lang.CharSequence']]"
			public global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetDescription (string? description)
			{
				// Converts a managed string to a Java string so it can go through the CharSequence
				// overload; null stays null and reaches Java as null.
				var jls_description = description == null ? null : new Java.Lang.String (description);
				// Delegates to the CharSequence overload, which makes and frees its own local
				// reference.
				var __ret = SetDescription (jls_description);
				// Releases the temporary Java string at once instead of waiting for collection.
				if (jls_description != null) jls_description.Dispose ();
				// Returns the builder from the delegated call for chaining.
				return __ret;
			}


			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setNegativeButton' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='android.content.DialogInterface.OnClickListener']]"
			[Register ("setNegativeButton", "(ILandroid/content/DialogInterface$OnClickListener;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetNegativeButton (int textResId, global::Android.Content.IDialogInterfaceOnClickListener? listener)
			{
				// Key for setNegativeButton taking a text resource id and a dialog click listener.
				const string __id = "setNegativeButton.(ILandroid/content/DialogInterface$OnClickListener;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;";
				try {
					// Two slots: resource id, then listener.
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// Resource id is passed as a plain int.
					__args [0] = new JniArgumentValue (textResId);
					// Listener handle is borrowed; null sends a Java null listener.
					__args [1] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
					// Calls the Java setter on this builder.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Wraps the returned builder; it owns the local reference.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setNegativeButton' and count(parameter)=2 and parameter[1][@type='java.lang.CharSequence'] and parameter[2][@type='android.content.DialogInterface.OnClickListener']]"
			[Register ("setNegativeButton", "(Ljava/lang/CharSequence;Landroid/content/DialogInterface$OnClickListener;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetNegativeButton (global::Java.Lang.ICharSequence? text, global::Android.Content.IDialogInterfaceOnClickListener? listener)
			{
				// Key for the CharSequence text variant of setNegativeButton.
				const string __id = "setNegativeButton.(Ljava/lang/CharSequence;Landroid/content/DialogInterface$OnClickListener;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;";
				// Text needs its own local reference, released in the finally block.
				var native_text = CharSequence.ToLocalJniHandle (text);
				try {
					// Two slots, in the signature's order: text, then listener.
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// First argument is the text reference just created.
					__args [0] = new JniArgumentValue (native_text);
					// Listener handle is borrowed, not duplicated.
					__args [1] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
					// Invokes the Java setter with both arguments.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Builder returned by Java becomes the result for chaining.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the text reference whether or not the call succeeded; the listener
					// was borrowed, so it is not released.
					JNIEnv.DeleteLocalRef (native_text);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setNegativeButton' and count(parameter)=2 and parameter[1][@type='java.lang.CharSequence'] and parameter[2][@type='android.content.DialogInterface.OnClickListener']]"
			public global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetNegativeButton (string? text, global::Android.Content.IDialogInterfaceOnClickListener? listener)
			{
				// Null text stays null; otherwise a temporary Java string wraps it.
				var jls_text = text == null ? null : new Java.Lang.String (text);
				// Routes through the CharSequence overload with the same listener.
				var __ret = SetNegativeButton (jls_text, listener);
				// Disposes the temporary Java string once Java has been called.
				if (jls_text != null) jls_text.Dispose ();
				// Passes back the chained builder.
				return __ret;
			}


			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setSubtitle' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setSubtitle", "(I)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetSubtitle (int subtitleRes)
			{
				// Key for setSubtitle by resource id.
				const string __id = "setSubtitle.(I)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;";
				try {
					// One slot for the resource id.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Int goes in directly.
					__args [0] = new JniArgumentValue (subtitleRes);
					// Calls the Java setter.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Wraps and returns the builder for chaining.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setSubtitle' and count(parameter)=1 and parameter[1][@type='java.lang.CharSequence']]"
			[Register ("setSubtitle", "(Ljava/lang/CharSequence;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetSubtitle (global::Java.Lang.ICharSequence? subtitle)
			{
				// Key for setSubtitle with CharSequence text.
				const string __id = "setSubtitle.(Ljava/lang/CharSequence;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;";
				// New local reference for the subtitle; null yields a zero handle.
				var native_subtitle = CharSequence.ToLocalJniHandle (subtitle);
				try {
					// One slot for the text reference.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Text reference as the only argument.
					__args [0] = new JniArgumentValue (native_subtitle);
					// Invokes the setter on this builder.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Returned builder is wrapped with ownership of its reference.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Subtitle reference is released here on every path out of the try.
					JNIEnv.DeleteLocalRef (native_subtitle);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setSubtitle' and count(parameter)=1 and parameter[1][@type='java.lang.CharSequence']]"
			public global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetSubtitle (string? subtitle)
			{
				// Wraps a managed subtitle string as a Java string, or keeps null.
				var jls_subtitle = subtitle == null ? null : new Java.Lang.String (subtitle);
				// Forwards to the CharSequence setter.
				var __ret = SetSubtitle (jls_subtitle);
				// Frees the temporary Java string.
				if (jls_subtitle != null) jls_subtitle.Dispose ();
				// Chained builder result.
				return __ret;
			}


			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setTitle' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setTitle", "(I)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetTitle (int titleRes)
			{
				// Key for setTitle by resource id.
				const string __id = "setTitle.(I)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;";
				try {
					// One slot for the title resource id.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Primitive int argument.
					__args [0] = new JniArgumentValue (titleRes);
					// Calls the Java setter.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Builder result for chaining.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setTitle' and count(parameter)=1 and parameter[1][@type='java.lang.CharSequence']]"
			[Register ("setTitle", "(Ljava/lang/CharSequence;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;", "")]
			public unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetTitle (global::Java.Lang.ICharSequence? title)
			{
				// Key for setTitle with CharSequence text.
				const string __id = "setTitle.(Ljava/lang/CharSequence;)Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$Builder;";
				// Local reference for the title text, released in the finally block.
				var native_title = CharSequence.ToLocalJniHandle (title);
				try {
					// Single argument slot.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Title reference as the argument.
					__args [0] = new JniArgumentValue (native_title);
					// Invokes the setter.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					// Wraps the returned builder.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the title reference on every exit path.
					JNIEnv.DeleteLocalRef (native_title);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.Builder']/method[@name='setTitle' and count(parameter)=1 and parameter[1][@type='java.lang.CharSequence']]"
			public global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.Builder? SetTitle (string? title)
			{
				// Managed title becomes a temporary Java string, or stays null.
				var jls_title = title == null ? null : new Java.Lang.String (title);
				// Delegates to the CharSequence overload.
				var __ret = SetTitle (jls_title);
				// Disposes the temporary string after the call.
				if (jls_title != null) jls_title.Dispose ();
				// Returns the chained builder.
				return __ret;
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.DefaultCryptoObject']"
		[global::Android.Runtime.Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$DefaultCryptoObject", DoNotGenerateAcw=true)]
		public class DefaultCryptoObject : global::Java.Lang.Object, global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject {

			/// <summary>
			/// Member table for the DefaultCryptoObject Java class; its constructors and property
			/// getters resolve method IDs here.
			/// </summary>
			internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$DefaultCryptoObject", typeof (DefaultCryptoObject));

			/// <summary>
			/// Class handle for DefaultCryptoObject from its member table.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Supplies this class's member table to the base object.
			/// </summary>
			public override Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Threshold class is DefaultCryptoObject's Java class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Threshold type is the managed DefaultCryptoObject; a subclass differs from it, which
			/// changes how the virtual getters dispatch.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Protected wrapping constructor, so managed subclasses can also be built around an
			/// existing Java reference.
			/// </summary>
			protected DefaultCryptoObject (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.DefaultCryptoObject']/constructor[@name='BiometricPromptCompat.DefaultCryptoObject' and count(parameter)=1 and parameter[1][@type='java.security.Signature']]"
			[Register (".ctor", "(Ljava/security/Signature;)V", "")]
			public unsafe DefaultCryptoObject (global::Java.Security.Signature? signature) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Constructor key for building the crypto object from a Signature.
				const string __id = "(Ljava/security/Signature;)V";
				// Returns early when a Java peer already exists, to avoid creating a second Java
				// object.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				
				try {
					// One slot for the signature handle; null becomes Java null.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((signature == null) ? IntPtr.Zero : ((global::Java.Lang.Object) signature).Handle);
					// Creates the Java object; the runtime type decides which Java class is
					// instantiated.
					var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
					// Takes ownership of the new reference before construction finishes.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					// Finishes by running the Java constructor with the signature.
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.DefaultCryptoObject']/constructor[@name='BiometricPromptCompat.DefaultCryptoObject' and count(parameter)=1 and parameter[1][@type='javax.crypto.Cipher']]"
			[Register (".ctor", "(Ljavax/crypto/Cipher;)V", "")]
			public unsafe DefaultCryptoObject (global::Javax.Crypto.Cipher? cipher) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Constructor key for the Cipher variant; the steps mirror the Signature
				// constructor.
				const string __id = "(Ljavax/crypto/Cipher;)V";
				// Skips creation when already bound to a Java object.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				
				try {
					// Borrowed cipher handle in the single slot.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((cipher == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cipher).Handle);
					// Starts creating the Java instance for this runtime type.
					var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
					// Wrapper takes the local reference.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					// Runs the Java constructor with the cipher.
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.DefaultCryptoObject']/constructor[@name='BiometricPromptCompat.DefaultCryptoObject' and count(parameter)=1 and parameter[1][@type='javax.crypto.Mac']]"
			[Register (".ctor", "(Ljavax/crypto/Mac;)V", "")]
			public unsafe DefaultCryptoObject (global::Javax.Crypto.Mac? mac) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Constructor key for the Mac variant.
				const string __id = "(Ljavax/crypto/Mac;)V";
				// Same early return when a handle is already set.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				
				try {
					// Borrowed Mac handle as the only argument.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((mac == null) ? IntPtr.Zero : ((global::Java.Lang.Object) mac).Handle);
					// Begins Java instance creation.
					var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
					// Attaches and owns the new reference.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					// Completes construction with the Mac argument.
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
				}
			}

			/// <summary>
			/// Virtual so managed subclasses can override; the Register attribute names
			/// GetGetCipherHandler so Java calls can reach such overrides.
			/// </summary>
			public virtual unsafe global::Javax.Crypto.Cipher? Cipher {
				// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.DefaultCryptoObject']/method[@name='getCipher' and count(parameter)=0]"
				[Register ("getCipher", "()Ljavax/crypto/Cipher;", "GetGetCipherHandler")]
				get {
					const string __id = "getCipher.()Ljavax/crypto/Cipher;";
					try {
						// Virtual invoke uses normal dispatch when this is exactly
						// DefaultCryptoObject and a non-virtual call for a managed subclass, so
						// base.Cipher inside an override reaches Java without looping back into
						// the override.
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						// Wraps the returned Cipher and owns its local reference; a null from Java
						// gives null.
						return global::Java.Lang.Object.GetObject<global::Javax.Crypto.Cipher> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			/// <summary>
			/// Cached delegate for the Java-to-managed getCipher entry point, created on first
			/// request and reused after that.
			/// </summary>
			static Delegate cb_getCipher;
#pragma warning disable 0169
			/// <summary>
			/// Looked up by name from the Register attribute when the runtime registers native
			/// methods for a managed subclass; builds the delegate lazily.
			/// </summary>
			static Delegate GetGetCipherHandler ()
			{
				if (cb_getCipher == null)
					cb_getCipher = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCipher);
				return cb_getCipher;
			}

			/// <summary>
			/// Entry point Java calls; it finds the managed object without taking ownership of
			/// native__this, reads Cipher (running any override), and returns a fresh local
			/// reference to Java.
			/// </summary>
			static IntPtr n_GetCipher (IntPtr jnienv, IntPtr native__this)
			{
				return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.DefaultCryptoObject> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Cipher);
			}
#pragma warning restore 0169

			/// <summary>
			/// Virtual Mac getter, overridable like Cipher, with GetGetMacHandler as its connector.
			/// </summary>
			public virtual unsafe global::Javax.Crypto.Mac? Mac {
				// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.DefaultCryptoObject']/method[@name='getMac' and count(parameter)=0]"
				[Register ("getMac", "()Ljavax/crypto/Mac;", "GetGetMacHandler")]
				get {
					const string __id = "getMac.()Ljavax/crypto/Mac;";
					try {
						// Same virtual versus non-virtual choice as Cipher, based on the
						// instance's runtime type.
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						// Wraps the Mac Java returned; null stays null.
						return global::Java.Lang.Object.GetObject<global::Javax.Crypto.Mac> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			/// <summary>
			/// Lazily created delegate for the getMac entry point.
			/// </summary>
			static Delegate cb_getMac;
#pragma warning disable 0169
			/// <summary>
			/// Connector named in the Mac property's Register attribute; creates the delegate once.
			/// </summary>
			static Delegate GetGetMacHandler ()
			{
				if (cb_getMac == null)
					cb_getMac = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMac);
				return cb_getMac;
			}

			/// <summary>
			/// Java-side call into managed Mac: look up the instance, read Mac, return a local
			/// reference.
			/// </summary>
			static IntPtr n_GetMac (IntPtr jnienv, IntPtr native__this)
			{
				return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.DefaultCryptoObject> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Mac);
			}
#pragma warning restore 0169

			/// <summary>
			/// Virtual Signature getter, the third crypto primitive the constructors can hold.
			/// </summary>
			public virtual unsafe global::Java.Security.Signature? Signature {
				// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.DefaultCryptoObject']/method[@name='getSignature' and count(parameter)=0]"
				[Register ("getSignature", "()Ljava/security/Signature;", "GetGetSignatureHandler")]
				get {
					const string __id = "getSignature.()Ljava/security/Signature;";
					try {
						// Dispatch choice follows the runtime type, as for the other two getters.
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						// Wraps and owns the returned Signature reference.
						return global::Java.Lang.Object.GetObject<global::Java.Security.Signature> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			/// <summary>
			/// Cached delegate for getSignature.
			/// </summary>
			static Delegate cb_getSignature;
#pragma warning disable 0169
			/// <summary>
			/// Connector for the Signature property; creates the delegate on first use.
			/// </summary>
			static Delegate GetGetSignatureHandler ()
			{
				if (cb_getSignature == null)
					cb_getSignature = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSignature);
				return cb_getSignature;
			}

			/// <summary>
			/// Entry point from Java: resolves the managed instance, reads Signature, converts it
			/// to a local reference.
			/// </summary>
			static IntPtr n_GetSignature (IntPtr jnienv, IntPtr native__this)
			{
				return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.DefaultCryptoObject> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Signature);
			}
#pragma warning restore 0169

		}

		/// <summary>
		/// The third Register argument names the invoker used to wrap a Java object that implements
		/// this interface but has no managed peer.
		/// </summary>
		[Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback", "", "Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/IAuthenticationCallbackInvoker")]
		public interface IAuthenticationCallback : IJavaObject {

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.IAuthenticationCallback']/method[@name='onAuthenticationError' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.CharSequence']]"
			[Register ("onAuthenticationError", "(ILjava/lang/CharSequence;)V", "GetOnAuthenticationError_ILjava_lang_CharSequence_Handler:Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/IAuthenticationCallbackInvoker, Shared.Droid.TouchID")]
			void OnAuthenticationError (int p0, global::Java.Lang.ICharSequence p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.IAuthenticationCallback']/method[@name='onAuthenticationFailed' and count(parameter)=0]"
			[Register ("onAuthenticationFailed", "()V", "GetOnAuthenticationFailedHandler:Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/IAuthenticationCallbackInvoker, Shared.Droid.TouchID")]
			void OnAuthenticationFailed ();

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.IAuthenticationCallback']/method[@name='onAuthenticationHelp' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.CharSequence']]"
			[Register ("onAuthenticationHelp", "(ILjava/lang/CharSequence;)V", "GetOnAuthenticationHelp_ILjava_lang_CharSequence_Handler:Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/IAuthenticationCallbackInvoker, Shared.Droid.TouchID")]
			void OnAuthenticationHelp (int p0, global::Java.Lang.ICharSequence p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.IAuthenticationCallback']/method[@name='onAuthenticationSucceeded' and count(parameter)=1 and parameter[1][@type='ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.IAuthenticationResult']]"
			[Register ("onAuthenticationSucceeded", "(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationResult;)V", "GetOnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_Handler:Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/IAuthenticationCallbackInvoker, Shared.Droid.TouchID")]
			void OnAuthenticationSucceeded (global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult p0);

		}

		/// <summary>
		/// Wraps a Java-side callback object so managed code can call its four methods through JNI.
		/// </summary>
		[global::Android.Runtime.Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback", DoNotGenerateAcw=true)]
		internal class IAuthenticationCallbackInvoker : global::Java.Lang.Object, IAuthenticationCallback {

			/// <summary>
			/// Member table keyed by the interface name; calls below do not use it for method IDs.
			/// </summary>
			internal static readonly global::Java.Interop.JniPeerMembers _members = new global::Java.Interop.JniPeerMembers ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationCallback", typeof (IAuthenticationCallbackInvoker));

			/// <summary>
			/// Handle of the interface itself, used only by Validate to test that a handle
			/// implements the interface.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Threshold class is the wrapped object's concrete class from class_ref, not the
			/// interface.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the concrete Java class of the wrapped object; set in the
			/// constructor, deleted in Dispose, and used to look up method IDs.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed wrapper for a handle, reusing an existing peer when the runtime
			/// has one.
			/// </summary>
			public static IAuthenticationCallback? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IAuthenticationCallback> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the base constructor call, so an incompatible handle throws
			/// InvalidCastException, naming its actual Java class, before any wrapper state exists.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.IAuthenticationCallback"));
				return handle;
			}

			/// <summary>
			/// Deletes the global class reference first and zeroes it so a second Dispose does not
			/// delete it again, then lets the base release the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Validate runs before the base constructor stores the handle.
			/// </summary>
			public IAuthenticationCallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Gets the object's class as a local reference, valid only in the current JNI
				// frame.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				// Promotes it to a global reference so it stays valid across calls and threads.
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// Local reference is no longer needed once the global one exists.
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached delegate for the onAuthenticationError entry point.
			/// </summary>
			static Delegate cb_onAuthenticationError_ILjava_lang_CharSequence_;
#pragma warning disable 0169
			/// <summary>
			/// Connector named in the interface's Register attribute; creates the delegate once and
			/// returns it.
			/// </summary>
			static Delegate GetOnAuthenticationError_ILjava_lang_CharSequence_Handler ()
			{
				if (cb_onAuthenticationError_ILjava_lang_CharSequence_ == null)
					cb_onAuthenticationError_ILjava_lang_CharSequence_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr>) n_OnAuthenticationError_ILjava_lang_CharSequence_);
				return cb_onAuthenticationError_ILjava_lang_CharSequence_;
			}

			/// <summary>
			/// Java calls this when a managed type implements the callback: it finds the managed
			/// callback and wraps the message without taking ownership, since JNI owns the incoming
			/// references.
			/// </summary>
			static void n_OnAuthenticationError_ILjava_lang_CharSequence_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
			{
				global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Java.Lang.ICharSequence p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.ICharSequence> (native_p1, JniHandleOwnership.DoNotTransfer)!;
				// Hands the int code and message to the managed implementation.
				__this.OnAuthenticationError (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID cache, zero until the first call.
			/// </summary>
			IntPtr id_onAuthenticationError_ILjava_lang_CharSequence_;
			/// <summary>
			/// Managed-to-Java direction: calls onAuthenticationError on the wrapped Java callback.
			/// </summary>
			public unsafe void OnAuthenticationError (int p0, global::Java.Lang.ICharSequence? p1)
			{
				// Looks up the method on the concrete class only once per invoker.
				if (id_onAuthenticationError_ILjava_lang_CharSequence_ == IntPtr.Zero)
					id_onAuthenticationError_ILjava_lang_CharSequence_ = JNIEnv.GetMethodID (class_ref, "onAuthenticationError", "(ILjava/lang/CharSequence;)V");
				// Message text needs a local reference, freed after the call.
				IntPtr native_p1 = CharSequence.ToLocalJniHandle (p1);
				JValue* __args = stackalloc JValue [2];
				// Int code is the first JNI argument.
				__args [0] = new JValue (p0);
				// Text reference is the second.
				__args [1] = new JValue (native_p1);
				// Calls the Java method on the wrapped object.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onAuthenticationError_ILjava_lang_CharSequence_, __args);
				// Frees the text reference.
				JNIEnv.DeleteLocalRef (native_p1);
			}

			/// <summary>
			/// Cached delegate for onAuthenticationFailed.
			/// </summary>
			static Delegate cb_onAuthenticationFailed;
#pragma warning disable 0169
			/// <summary>
			/// Creates the failure connector delegate on first request.
			/// </summary>
			static Delegate GetOnAuthenticationFailedHandler ()
			{
				if (cb_onAuthenticationFailed == null)
					cb_onAuthenticationFailed = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnAuthenticationFailed);
				return cb_onAuthenticationFailed;
			}

			/// <summary>
			/// Java-to-managed path for a failed attempt; no arguments to convert.
			/// </summary>
			static void n_OnAuthenticationFailed (IntPtr jnienv, IntPtr native__this)
			{
				global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Calls the managed implementation.
				__this.OnAuthenticationFailed ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for onAuthenticationFailed.
			/// </summary>
			IntPtr id_onAuthenticationFailed;
			/// <summary>
			/// Forwards a failure notice to the wrapped Java callback.
			/// </summary>
			public unsafe void OnAuthenticationFailed ()
			{
				// Resolves the method ID lazily on the concrete class.
				if (id_onAuthenticationFailed == IntPtr.Zero)
					id_onAuthenticationFailed = JNIEnv.GetMethodID (class_ref, "onAuthenticationFailed", "()V");
				// No arguments, so no argument array is built.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onAuthenticationFailed);
			}

			/// <summary>
			/// Cached delegate for onAuthenticationHelp.
			/// </summary>
			static Delegate cb_onAuthenticationHelp_ILjava_lang_CharSequence_;
#pragma warning disable 0169
			/// <summary>
			/// Connector for the help callback; created once.
			/// </summary>
			static Delegate GetOnAuthenticationHelp_ILjava_lang_CharSequence_Handler ()
			{
				if (cb_onAuthenticationHelp_ILjava_lang_CharSequence_ == null)
					cb_onAuthenticationHelp_ILjava_lang_CharSequence_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr>) n_OnAuthenticationHelp_ILjava_lang_CharSequence_);
				return cb_onAuthenticationHelp_ILjava_lang_CharSequence_;
			}

			/// <summary>
			/// Java-to-managed help path: resolves the callback and wraps the help text without
			/// owning it.
			/// </summary>
			static void n_OnAuthenticationHelp_ILjava_lang_CharSequence_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
			{
				global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Java.Lang.ICharSequence p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.ICharSequence> (native_p1, JniHandleOwnership.DoNotTransfer)!;
				// Passes the code and text to the managed handler.
				__this.OnAuthenticationHelp (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for onAuthenticationHelp.
			/// </summary>
			IntPtr id_onAuthenticationHelp_ILjava_lang_CharSequence_;
			/// <summary>
			/// Managed-to-Java help path, with the same shape as the error path.
			/// </summary>
			public unsafe void OnAuthenticationHelp (int p0, global::Java.Lang.ICharSequence? p1)
			{
				// Lazy method lookup on the concrete class.
				if (id_onAuthenticationHelp_ILjava_lang_CharSequence_ == IntPtr.Zero)
					id_onAuthenticationHelp_ILjava_lang_CharSequence_ = JNIEnv.GetMethodID (class_ref, "onAuthenticationHelp", "(ILjava/lang/CharSequence;)V");
				// Local reference for the help text, released below.
				IntPtr native_p1 = CharSequence.ToLocalJniHandle (p1);
				JValue* __args = stackalloc JValue [2];
				// Int code first, matching the signature.
				__args [0] = new JValue (p0);
				// Text reference second.
				__args [1] = new JValue (native_p1);
				// Invokes the help method on the Java callback.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onAuthenticationHelp_ILjava_lang_CharSequence_, __args);
				// Releases the text reference.
				JNIEnv.DeleteLocalRef (native_p1);
			}

			/// <summary>
			/// Cached delegate for onAuthenticationSucceeded.
			/// </summary>
			static Delegate cb_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_;
#pragma warning disable 0169
			/// <summary>
			/// Connector for the success callback, created on first request.
			/// </summary>
			static Delegate GetOnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_Handler ()
			{
				if (cb_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_ == null)
					cb_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_);
				return cb_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_;
			}

			/// <summary>
			/// Java-to-managed success path: wraps the result object without owning it and finds
			/// the managed callback.
			/// </summary>
			static void n_OnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult p0 = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				// Delivers the result to the managed implementation.
				__this.OnAuthenticationSucceeded (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for onAuthenticationSucceeded.
			/// </summary>
			IntPtr id_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_;
			/// <summary>
			/// Managed-to-Java success path on the wrapped callback.
			/// </summary>
			public unsafe void OnAuthenticationSucceeded (global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult? p0)
			{
				// Resolves the method ID once per invoker.
				if (id_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_ == IntPtr.Zero)
					id_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_ = JNIEnv.GetMethodID (class_ref, "onAuthenticationSucceeded", "(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationResult;)V");
				JValue* __args = stackalloc JValue [1];
				// Result handle is borrowed; null is sent as Java null.
				__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Calls the Java success method; no local reference was created, so nothing is
				// freed.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_, __args);
			}

		}

		/// <summary>
		/// Result handed to onAuthenticationSucceeded; its only member exposes the crypto object.
		/// </summary>
		[Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationResult", "", "Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/IAuthenticationResultInvoker")]
		public interface IAuthenticationResult : IJavaObject {

			/// <summary>
			/// Read-only property mapped to the Java getter; may be null.
			/// </summary>
			global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject? CryptoObject {
				// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.IAuthenticationResult']/method[@name='getCryptoObject' and count(parameter)=0]"
				[Register ("getCryptoObject", "()Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject;", "GetGetCryptoObjectHandler:Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/IAuthenticationResultInvoker, Shared.Droid.TouchID")]
				get;
			}

		}

		/// <summary>
		/// Wraps a Java result object that has no managed peer.
		/// </summary>
		[global::Android.Runtime.Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationResult", DoNotGenerateAcw=true)]
		internal class IAuthenticationResultInvoker : global::Java.Lang.Object, IAuthenticationResult {

			/// <summary>
			/// Member table keyed by the result interface name.
			/// </summary>
			internal static readonly global::Java.Interop.JniPeerMembers _members = new global::Java.Interop.JniPeerMembers ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationResult", typeof (IAuthenticationResultInvoker));

			/// <summary>
			/// Interface handle used by Validate.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Threshold class is the wrapped object's concrete class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the concrete class; released in Dispose.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed wrapper for a result handle.
			/// </summary>
			public static IAuthenticationResult? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IAuthenticationResult> (handle, transfer);
			}

			/// <summary>
			/// Rejects handles whose objects do not implement the result interface.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.IAuthenticationResult"));
				return handle;
			}

			/// <summary>
			/// Deletes and clears the class reference before base disposal.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Validates the handle before the base stores it.
			/// </summary>
			public IAuthenticationResultInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Class of the wrapped result as a local reference.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				// Keeps it as a global reference for later method lookups.
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// Drops the temporary local reference.
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached delegate for the getCryptoObject entry point.
			/// </summary>
			static Delegate cb_getCryptoObject;
#pragma warning disable 0169
			/// <summary>
			/// Creates the getCryptoObject connector once.
			/// </summary>
			static Delegate GetGetCryptoObjectHandler ()
			{
				if (cb_getCryptoObject == null)
					cb_getCryptoObject = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCryptoObject);
				return cb_getCryptoObject;
			}

			/// <summary>
			/// Java asks a managed result for its crypto object; the value is returned as a new
			/// local reference.
			/// </summary>
			static IntPtr n_GetCryptoObject (IntPtr jnienv, IntPtr native__this)
			{
				return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.CryptoObject);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance getCryptoObject method ID.
			/// </summary>
			IntPtr id_getCryptoObject;
			/// <summary>
			/// Reads the crypto object from the wrapped Java result.
			/// </summary>
			public global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject? CryptoObject {
				get {
					// Looks the getter up lazily on the concrete class.
					if (id_getCryptoObject == IntPtr.Zero)
						id_getCryptoObject = JNIEnv.GetMethodID (class_ref, "getCryptoObject", "()Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject;");
					// Calls the getter and wraps the returned reference, taking ownership; null
					// yields null.
					return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getCryptoObject), JniHandleOwnership.TransferLocalRef);
				}
			}

		}

		/// <summary>
		/// Crypto primitive holder passed to Authenticate and returned in results;
		/// DefaultCryptoObject is one implementation.
		/// </summary>
		[Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject", "", "Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/ICryptoObjectInvoker")]
		public interface ICryptoObject : IJavaObject {

			/// <summary>
			/// Nullable Cipher getter.
			/// </summary>
			global::Javax.Crypto.Cipher? Cipher {
				// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.ICryptoObject']/method[@name='getCipher' and count(parameter)=0]"
				[Register ("getCipher", "()Ljavax/crypto/Cipher;", "GetGetCipherHandler:Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/ICryptoObjectInvoker, Shared.Droid.TouchID")]
				get;
			}

			/// <summary>
			/// Nullable Mac getter.
			/// </summary>
			global::Javax.Crypto.Mac? Mac {
				// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.ICryptoObject']/method[@name='getMac' and count(parameter)=0]"
				[Register ("getMac", "()Ljavax/crypto/Mac;", "GetGetMacHandler:Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/ICryptoObjectInvoker, Shared.Droid.TouchID")]
				get;
			}

			/// <summary>
			/// Nullable Signature getter.
			/// </summary>
			global::Java.Security.Signature? Signature {
				// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='BiometricPromptCompat.ICryptoObject']/method[@name='getSignature' and count(parameter)=0]"
				[Register ("getSignature", "()Ljava/security/Signature;", "GetGetSignatureHandler:Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat/ICryptoObjectInvoker, Shared.Droid.TouchID")]
				get;
			}

		}

		/// <summary>
		/// Wraps a Java crypto object with no managed peer.
		/// </summary>
		[global::Android.Runtime.Register ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject", DoNotGenerateAcw=true)]
		internal class ICryptoObjectInvoker : global::Java.Lang.Object, ICryptoObject {

			/// <summary>
			/// Member table keyed by the crypto interface name.
			/// </summary>
			internal static readonly global::Java.Interop.JniPeerMembers _members = new global::Java.Interop.JniPeerMembers ("ellatec/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject", typeof (ICryptoObjectInvoker));

			/// <summary>
			/// Interface class handle checked by Validate.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Threshold class comes from the wrapped object's own class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global class reference for method lookups; released in Dispose.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed wrapper for a crypto handle.
			/// </summary>
			public static ICryptoObject? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<ICryptoObject> (handle, transfer);
			}

			/// <summary>
			/// Throws if the handle does not implement the crypto interface.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.ICryptoObject"));
				return handle;
			}

			/// <summary>
			/// Releases the global class reference once, then disposes the base.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Base receives the handle only after Validate has accepted it.
			/// </summary>
			public ICryptoObjectInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Local reference to the wrapped object's class.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				// Promoted to a global reference for use in later calls.
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// Frees the local reference.
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached delegate for the interface's getCipher entry point.
			/// </summary>
			static Delegate cb_getCipher;
#pragma warning disable 0169
			/// <summary>
			/// Connector for Cipher on managed implementations; created once.
			/// </summary>
			static Delegate GetGetCipherHandler ()
			{
				if (cb_getCipher == null)
					cb_getCipher = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCipher);
				return cb_getCipher;
			}

			/// <summary>
			/// Java reads Cipher from a managed implementation; the result goes back as a local
			/// reference.
			/// </summary>
			static IntPtr n_GetCipher (IntPtr jnienv, IntPtr native__this)
			{
				return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Cipher);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance getCipher method ID.
			/// </summary>
			IntPtr id_getCipher;
			/// <summary>
			/// Reads the Cipher from the wrapped Java object.
			/// </summary>
			public global::Javax.Crypto.Cipher? Cipher {
				get {
					// Resolves the method on first use.
					if (id_getCipher == IntPtr.Zero)
						id_getCipher = JNIEnv.GetMethodID (class_ref, "getCipher", "()Ljavax/crypto/Cipher;");
					// Wraps the returned Cipher, owning its reference.
					return global::Java.Lang.Object.GetObject<global::Javax.Crypto.Cipher> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getCipher), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Cached delegate for getMac.
			/// </summary>
			static Delegate cb_getMac;
#pragma warning disable 0169
			/// <summary>
			/// Creates the getMac connector once.
			/// </summary>
			static Delegate GetGetMacHandler ()
			{
				if (cb_getMac == null)
					cb_getMac = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMac);
				return cb_getMac;
			}

			/// <summary>
			/// Java-to-managed Mac getter.
			/// </summary>
			static IntPtr n_GetMac (IntPtr jnienv, IntPtr native__this)
			{
				return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Mac);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance getMac method ID.
			/// </summary>
			IntPtr id_getMac;
			/// <summary>
			/// Reads the Mac from the wrapped Java object.
			/// </summary>
			public global::Javax.Crypto.Mac? Mac {
				get {
					// Lazy lookup of getMac.
					if (id_getMac == IntPtr.Zero)
						id_getMac = JNIEnv.GetMethodID (class_ref, "getMac", "()Ljavax/crypto/Mac;");
					// Wraps the returned Mac; null gives null.
					return global::Java.Lang.Object.GetObject<global::Javax.Crypto.Mac> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getMac), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Cached delegate for getSignature.
			/// </summary>
			static Delegate cb_getSignature;
#pragma warning disable 0169
			/// <summary>
			/// Creates the getSignature connector once.
			/// </summary>
			static Delegate GetGetSignatureHandler ()
			{
				if (cb_getSignature == null)
					cb_getSignature = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSignature);
				return cb_getSignature;
			}

			/// <summary>
			/// Java-to-managed Signature getter.
			/// </summary>
			static IntPtr n_GetSignature (IntPtr jnienv, IntPtr native__this)
			{
				return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Signature);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance getSignature method ID.
			/// </summary>
			IntPtr id_getSignature;
			/// <summary>
			/// Reads the Signature from the wrapped Java object.
			/// </summary>
			public global::Java.Security.Signature? Signature {
				get {
					// Resolves getSignature on first use.
					if (id_getSignature == IntPtr.Zero)
						id_getSignature = JNIEnv.GetMethodID (class_ref, "getSignature", "()Ljava/security/Signature;");
					// Wraps the returned Signature and owns its reference.
					return global::Java.Lang.Object.GetObject<global::Java.Security.Signature> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getSignature), JniHandleOwnership.TransferLocalRef);
				}
			}

		}
	}
}
