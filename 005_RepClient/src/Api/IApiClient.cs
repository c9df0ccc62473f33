/*
 * Setup contract: host, root path, session token and certificate pin.
 */
using System;

namespace RepClient.Api
{
	public interface IApiClient
	{
		void Init(Uri host);
		string GetRootPath();
		void SetSessionToken(string token);
		void SetPinnedCertificate(string fingerprint);
	}
}
