// Stand-in for the UI framework's local HTTP server (CommonPage.InitHttpListener): a real
// System.Net.HttpListener on the given address and port. Each request's query string, response
// body stream and request body stream go to EventHandler (a request for a path without query goes with its
// raw URL to RawUrlEventHandler when one is set); the response is sent when it returns.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;

namespace Shared.Net
{
	public static class HttpListener
	{
		public static Action<NameValueCollection, Stream, Stream> EventHandler;
		/// <summary>Gets the requests for a path (http://ip:port/&lt;path&gt; without query, e.g. the phone's music files) with the raw URL; the others go to EventHandler.</summary>
		public static Action<string, Stream, Stream> RawUrlEventHandler;

		static System.Net.HttpListener listener;
		static readonly object sync = new object ();

		/// <summary>Starts listening on http://ipAddress:port/; false when the address can't be bound.</summary>
		public static bool Start (string ipAddress, int port)
		{
			lock (sync) {
				if (listener != null)
					return true;
				var l = new System.Net.HttpListener ();
				l.Prefixes.Add ("http://" + ipAddress + ":" + port + "/");
				try {
					l.Start ();
				} catch (Exception ex) {
					Console.Error.WriteLine ("HttpListener: " + ex.Message);
					l.Close ();
					return false;
				}
				listener = l;
				Task.Run (() => Accept (l));
				return true;
			}
		}

		public static void Close ()
		{
			lock (sync) {
				listener?.Close ();
				listener = null;
			}
		}

		static async Task Accept (System.Net.HttpListener l)
		{
			while (l.IsListening) {
				System.Net.HttpListenerContext context;
				try {
					context = await l.GetContextAsync ();
				} catch {
					return; // closed
				}
				_ = Task.Run (() => Serve (context));
			}
		}

		static void Serve (System.Net.HttpListenerContext context)
		{
			try {
				if (RawUrlEventHandler != null && context.Request.QueryString.Count == 0 && context.Request.Url.AbsolutePath != "/")
					RawUrlEventHandler (context.Request.RawUrl, context.Response.OutputStream, context.Request.InputStream);
				else
					EventHandler?.Invoke (context.Request.QueryString, context.Response.OutputStream, context.Request.InputStream);
			} catch (Exception ex) {
				Console.Error.WriteLine ("HttpListener: " + ex.Message);
			} finally {
				try {
					context.Response.Close ();
				} catch {
				}
			}
		}
	}
}
