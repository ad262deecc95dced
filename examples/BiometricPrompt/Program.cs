// Example: builds a biometric prompt with the binding, authenticates on the stand-in fingerprint reader and
// prints the callback it got. Usage: dotnet run --project examples/BiometricPrompt [-- "finger on the reader"]
// (the reader has "right thumb" enrolled; any other finger fails).
using System;
using Android.OS;
using Ellatec.Drabetor.Support.Biometricprompt;

public static class Program
{
	public static void Main (string[] args)
	{
		if (args.Length > 0)
			StandIn.FingerprintReader.Finger = args [0];
		var activity = new Android.App.Activity ();
		Console.WriteLine ("hardware detected: " + BiometricPromptCompat.IsHardwareDetected (activity));
		Console.WriteLine ("fingerprints enrolled: " + BiometricPromptCompat.HasEnrolledFingerprints (activity));

		var prompt = new BiometricPromptCompat.Builder (activity)
			.SetTitle ("Unlock")
			.SetSubtitle ("Touch the fingerprint sensor")
			.SetNegativeButton ("Cancel", null)
			.Build ();
		Console.WriteLine ("finger on the reader: " + (StandIn.FingerprintReader.Finger ?? "none"));
		prompt.Authenticate (new CancellationSignal (), new PrintingCallback ());
		Console.WriteLine ("prompt showed: " + StandIn.FingerprintReader.Prompt);
	}

	sealed class PrintingCallback : Java.Lang.Object, BiometricPromptCompat.IAuthenticationCallback
	{
		public void OnAuthenticationSucceeded (BiometricPromptCompat.IAuthenticationResult result)
			=> Console.WriteLine ("callback: OnAuthenticationSucceeded (crypto object: " + (result.CryptoObject?.ToString () ?? "none") + ")");

		public void OnAuthenticationFailed ()
			=> Console.WriteLine ("callback: OnAuthenticationFailed");

		public void OnAuthenticationError (int errorCode, Java.Lang.ICharSequence errString)
			=> Console.WriteLine ("callback: OnAuthenticationError " + errorCode + ": " + errString);

		public void OnAuthenticationHelp (int helpCode, Java.Lang.ICharSequence helpString)
			=> Console.WriteLine ("callback: OnAuthenticationHelp " + helpCode + ": " + helpString);
	}
}
