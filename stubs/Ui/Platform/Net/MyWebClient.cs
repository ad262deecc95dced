// Stand-in for the UI framework's web client: a System.Net.WebClient whose requests time out.
using System;
using System.Net;

namespace Shared.Net
{
#pragma warning disable SYSLIB0014
	public class MyWebClient : WebClient
	{
		// request timeout in milliseconds
		readonly int timeout;

		public MyWebClient () : this (10000)
		{
		}

		public MyWebClient (int timeout)
		{
			this.timeout = timeout;
		}

		protected override WebRequest GetWebRequest (Uri address)
		{
			var request = base.GetWebRequest (address);
			request.Timeout = timeout;
			if (request is HttpWebRequest http)
				http.ReadWriteTimeout = timeout;
			return request;
		}
	}
#pragma warning restore SYSLIB0014
}
