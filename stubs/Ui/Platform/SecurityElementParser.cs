// Stand-in for the XML parsing behind System.Security.SecurityElement.FromString that the app ran on: on .NET it
// always returns null, so the music pages read nothing. This builds a real SecurityElement tree: tags and attributes
// as written, text kept escaped (Text and SearchForTextOfTag unescape it once), whitespace-only text ignored.
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace Shared
{
	public static class SecurityElementParser
	{
		public static SecurityElement FromString (string xml)
		{
			SecurityElement root = null;
			var stack = new Stack<SecurityElement> ();
			var texts = new Stack<StringBuilder> ();
			// A null xml throws NullReferenceException here, where SecurityElement.FromString
			// throws ArgumentNullException.
			int i = 0, n = xml.Length;
			while (i < n) {
				if (xml [i] != '<') {
					var next = xml.IndexOf ('<', i);
					if (next < 0)
						next = n;
					if (texts.Count > 0)
						texts.Peek ().Append (xml, i, next - i);
					i = next;
					continue;
				}
				if (string.CompareOrdinal (xml, i, "<?", 0, 2) == 0) {
					i = Skip (xml, i, "?>");
				} else if (string.CompareOrdinal (xml, i, "<!--", 0, 4) == 0) {
					i = Skip (xml, i, "-->");
				} else if (string.CompareOrdinal (xml, i, "<![CDATA[", 0, 9) == 0) {
					var end = xml.IndexOf ("]]>", i, System.StringComparison.Ordinal);
					if (end < 0)
						throw new System.FormatException ("not well-formed XML");
					if (texts.Count > 0)
						texts.Peek ().Append (SecurityElement.Escape (xml.Substring (i + 9, end - i - 9)));
					i = end + 3;
				} else if (string.CompareOrdinal (xml, i, "<!", 0, 2) == 0) {
					i = Skip (xml, i, ">");
				} else if (string.CompareOrdinal (xml, i, "</", 0, 2) == 0) {
					var end = xml.IndexOf ('>', i);
					if (end < 0 || stack.Count == 0)
						throw new System.FormatException ("not well-formed XML");
					var name = xml.Substring (i + 2, end - i - 2).Trim ();
					var element = stack.Pop ();
					var text = texts.Pop ().ToString ();
					if (element.Tag != name)
						throw new System.FormatException ("not well-formed XML");
					if (text.Trim ().Length > 0)
						element.Text = text;
					i = end + 1;
				} else {
					var j = i + 1;
					while (j < n && !char.IsWhiteSpace (xml [j]) && xml [j] != '/' && xml [j] != '>')
						j++;
					var element = new SecurityElement (xml.Substring (i + 1, j - i - 1));
					while (true) {
						while (j < n && char.IsWhiteSpace (xml [j]))
							j++;
						if (j >= n)
							throw new System.FormatException ("not well-formed XML");
						if (xml [j] == '>' || xml [j] == '/')
							break;
						var eq = xml.IndexOf ('=', j);
						if (eq < 0)
							throw new System.FormatException ("not well-formed XML");
						var attribute = xml.Substring (j, eq - j).Trim ();
						var q = eq + 1;
						while (q < n && char.IsWhiteSpace (xml [q]))
							q++;
						var quote = xml [q];
						var close = xml.IndexOf (quote, q + 1);
						if ((quote != '"' && quote != '\'') || close < 0)
							throw new System.FormatException ("not well-formed XML");
						element.AddAttribute (attribute, xml.Substring (q + 1, close - q - 1));
						j = close + 1;
					}
					var selfClosing = xml [j] == '/';
					i = xml.IndexOf ('>', j) + 1;
					if (i == 0)
						throw new System.FormatException ("not well-formed XML");
					if (stack.Count > 0)
						stack.Peek ().AddChild (element);
					else if (root == null)
						root = element;
					if (!selfClosing) {
						stack.Push (element);
						texts.Push (new StringBuilder ());
					}
				}
			}
			if (stack.Count > 0)
				throw new System.FormatException ("not well-formed XML");
			return root;
		}

		static int Skip (string xml, int i, string end)
		{
			var at = xml.IndexOf (end, i, System.StringComparison.Ordinal);
			if (at < 0)
				throw new System.FormatException ("not well-formed XML");
			return at + end.Length;
		}
	}
}
