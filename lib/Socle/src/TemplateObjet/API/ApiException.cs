/*
 * Exception for a failed REST call, carrying the HTTP status code and the error body as a
 * RestApiError.
 */
using System;
using System.Net;

namespace TemplateObjet.API
{
	public class ApiException : Exception
	{
		public readonly HttpStatusCode StatusCode;
		public readonly RestApiError Error;

		public ApiException(HttpStatusCode StatusCode, string Message, RestApiError Error) : base(Message)
		{
			this.StatusCode = StatusCode;
			this.Error = Error;
		}
	}
}
