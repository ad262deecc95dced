// Stand-in for the UI framework's resource-id table: native libraries register their Android
// resource ids by name ("R.layout.main", ...) when a BaseActivity is created.
using System.Collections.Generic;

namespace Shared
{
	public static class MyR
	{
		/// <summary>Resource ids by "R.&lt;kind&gt;.&lt;name&gt;"; adding a name again replaces its value, like a Java HashMap.</summary>
		public static readonly IdMap HashMap = new IdMap ();

		public class IdMap : Dictionary<string, object>
		{
			public new void Add (string key, object value)
			{
				lock (this)
					this [key] = value;
			}
		}
	}
}
