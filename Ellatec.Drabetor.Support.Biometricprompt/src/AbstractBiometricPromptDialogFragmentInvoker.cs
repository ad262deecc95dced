/*
 * Gives a concrete managed type for wrapping Java instances of the abstract dialog fragment, which
 * cannot be created directly. It inherits every member except the success callback. Its
 * OnAuthenticationSucceeded forwards to the Java object's own implementation through its own
 * member table.
 */
using System;using Android.Runtime;
using Java.Interop;

namespace Ellatec.Drabetor.Support.Biometricprompt
{
	// Metadata.xml XPath class reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']"
	[global::Android.Runtime.Register ("ellatec/drabetor/support/biometricprompt/AbstractBiometricPromptDialogFragment", DoNotGenerateAcw=true)]
	internal class AbstractBiometricPromptDialogFragmentInvoker : AbstractBiometricPromptDialogFragment {

		/// <summary>
		/// Only wraps an existing Java object, with the ownership given by transfer; it never
		/// creates a new one.
		/// </summary>
		public AbstractBiometricPromptDialogFragmentInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// A separate table for the same Java class, paired with the invoker type. This keeps
		/// ThresholdType equal to the invoker, and so away from the base class's rule for calls
		/// coming from a subclass.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='ellatec.drabetor.support.biometricprompt']/class[@name='AbstractBiometricPromptDialogFragment']/method[@name='onAuthenticationSucceeded' and count(parameter)=1 and parameter[1][@type='ellatec.drabetor.support.biometricprompt.BiometricPromptCompat.IAuthenticationResult']]"
		[Register ("onAuthenticationSucceeded", "(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationResult;)V", "GetOnAuthenticationSucceeded_Lmoe_drabetor_support_biometricprompt_BiometricPromptCompat_IAuthenticationResult_Handler")]
		public override unsafe void OnAuthenticationSucceeded (global::Ellatec.Drabetor.Support.Biometricprompt.BiometricPromptCompat.IAuthenticationResult p0)
		{
			const string __id = "onAuthenticationSucceeded.(Lmoe/drabetor/support/biometricprompt/BiometricPromptCompat$IAuthenticationResult;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null result is passed to Java as a null reference.
			__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// Abstract dispatch always calls the concrete Java object's override of
			// onAuthenticationSucceeded.
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
		}

		internal static readonly JniPeerMembers _members = new JniPeerMembers ("ellatec/drabetor/support/biometricprompt/AbstractBiometricPromptDialogFragment", typeof (AbstractBiometricPromptDialogFragmentInvoker));
	}
}
