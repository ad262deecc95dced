/*
 * Exposes a Java biometric-prompt dialog fragment to managed code as an abstract
 * Android.App.DialogFragment, with calls going through JNI in both directions. Managed callers
 * reach the Java methods through the static _members table. Java reaches managed overrides through
 * the static n_ callbacks, which the runtime locates by the handler names given in each Register
 * attribute. Each Get...Handler method creates its callback delegate on first request and caches
 * it in a cb_ field. Each n_ callback maps the Java object back to its managed peer and calls the
 * virtual member, so a managed subclass overriding OnAuthenticationError, OnAuthenticationHelp,
 * OnAuthenticationFailed, OnNegativeButtonClick or the two getters receives the calls Java makes.
 * OnCreateDialog has no handler and is sealed, so the Java implementation builds the dialog.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Ellatec.Drabetor.Support.Biometricprompt
{
	// Metadata.xml XPath class reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']"
	[global::Android.Runtime.Register("ellatec/drabetor/support/biometricprompt/AbstractBiometricPromptDialogFragment", DoNotGenerateAcw=true)]
	public abstract partial class AbstractBiometricPromptDialogFragment : global::Android.App.DialogFragment
	{

		/// <summary>
		/// JNI handle of the Java class, taken from _members, for code in this assembly that needs
		/// the class itself rather than an instance.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning this class's own member table makes inherited lookups resolve methods against
		/// this Java class instead of DialogFragment.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// With ThresholdType, this marks the class boundary used by the Invoke...Virtual calls.
		/// When the instance's runtime type is a managed subclass calling base, the call is made
		/// non-virtually on this Java class, so it does not bounce back into the same override.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer tells whether this wrapper takes over the given
		/// reference or only borrows it.
		/// </summary>
		protected AbstractBiometricPromptDialogFragment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/constructor[@name='AbstractBiometricPromptDialogFragment' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe AbstractBiometricPromptDialogFragment () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means the runtime is building the managed peer for a Java
			// object that already exists. Creating another Java object would leave two Java
			// instances behind one wrapper.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// The Java object is created for the actual managed type from GetType(), so a subclass
			// gets its own Java counterpart. SetHandle takes over the returned local reference
			// before FinishCreateInstance completes construction with the no-argument "()V"
			// constructor.
			var __o = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Cached callback delegates, null until the matching Get...Handler first runs. A race
		/// between threads at worst builds two equivalent delegates.
		/// </summary>
		static Delegate cb_getCancellationSignal;
		static Delegate cb_getCryptoObject;
		static Delegate cb_onAuthenticationError_ILjava_lang_CharSequence_;
		static Delegate cb_onAuthenticationFailed;
		static Delegate cb_onAuthenticationHelp_ILjava_lang_CharSequence_;
#pragma warning disable 0169
		/// <summary>
		/// Called by name when the runtime registers native methods.
		/// JNINativeWrapper.CreateDelegate wraps n_GetCancellationSignal so that managed exceptions
		/// are marshaled instead of escaping into Java.
		/// </summary>
		static Delegate GetGetCancellationSignalHandler ()
		{
			if (cb_getCancellationSignal == null)
				cb_getCancellationSignal = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCancellationSignal);
			return cb_getCancellationSignal;
		}

		/// <summary>
		/// native__this is borrowed from the JNI call, hence DoNotTransfer. The property value goes
		/// back as a new local reference, and a null signal becomes a null Java reference.
		/// </summary>
		static IntPtr n_GetCancellationSignal (IntPtr jnienv, IntPtr native__this)
		{
			global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CancellationSignal);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/method[@name='getCancellationSignal' and count(parameter)=0]"
		public virtual unsafe global::Android.OS.CancellationSignal CancellationSignal {
			// The getter is virtual, so a managed override is what Java receives through the
			// handler named here.
			[Register ("getCancellationSignal", "()Landroid/os/CancellationSignal;", "GetGetCancellationSignalHandler")]
			get {
				const string __id = "getCancellationSignal.()Landroid/os/CancellationSignal;";
				// The id joins the Java method name to its JNI signature: no arguments, returning
				// android.os.CancellationSignal. Virtual dispatch runs any Java-side override.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef lets the wrapper take over and release the returned local
				// reference; a Java null yields null.
				return global::Java.Lang.Object.GetObject<global::Android.OS.CancellationSignal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
		static Delegate GetGetCryptoObjectHandler ()
		{
			if (cb_getCryptoObject == null)
				cb_getCryptoObject = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCryptoObject);
			return cb_getCryptoObject;
		}

		/// <summary>
		/// Same flow as n_GetCancellationSignal: the borrowed this is mapped to its peer, and the
		/// managed CryptoObject value is returned as a local reference.
		/// </summary>
		static IntPtr n_GetCryptoObject (IntPtr jnienv, IntPtr native__this)
		{
			global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CryptoObject);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/method[@name='getCryptoObject' and count(parameter)=0]"
		public virtual unsafe global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject CryptoObject {
			[Register ("getCryptoObject", "()Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject;", "GetGetCryptoObjectHandler")]
			get {
				const string __id = "getCryptoObject.()Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$ICryptoObject;";
				// Returns whatever the Java getCryptoObject produces, wrapped as ICryptoObject
				// with ownership of the local reference taken over.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.ICryptoObject> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
		static Delegate GetOnAuthenticationError_ILjava_lang_CharSequence_Handler ()
		{
			if (cb_onAuthenticationError_ILjava_lang_CharSequence_ == null)
				cb_onAuthenticationError_ILjava_lang_CharSequence_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr>) n_OnAuthenticationError_ILjava_lang_CharSequence_);
			return cb_onAuthenticationError_ILjava_lang_CharSequence_;
		}

		/// <summary>
		/// Java calls this with an int code and a borrowed CharSequence. Neither reference is owned
		/// here, so both lookups use DoNotTransfer. A null message arrives as null.
		/// </summary>
		static void n_OnAuthenticationError_ILjava_lang_CharSequence_ (IntPtr jnienv, IntPtr native__this, int errorCode, IntPtr native_errString)
		{
			global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.ICharSequence errString = global::Java.Lang.Object.GetObject<global::Java.Lang.ICharSequence> (native_errString, JniHandleOwnership.DoNotTransfer);
			__this.OnAuthenticationError (errorCode, errString);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/method[@name='onAuthenticationError' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.CharSequence']]"
		[Register ("onAuthenticationError", "(ILjava/lang/CharSequence;)V", "GetOnAuthenticationError_ILjava_lang_CharSequence_Handler")]
		public virtual unsafe void OnAuthenticationError (int errorCode, global::Java.Lang.ICharSequence errString)
		{
			const string __id = "onAuthenticationError.(ILjava/lang/CharSequence;)V";
			// Creates a local reference for the message. The finally block deletes it even if the
			// Java call throws, so repeated calls do not fill the JNI local-reference table.
			IntPtr native_errString = CharSequence.ToLocalJniHandle (errString);
			try {
				// Arguments are written in signature order: index 0 is the int code (I) and index
				// 1 is the CharSequence.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (errorCode);
				__args [1] = new JniArgumentValue (native_errString);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errString);
			}
		}

		/// <summary>
		/// Convenience overload for managed strings. It wraps the text in a Java.Lang.String, calls
		/// the ICharSequence overload so any override of that overload also runs, and then disposes
		/// the wrapper. A null string stays null.
		/// </summary>
		public void OnAuthenticationError (int errorCode, string errString)
		{
			global::Java.Lang.String native_errString = errString == null ? null : new global::Java.Lang.String (errString);
			OnAuthenticationError (errorCode, native_errString);
			if (native_errString != null)
				native_errString.Dispose ();
		}

#pragma warning disable 0169
		static Delegate GetOnAuthenticationFailedHandler ()
		{
			if (cb_onAuthenticationFailed == null)
				cb_onAuthenticationFailed = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnAuthenticationFailed);
			return cb_onAuthenticationFailed;
		}

		/// <summary>
		/// A callback with no arguments: it maps the borrowed this to its managed peer and calls
		/// the virtual OnAuthenticationFailed.
		/// </summary>
		static void n_OnAuthenticationFailed (IntPtr jnienv, IntPtr native__this)
		{
			global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnAuthenticationFailed ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/method[@name='onAuthenticationFailed' and count(parameter)=0]"
		[Register ("onAuthenticationFailed", "()V", "GetOnAuthenticationFailedHandler")]
		public virtual unsafe void OnAuthenticationFailed ()
		{
			const string __id = "onAuthenticationFailed.()V";
			// Passing null arguments matches the "()V" signature. Virtual dispatch reaches the
			// Java implementation or a Java override.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

#pragma warning disable 0169
		static Delegate GetOnAuthenticationHelp_ILjava_lang_CharSequence_Handler ()
		{
			if (cb_onAuthenticationHelp_ILjava_lang_CharSequence_ == null)
				cb_onAuthenticationHelp_ILjava_lang_CharSequence_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, IntPtr>) n_OnAuthenticationHelp_ILjava_lang_CharSequence_);
			return cb_onAuthenticationHelp_ILjava_lang_CharSequence_;
		}

		/// <summary>
		/// Mirrors the error callback: an int help code plus a borrowed, possibly null CharSequence
		/// are forwarded to the virtual OnAuthenticationHelp.
		/// </summary>
		static void n_OnAuthenticationHelp_ILjava_lang_CharSequence_ (IntPtr jnienv, IntPtr native__this, int helpCode, IntPtr native_helpString)
		{
			global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.ICharSequence helpString = global::Java.Lang.Object.GetObject<global::Java.Lang.ICharSequence> (native_helpString, JniHandleOwnership.DoNotTransfer);
			__this.OnAuthenticationHelp (helpCode, helpString);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/method[@name='onAuthenticationHelp' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.CharSequence']]"
		[Register ("onAuthenticationHelp", "(ILjava/lang/CharSequence;)V", "GetOnAuthenticationHelp_ILjava_lang_CharSequence_Handler")]
		public virtual unsafe void OnAuthenticationHelp (int helpCode, global::Java.Lang.ICharSequence helpString)
		{
			const string __id = "onAuthenticationHelp.(ILjava/lang/CharSequence;)V";
			// The local reference for the help text is released in finally whatever the outcome of
			// the call.
			IntPtr native_helpString = CharSequence.ToLocalJniHandle (helpString);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (helpCode);
				__args [1] = new JniArgumentValue (native_helpString);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_helpString);
			}
		}

		/// <summary>
		/// Same string-to-Java.Lang.String conversion and disposal as the OnAuthenticationError
		/// string overload.
		/// </summary>
		public void OnAuthenticationHelp (int helpCode, string helpString)
		{
			global::Java.Lang.String native_helpString = helpString == null ? null : new global::Java.Lang.String (helpString);
			OnAuthenticationHelp (helpCode, native_helpString);
			if (native_helpString != null)
				native_helpString.Dispose ();
		}

		/// <summary>
		/// Cached callback for the abstract success method; it is created only when the runtime
		/// asks for the handler.
		/// </summary>
		static Delegate cb_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_;
#pragma warning disable 0169
		static Delegate GetOnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_Handler ()
		{
			if (cb_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_ == null)
				cb_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_);
			return cb_onAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_;
		}

		/// <summary>
		/// The result object p0 is borrowed from Java. The call lands on the abstract
		/// OnAuthenticationSucceeded, so a managed subclass's implementation handles each success.
		/// </summary>
		static void n_OnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult p0 = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnAuthenticationSucceeded (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/method[@name='onAuthenticationSucceeded' and count(parameter)=1 and parameter[1][@type='ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.IAuthenticationResult']]"
		[Register ("onAuthenticationSucceeded", "(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationResult;)V", "GetOnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_Handler")]
		public abstract void OnAuthenticationSucceeded (global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult p0);

		/// <summary>
		/// The empty connector registers no handler, so Java's onCreateDialog is never routed to
		/// managed code. Being sealed, the method cannot be overridden here either.
		/// </summary>
		[global::Android.Runtime.Register ("onCreateDialog", "(Landroid/os/Bundle;)Landroid/app/Dialog;", "")]
		public sealed override unsafe global::Android.App.Dialog OnCreateDialog (global::Android.OS.Bundle savedInstanceState)
		{
			const string __id = "onCreateDialog.(Landroid/os/Bundle;)Landroid/app/Dialog;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null Bundle is passed as IntPtr.Zero, which Java sees as null.
			__args [0] = new JniArgumentValue ((object) savedInstanceState == null ? IntPtr.Zero : ((global::Java.Lang.Object) savedInstanceState).Handle);
			// The non-virtual call always runs this Java class's own onCreateDialog, whatever
			// subclass the instance belongs to. The returned Dialog's local reference is then
			// taken over by the wrapper.
			var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
			return global::Java.Lang.Object.GetObject<global::Android.App.Dialog> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Argument keys matching the Java ARG_ constants. Because they are const, their values are
		/// copied into calling assemblies when those assemblies are compiled.
		/// </summary>
		[Register ("ARG_DESCRIPTION")]
		public const string ArgDescription = (string) "description";

		[Register ("ARG_NEGATIVE_BUTTON_TEXT")]
		public const string ArgNegativeButtonText = (string) "negative_button_text";

		[Register ("ARG_SUBTITLE")]
		public const string ArgSubtitle = (string) "subtitle";

		[Register ("ARG_TITLE")]
		public const string ArgTitle = (string) "title";

		static Delegate cb_onNegativeButtonClick;
#pragma warning disable 0169
		static Delegate GetOnNegativeButtonClickHandler ()
		{
			if (cb_onNegativeButtonClick == null)
				cb_onNegativeButtonClick = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnNegativeButtonClick);
			return cb_onNegativeButtonClick;
		}

		/// <summary>
		/// Maps the borrowed this to its peer and forwards to the virtual OnNegativeButtonClick, so
		/// a managed override receives the click.
		/// </summary>
		static void n_OnNegativeButtonClick (IntPtr jnienv, IntPtr native__this)
		{
			global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment __this = global::Java.Lang.Object.GetObject<global::Ellatec.Drabetor.Support.Biometricprompt.AbstractBiometricPromptDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnNegativeButtonClick ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/method[@name='onNegativeButtonClick' and count(parameter)=0]"
		[Register ("onNegativeButtonClick", "()V", "GetOnNegativeButtonClickHandler")]
		public virtual unsafe void OnNegativeButtonClick ()
		{
			const string __id = "onNegativeButtonClick.()V";
			// Runs the Java onNegativeButtonClick with no arguments through virtual dispatch.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// The single table every member above uses to resolve the Java class and cache method IDs.
		/// It is keyed by the JNI class name and paired with this managed type for ThresholdType.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("ellatec/drabetor/support/biometricprompt/AbstractBiometricPromptDialogFragment", typeof (AbstractBiometricPromptDialogFragment));
	}
}
