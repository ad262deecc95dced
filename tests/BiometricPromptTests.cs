using System.Collections.Generic;
using Android.OS;
using Ellatec.Drabetor.Support.Biometricprompt;
using Xunit;

public class BiometricPromptTests
{
	sealed class RecordingCallback : Java.Lang.Object, BiometricPromptCompat.IAuthenticationCallback
	{
		public readonly List<string> Calls = new List<string> ();
		public void OnAuthenticationSucceeded (BiometricPromptCompat.IAuthenticationResult result) => Calls.Add ("succeeded:" + (result.CryptoObject == null));
		public void OnAuthenticationFailed () => Calls.Add ("failed");
		public void OnAuthenticationError (int errorCode, Java.Lang.ICharSequence errString) => Calls.Add ("error:" + errorCode);
		public void OnAuthenticationHelp (int helpCode, Java.Lang.ICharSequence helpString) => Calls.Add ("help:" + helpCode);
	}

	[Fact]
	public void PromptBuiltThroughBindingAnswersEnrolledFingerAndRejectsOther ()
	{
		var activity = new Android.App.Activity ();
		var prompt = new BiometricPromptCompat.Builder (activity).SetTitle ("Unlock").SetNegativeButton ("Cancel", null).Build ();
		var callback = new RecordingCallback ();
		string finger = StandIn.FingerprintReader.Finger;
		try {
			StandIn.FingerprintReader.Finger = StandIn.FingerprintReader.Enrolled [0];
			prompt.Authenticate (new CancellationSignal (), callback);
			StandIn.FingerprintReader.Finger = "not enrolled";
			prompt.Authenticate (new CancellationSignal (), callback);
		} finally {
			StandIn.FingerprintReader.Finger = finger;
		}
		Assert.True (BiometricPromptCompat.IsHardwareDetected (activity));
		Assert.Equal (new [] { "succeeded:True", "failed" }, callback.Calls);
		Assert.Equal ("Unlock | [Cancel]", StandIn.FingerprintReader.Prompt);
	}
}
