// Stand-in for Xamarin.Essentials' Clipboard (the served package throws on this platform): there is
// no system clipboard here, so the text is kept in this process and printed for the host's log.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public static class Clipboard
	{
		static string text;

		public static Task SetTextAsync (string text)
		{
			Clipboard.text = text;
			Console.WriteLine ("Clipboard: " + text);
			return Task.CompletedTask;
		}
	}
}
