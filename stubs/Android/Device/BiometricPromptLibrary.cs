// Stand-in for the Java side of the biometric-prompt library that Ellatec.Drabetor.Support.Biometricprompt binds:
// its Builder, BiometricPromptCompat (authenticate, isHardwareDetected, hasEnrolledFingerprints), DefaultCryptoObject,
// the authentication result and the dialog fragment. It answers the method names and signatures the binding calls
// (which name the Java package moe/drabetor/...), reads the stand-in FingerprintReader and answers through the
// callback interface.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
	static class BiometricPromptLibrary
	{
		internal const string Package = "ellatec/drabetor/support/biometricprompt/";
		const string SigPackage = "Lmoe/drabetor/support/biometricprompt/";
		internal const string Compat = Package + "BiometricPromptCompat";
		const string BuilderSig = SigPackage + "BiometricPromptCompat$Builder;";
		const string CharSeq = "Ljava/lang/CharSequence;";
		const string Listener = "Landroid/content/DialogInterface$OnClickListener;";
		const string ContextArg = "(Landroid/content/Context;)";

		// BIOMETRIC_ERROR_* values of the binding
		const int ErrorTimeout = 3, ErrorNoBiometrics = 11, ErrorHwNotPresent = 12;

		internal static void Define ()
		{
			JavaVM.DefineClass (Compat + "$Builder", (sig, a) => sig == ContextArg + "V" ? new Builder ((JavaObject) a [0]) : null);
			JavaVM.DefineClass (Compat, (sig, a) => null, Static);
			JavaVM.DefineClass (Compat + "$DefaultCryptoObject", (sig, a) =>
				sig == "(Ljava/security/Signature;)V" || sig == "(Ljavax/crypto/Cipher;)V" || sig == "(Ljavax/crypto/Mac;)V"
					? new CryptoObject (sig, (JavaObject) a [0]) : null);
			JavaVM.DefineClass (Package + "AbstractBiometricPromptDialogFragment", (sig, a) =>
				sig == "()V" ? new JavaDialogFragment (Package + "AbstractBiometricPromptDialogFragment") : null);
		}

		static object Static (string name, string signature, object[] args)
		{
			switch (name + signature) {
			case "isHardwareDetected" + ContextArg + "Z":
				return FingerprintReader.HardwarePresent;
			case "hasEnrolledFingerprints" + ContextArg + "Z":
				return FingerprintReader.HardwarePresent && FingerprintReader.Enrolled.Count > 0;
			}
			throw new InvalidOperationException ("java.lang.NoSuchMethodError: " + Compat + "." + name + signature);
		}

		static string Text (object arg) => arg is int res ? "@0x" + res.ToString ("x8") : arg?.ToString ();

		sealed class Builder : JavaObject
		{
			public readonly JavaObject Context;
			public string Title, Subtitle, Description, NegativeText;
			public JavaObject NegativeListener;

			public Builder (JavaObject context) : base (Compat + "$Builder") { Context = context; }

			public override object InvokeJava (string name, string signature, object[] args)
			{
				switch (name + signature) {
				case "setTitle(I)" + BuilderSig:
				case "setTitle(" + CharSeq + ")" + BuilderSig:
					Title = Text (args [0]);
					return this;
				case "setSubtitle(I)" + BuilderSig:
				case "setSubtitle(" + CharSeq + ")" + BuilderSig:
					Subtitle = Text (args [0]);
					return this;
				case "setDescription(I)" + BuilderSig:
				case "setDescription(" + CharSeq + ")" + BuilderSig:
					Description = Text (args [0]);
					return this;
				case "setNegativeButton(I" + Listener + ")" + BuilderSig:
				case "setNegativeButton(" + CharSeq + Listener + ")" + BuilderSig:
					NegativeText = Text (args [0]);
					NegativeListener = (JavaObject) args [1];
					return this;
				case "build()" + SigPackage + "BiometricPromptCompat;":
					if (Title == null || NegativeText == null)
						throw new InvalidOperationException ("java.lang.IllegalArgumentException: title and negative button must be set");
					return new Prompt (this);
				}
				return base.InvokeJava (name, signature, args);
			}
		}

		sealed class Prompt : JavaObject
		{
			readonly Builder b;

			public Prompt (Builder builder) : base (Compat) { b = builder; }

			const string Callback = SigPackage + "BiometricPromptCompat$IAuthenticationCallback;";
			const string Cancel = "Landroid/os/CancellationSignal;";
			const string Crypto = SigPackage + "BiometricPromptCompat$ICryptoObject;";

			public override object InvokeJava (string name, string signature, object[] args)
			{
				switch (name + signature) {
				// The CancellationSignal argument is never read, so cancelling it has no effect
				// here; with a real prompt, cancelling the signal dismisses the dialog.
				case "authenticate(" + Cancel + Callback + ")V":
					Authenticate (null, (JavaObject) args [1]);
					return null;
				case "authenticate(" + Callback + ")V":
					Authenticate (null, (JavaObject) args [0]);
					return null;
				case "authenticate(" + Crypto + Cancel + Callback + ")V":
					Authenticate ((JavaObject) args [0], (JavaObject) args [2]);
					return null;
				}
				return base.InvokeJava (name, signature, args);
			}

			/// <summary>
			/// Answers at once, inside the authenticate call, from the FingerprintReader fields. A
			/// real prompt shows its dialog and calls back only when the user acts or it times out,
			/// and after a non-matching finger it keeps listening instead of stopping after one
			/// try.
			/// </summary>
			void Authenticate (JavaObject crypto, JavaObject callback)
			{
				if (callback == null)
					throw new InvalidOperationException ("java.lang.NullPointerException: callback");
				FingerprintReader.Prompt = string.Join (" | ", new [] { b.Title, b.Subtitle, b.Description, "[" + b.NegativeText + "]" }.Where (s => s != null));
				if (!FingerprintReader.HardwarePresent)
					Error (callback, ErrorHwNotPresent, "Fingerprint hardware not available.");
				else if (FingerprintReader.Enrolled.Count == 0)
					Error (callback, ErrorNoBiometrics, "No fingerprints enrolled.");
				else if (FingerprintReader.Finger == null)
					Error (callback, ErrorTimeout, "Fingerprint operation timed out.");
				else if (FingerprintReader.Enrolled.Contains (FingerprintReader.Finger))
					callback.Invoke ("onAuthenticationSucceeded", "(" + SigPackage + "BiometricPromptCompat$IAuthenticationResult;)V", new object [] { new Result (crypto) });
				else
					callback.Invoke ("onAuthenticationFailed", "()V", Array.Empty<object> ());
			}

			static void Error (JavaObject callback, int code, string message)
				=> callback.Invoke ("onAuthenticationError", "(ILjava/lang/CharSequence;)V", new object [] { code, new JavaString (message) });
		}

		sealed class Result : JavaObject
		{
			readonly JavaObject crypto;

			public Result (JavaObject crypto) : base (Compat + "$AuthenticationResult", Compat + "$IAuthenticationResult") { this.crypto = crypto; }

			public override object InvokeJava (string name, string signature, object[] args)
			{
				if (name + signature == "getCryptoObject()" + SigPackage + "BiometricPromptCompat$ICryptoObject;")
					return crypto;
				return base.InvokeJava (name, signature, args);
			}
		}

		sealed class CryptoObject : JavaObject
		{
			readonly Dictionary<string, JavaObject> parts = new Dictionary<string, JavaObject> ();

			public CryptoObject (string ctorSignature, JavaObject part) : base (Compat + "$DefaultCryptoObject", Compat + "$ICryptoObject")
			{
				parts [ctorSignature.Substring (1, ctorSignature.Length - 3)] = part;
			}

			public override object InvokeJava (string name, string signature, object[] args)
			{
				switch (name + signature) {
				case "getCipher()Ljavax/crypto/Cipher;":
				case "getMac()Ljavax/crypto/Mac;":
				case "getSignature()Ljava/security/Signature;":
					parts.TryGetValue (signature.Substring (2), out var part);
					return part;
				}
				return base.InvokeJava (name, signature, args);
			}
		}
	}
}
