namespace Galrotro.WebRequestFactory
{
	using System;
	using System.Net;
	using System.IO;
	

	/// <summary>
	/// Seam for request creation; callers depend on this so tests can return substitute WebRequest
	/// objects.
	/// </summary>
	public interface IWebRequestFactory
	{
		WebRequest Create(String url);		
	}

	/// <summary>
	/// Wraps the static WebRequest.Create method behind an interface
	/// so that request creation can be replaced in tests.
	/// </summary>
	public class WebRequestFactory : IWebRequestFactory
	{
		public WebRequest Create(String url)
		{
			// Scheme of url picks the concrete request type; no network traffic until the request
			// is sent.
			return WebRequest.Create(url);
		}

	}
}
