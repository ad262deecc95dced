// Stand-in for the phone's fingerprint reader: whether it is fitted, which fingers are enrolled, which finger
// the user lays on it when a prompt asks, and what the prompt shows.
using System.Collections.Generic;

namespace StandIn
{
	public static class FingerprintReader
	{
		public static bool HardwarePresent = true;

		/// <summary>Fingers enrolled in the device's settings.</summary>
		public static readonly List<string> Enrolled = new List<string> { "right thumb" };

		/// <summary>The finger laid on the reader when a prompt asks; null: none (the prompt times out).</summary>
		public static string Finger = "right thumb";

		/// <summary>What the last prompt showed: title, subtitle, description, negative button.</summary>
		public static string Prompt;
	}
}
