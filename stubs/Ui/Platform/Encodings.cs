// Stand-in for the code-page encodings (GB2312, windows-1250) that the app's runtime had built in: on .NET they
// come from a provider that must be registered once, which this assembly does when it loads.
using System.Runtime.CompilerServices;
using System.Text;

namespace Shared
{
	static class Encodings
	{
		[ModuleInitializer]
		internal static void Register ()
		{
			Encoding.RegisterProvider (CodePagesEncodingProvider.Instance);
		}
	}
}
