/*
 * Carries the response headers of an API call back to the caller.
 */
using System.Net;

namespace TemplateObjet.API
{
	public class RestJsonApiResponseInfo
	{
		public WebHeaderCollection Headers;
	}
}
