/*
 * Sends authenticated HTTP requests to a REST service and returns responses as strings, typed JSON
 * objects or raw streams given to caller callbacks. Init sets the base URL and serializer.
 * SetCredentials, SetSessionToken and SetPinnedCertificate then set the shared auth state that
 * each request reads for its header and its certificate check. With a shared key, the first
 * request runs a one-time proof exchange that checks an HMAC of the server certificate thumbprint
 * and then pins that thumbprint for later requests. Non-200 responses are turned into ApiException
 * by one error handler that every response path calls.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.ComponentModel.Design;
using TemplateObjet.API;
namespace RepClient.Api
{
	public class ClientFiles : IApiClient, IDisposable
	{
		private bool _Inited;
		private Uri _BaseUrl;
		private JsonSerializer _Serializer;
		private AuthInfo _AuthInfo;
		private AuthRequestInfo _AuthRequestInfo;
		/// <summary>
		/// Lets only one Authenticate run at a time, so concurrent first requests do not each run
		/// the key exchange.
		/// </summary>
		private SemaphoreSlim _AuthMutex = new SemaphoreSlim(1, 1);
		private string _UserAgent = "Vega API-Rester v1";
		/// <summary>
		/// 600000 ms is ten minutes, used for both the response timeout and the read/write timeout.
		/// </summary>
		private int _DefaultTimeout = 600000; // ms
		private bool _CustomCertValidation = true;
		private string _HttpHeaderApiKey = "X-API-Key";
		public string GetRootPath() {
			return "/api/Files";
		}
		/// <summary>
		/// Optional builder for the proof URL; when null, Authenticate uses the SharedKeyProof
		/// endpoint with the guid as query.
		/// </summary>
		private AuthenticateURLGetter GetAuthenticateCallback;
		/// <summary>
		/// Leaves _BaseUrl null, so Init must run before SetCredentials or any request, because the
		/// http check and GetCompleteURL both read it.
		/// </summary>
		public ClientFiles() { }
		public ClientFiles(Uri host) : this()
		{
			this.Init(host);
		}
		public ClientFiles(string host) : this(new Uri(host))
		{
		}
		public void Dispose()
		{
			this.Close();
		}
		/// <summary>
		/// Dispose and Init both call this; it only clears the init flag.
		/// </summary>
		private void Close()
		{
			if (this._Inited) {
				this._Inited = false;
			}
		}
		/// <summary>
		/// The serializer set here also writes non-primitive query values and JSON request bodies.
		/// </summary>
		public void Init(Uri host)
		{
			this.Close();
			this._BaseUrl = host;
			this._Serializer = new JsonSerializer();
			this._Serializer.DateFormatHandling = DateFormatHandling.IsoDateFormat;
			this._Serializer.DefaultValueHandling = DefaultValueHandling.Include;
			this._Inited = true;
		}
		/// <summary>
		/// Null restores the ten-minute default; a span beyond Int32 milliseconds makes
		/// Convert.ToInt32 throw OverflowException.
		/// </summary>
		public void SetTimeout(TimeSpan? ts)
		{
			if (ts.HasValue) {
				this._DefaultTimeout = Convert.ToInt32(ts.Value.TotalMilliseconds);
			} else {
				this._DefaultTimeout = 600000; // ms
			}
		}
		/// <summary>
		/// Replaces _AuthInfo, so any pinned thumbprint held on the previous auth info is dropped
		/// with it.
		/// </summary>
		public void SetSessionToken(string token)
		{
			this._AuthRequestInfo = null;
			this._AuthInfo = new AuthInfo("X-API-Token", token);
		}
		public void SetCredentials(string uid, string secret, string sharedKey = null)
		{
			// Over plain http there is no server certificate to prove, so the shared key is
			// ignored and the plain key header is used.
			if (this._BaseUrl != null && this._BaseUrl.Scheme == "http") sharedKey = null;
			if (sharedKey != null) {
				this._AuthRequestInfo = new AuthRequestInfo {
					Guid = uid,
					Secret = secret,
					SharedKey = Convert.FromBase64String(sharedKey)
				};
				// No header is sent until Authenticate has checked the server and built the final
				// AuthInfo.
				this._AuthInfo = null;
			} else {
				this._AuthRequestInfo = null;
				// For uid "a" and secret "b", requests carry X-API-Key: a/b.
				string value = uid + "/" + secret;
				this._AuthInfo = new AuthInfo(this._HttpHeaderApiKey, value);
			}
		}

		/// <summary>
		/// Accepts a certificate only for requests to the base URL's host and port. Every other
		/// certificate is rejected, whatever its chain status.
		/// </summary>
		private bool CustomCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			HttpWebRequest request = sender as HttpWebRequest;
			if (request != null && request.RequestUri.Host == this._BaseUrl.Host && request.RequestUri.Port == this._BaseUrl.Port) {
				// During the proof request any certificate is accepted, but its thumbprint is
				// recorded so Authenticate can check it against the HMAC.
				if (request.RequestUri.AbsolutePath == "/api/Core/App/SharedKeyProof") {
					var authInfo = this._AuthRequestInfo;
					if (authInfo != null) authInfo.CertificateThumbprint = certificate.GetCertHashString().ToUpper();
					return true;
				} else {
					var authInfo = this._AuthInfo;
					// Otherwise the server must present exactly the pinned thumbprint, compared as
					// uppercase hex.
					if (authInfo != null && authInfo.AuthorizedCertThumbprint == certificate.GetCertHashString().ToUpper()) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Call this after SetCredentials or SetSessionToken, since both replace _AuthInfo and
		/// would drop the pin.
		/// </summary>
		public void SetPinnedCertificate(string fingerprint)
		{
			if (fingerprint != null) fingerprint = fingerprint.ToUpper();
			var authInfo = this._AuthInfo;
			if (authInfo == null) {
				// With no auth yet, a placeholder header pair is created only to carry the
				// thumbprint.
				this._AuthInfo = new AuthInfo("X-Comments", "binding", fingerprint);
			} else {
				authInfo.AuthorizedCertThumbprint = fingerprint;
			}
		}

		/// <summary>
		/// Runs the shared-key proof: fetches a string from the server, which must equal the Base64
		/// HMAC-SHA256 of the server certificate thumbprint keyed with the shared key.
		/// </summary>
		private void Authenticate(CancellationToken ct = default)
		{
			this._AuthMutex.Wait(ct);
			try {
				// Read after taking the lock, so a caller that waited finds null once another
				// thread has finished and simply returns.
				var request = this._AuthRequestInfo;
				if (request == null) return;
				string url;
				if (this.GetAuthenticateCallback != null) {
					url = this.GetAuthenticateCallback(request);
				} else {
					url = this.GetCompleteURL("/api/Core/App/SharedKeyProof", new QueryArg { Name = "guid", Value = request.Guid });
				}
				var webRequest = WebRequest.CreateHttp(url) as HttpWebRequest;
				webRequest.Timeout = this._DefaultTimeout;
				webRequest.ReadWriteTimeout = this._DefaultTimeout;
				webRequest.UserAgent = this._UserAgent;
				webRequest.Accept = "application/json";
				webRequest.KeepAlive = false;
				webRequest.AllowAutoRedirect = false;
				// This callback fills request.CertificateThumbprint during the TLS handshake of
				// this request.
				webRequest.ServerCertificateValidationCallback += CustomCertificateValidation;
				var authInfo = this._AuthInfo;
				if (authInfo != null) webRequest.Headers.Add(authInfo.Header, authInfo.Value);
				webRequest.Method = "GET";
				string result;
				using (var response = webRequest.GetResponse() as HttpWebResponse) {
					result = HandleHttpResponseString(response);
				}
				// An empty body or JSON null means the service did not recognise the guid.
				if (result == null || result == "" || result == "null") {
					throw new Exception("L'identifiant n'a pas été reconnu par le service");
				}
				if (this._AuthRequestInfo != null) {
					if (request.CertificateThumbprint == null) throw new Exception("Impossible de lire le certificat distant !");
					using (var hmac = new HMACSHA256(request.SharedKey)) {
						// The input is the uppercase hex thumbprint as UTF-8. The 32-byte hash
						// gives a 44-character Base64 string that must match the body exactly.
						var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(request.CertificateThumbprint));
						var str = Convert.ToBase64String(hash);
						if (str != result) throw new Exception("Le certificat présenté par le service n'est pas homologué !");
					}
					// The verified thumbprint becomes the pin checked by
					// CustomCertificateValidation on every later request.
					this._AuthInfo = new AuthInfo("X-API-Key", request.Guid + "/" + request.Secret, request.CertificateThumbprint);
				}
				// Reached only on success; if anything above throws, the pending request stays set
				// and the next call retries the exchange.
				this._AuthRequestInfo = null;
			} finally {
				this._AuthMutex.Release();
			}
		}
		private string GetCompleteURL(string endpoint, params QueryArg[] args)
		{
			StringBuilder sb = new StringBuilder();
			if (!endpoint.StartsWith("/")) {
				sb.Append(this._BaseUrl);
				if (!this._BaseUrl.AbsolutePath.EndsWith("/")) sb.Append("/");
				sb.Append(endpoint);
			} else {
				sb.Append(new Uri(this._BaseUrl, endpoint).ToString());
			}
			if (args != null && args.Length > 0) {
				// Each argument is prefixed with "&", so noPhoto=5 yields "?&noPhoto=5". If every
				// value is null, the URL ends in a bare "?".
				if (!endpoint.Contains("?")) sb.Append("?");
				foreach (QueryArg arg in args) {
					if (arg.Value == null) continue;
					sb.Append("&");
					sb.Append(Uri.EscapeDataString(arg.Name));
					sb.Append("=");
					sb.Append(Uri.EscapeDataString(arg.GetValueString(this._Serializer)));
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// Once the callback returns, disposing the args closes the request stream if the callback
		/// opened it.
		/// </summary>
		protected void SendRequestStream(HttpWebRequest request, SendStreamCallback callback)
		{
			if (callback != null) {
				using (SendStreamCallbackArgs args = new SendStreamCallbackArgs(request))
					callback(args);
			}
		}

		/// <summary>
		/// Null sends no body but still sets a JSON content type. Strings go as UTF-8 text, other
		/// non-primitive values as BOM-less JSON.
		/// </summary>
		protected void SendRequestBody(HttpWebRequest request, object obj)
		{
			if (obj == null) {
				request.ContentType = "application/json";
				return;
			}
			if (obj is string) {
				request.ContentType = "text/plain; charset=utf-8";
				using (Stream requestStream = request.GetRequestStream()) {
					var byt = Encoding.UTF8.GetBytes(obj as string);
					requestStream.Write(byt, 0, byt.Length);
				}
				return;
			}
			if (!obj.GetType().IsPrimitive) {
				request.ContentType = "application/json; charset=utf-8";
				using (Stream requestStream = request.GetRequestStream()) {
					using (StreamWriter sw = new StreamWriter(requestStream, new UTF8Encoding(false))) {
						this._Serializer.Serialize(sw, obj);
					}
				}
			} else {
				// Primitives are written as invariant-culture text with no content type set.
				using (Stream requestStream = request.GetRequestStream()) {
					var byt = Encoding.UTF8.GetBytes(Convert.ToString(obj, global::System.Globalization.CultureInfo.InvariantCulture));
					requestStream.Write(byt, 0, byt.Length);
				}
			}
		}

		private void HandleHttpErrors(HttpWebResponse httpResponse)
		{
			// A WebException with no response, such as a network failure, arrives here as null and
			// is left to the caller to rethrow.
			if (httpResponse == null) {
				return;
			}
			// Any status other than 200, including other 2xx codes and the 3xx codes let through
			// by AllowAutoRedirect=false, is treated as an error.
			if (httpResponse.StatusCode != HttpStatusCode.OK) {
				string msg = string.Format("Le serveur a renvoyé une erreur {0}", (int)httpResponse.StatusCode);
				string content;
				using (Stream responseStream = httpResponse.GetResponseStream()) {
					using (StreamReader reader = new StreamReader(responseStream)) {
						content = reader.ReadToEnd();
					}
				}
				// A body starting with "{" is read as a RestApiError, and its Message is appended
				// to the status text.
				if (content.StartsWith("{")) {
					var error = this._Serializer.Deserialize(new JsonTextReader(new StringReader(content)), typeof(RestApiError)) as RestApiError;
					throw new ApiException(httpResponse.StatusCode, msg + " : " + error.Message, error);
				} else {
					throw new ApiException(httpResponse.StatusCode, msg + " : " + content, null);
				}
			}
		}

		private void FillTransferInfo(RestJsonApiResponseInfo xferInfo, HttpWebResponse httpResponse)
		{
			xferInfo.Headers = httpResponse.Headers;
		}
		private string HandleHttpResponseString(HttpWebResponse httpResponse, RestJsonApiArgs args = null)
		{
			HandleHttpErrors(httpResponse);
			using (Stream responseStream = httpResponse.GetResponseStream()) {
				using (StreamReader reader = new StreamReader(responseStream)) {
					return reader.ReadToEnd();
				}
			}
		}
		private void HandleHttpResponseStream(HttpWebResponse httpResponse, ReceiveStreamCallback receiveCallback, RestJsonApiArgs args = null)
		{
			// The stream is disposed when the callback returns, so the callback must finish
			// reading it first. With no callback, the body is never read.
			HandleHttpErrors(httpResponse);
			using (Stream responseStream = httpResponse.GetResponseStream()) {
				if (receiveCallback != null) {
					receiveCallback(new ReceiveStreamCallbackArgs(httpResponse, responseStream));
				}
			}
		}
		private ResponseType HandleHttpResponse<ResponseType>(HttpWebResponse httpResponse, RestJsonApiArgs args = null)
		{
			// Errors are raised before deserializing, so ResponseType is only read from a 200
			// body.
			HandleHttpErrors(httpResponse);
			using (Stream responseStream = httpResponse.GetResponseStream()) {
				using (StreamReader reader = new StreamReader(responseStream)) {
					using (JsonTextReader jsonReader = new JsonTextReader(reader)) {
						return this._Serializer.Deserialize<ResponseType>(jsonReader);
					}
				}
			}
		}
		/// <summary>
		/// Accède à une photo de catalogue
		/// </summary>
		/// <param name="receiveCallback">Callback de réception du fichier</param>
		/// <param name="noPhoto">Numéro de photo</param>
		/// <param name="photoSize">Taille (si multiple)</param>
		public void MediaGetPhoto(ReceiveStreamCallback receiveCallback, long noPhoto, RepCommon.PhotoSize photoSize = default, CancellationToken ct = default, RestJsonApiArgs apiArgs = null)
		{
			// Null values would be dropped from the query by GetCompleteURL.
			QueryArg[] queryArgs = new QueryArg[] {
				new QueryArg{ Name = "noPhoto", Value = noPhoto },
				new QueryArg{ Name = "photoSize", Value = photoSize }
			};
			string url = this.GetCompleteURL("Media/Photo", queryArgs);
			// Any pending key exchange finishes first, so the header added below already holds the
			// final credentials.
			if (this._AuthRequestInfo != null) this.Authenticate(ct);
			var request = WebRequest.CreateHttp(url) as HttpWebRequest;
			request.Method = "GET";
			request.KeepAlive = true;
			request.Timeout = this._DefaultTimeout;
			request.ReadWriteTimeout = request.Timeout;
			request.ContinueTimeout = 0;
			request.UserAgent = this._UserAgent;
			request.Accept = "application/json";
			request.AllowAutoRedirect = false;
			if (this._CustomCertValidation) {
				request.ServerCertificateValidationCallback += CustomCertificateValidation;
			}
			// Per-call arguments override the client timeout and buffering settings.
			if (apiArgs != null) {
				if (apiArgs.Timeout.HasValue) {
					request.Timeout = apiArgs.Timeout.Value;
					request.ReadWriteTimeout = apiArgs.Timeout.Value;
				}
				if (apiArgs.AllowReadStreamBuffering.HasValue) request.AllowReadStreamBuffering = apiArgs.AllowReadStreamBuffering.Value;
				if (apiArgs.AllowWriteStreamBuffering.HasValue) request.AllowWriteStreamBuffering = apiArgs.AllowWriteStreamBuffering.Value;
			}
			var authInfo = this._AuthInfo;
			if (authInfo != null && authInfo.Value != null) request.Headers.Add(authInfo.Header, authInfo.Value);
			try {
				using (HttpWebResponse response = request.GetResponse() as HttpWebResponse) {
					// Headers are copied before the body is streamed, so they are available even
					// if the callback throws.
					if (apiArgs != null && apiArgs.XferInfo != null) FillTransferInfo(apiArgs.XferInfo, response);
					this.HandleHttpResponseStream(response, receiveCallback, apiArgs);
				}
			} catch (WebException wex) {
				// For protocol errors GetResponse throws WebException. This converts the attached
				// response into ApiException and rethrows the original only when no conversion
				// happens.
				var httpResp = wex.Response as HttpWebResponse;
				HandleHttpErrors(httpResp);
				throw;
			}
		}
		private class AuthInfo
		{
			public string Header;
			public string Value;
			/// <summary>
			/// Uppercase hex thumbprint the server certificate must match; null means no
			/// certificate is accepted outside the proof request.
			/// </summary>
			public string AuthorizedCertThumbprint;
			public AuthInfo(string header, string value, string authorizedCertThumbprint = null)
			{
				this.Header = header;
				this.Value = value;
				this.AuthorizedCertThumbprint = authorizedCertThumbprint;
			}
		}
		/// <summary>
		/// Holds a pending shared-key exchange from SetCredentials until Authenticate completes it.
		/// </summary>
		private class AuthRequestInfo
		{
			public byte[] SharedKey;
			public string Guid;
			public string Secret;
			/// <summary>
			/// Written by CustomCertificateValidation during the proof request, not by callers.
			/// </summary>
			public string CertificateThumbprint;
		}
		protected class QueryArg
		{
			public string Name;
			public object Value;
			/// <summary>
			/// A null value gives "", but GetCompleteURL skips null values before calling this.
			/// </summary>
			public string GetValueString(JsonSerializer serializer)
			{
				if (this.Value != null) {
					if (this.Value is string) {
						return this.Value as string;
					} else if (this.Value is DateTime) {
						// For example, 2 March 2024 14:05:09.120 at UTC+1 becomes
						// 2024-03-02T14:05:09.120+01:00.
						return ((DateTime)this.Value).ToString(@"yyyy-MM-dd'T'HH:mm:ss.fffzzz", global::System.Globalization.DateTimeFormatInfo.InvariantInfo);
					} else if (!this.Value.GetType().IsPrimitive) {
						StringBuilder sb = new StringBuilder();
						serializer.Serialize(new StringWriter(sb), this.Value);
						return sb.ToString();
					} else {
						return Convert.ToString(this.Value, global::System.Globalization.CultureInfo.InvariantCulture);
					}
				}
				return "";
			}
		}

		private delegate string AuthenticateURLGetter(AuthRequestInfo info);
		public delegate void SendStreamCallback(SendStreamCallbackArgs args);

		public class SendStreamCallbackArgs : IDisposable
		{
			private HttpWebRequest _Request;
			private Stream _RequestStream;
			public HttpWebRequest Request { get { return _Request; } }
			public Stream RequestStream {
				get {
					if (_RequestStream == null) {
						// Until ContentLength is set, it is negative, so the body is sent chunked;
						// set ContentLength before the first access to avoid chunking.
						if (_Request.ContentLength < 0) _Request.SendChunked = true;
						_RequestStream = _Request.GetRequestStream();
					}
					return _RequestStream;
				}
			}
			public SendStreamCallbackArgs(HttpWebRequest request)
			{
				this._Request = request;
				// Overwrites any content type already set on the request.
				this._Request.ContentType = "application/octet-stream";
			}
			public void Dispose()
			{
				if (this._RequestStream != null) {
					this._RequestStream.Dispose();
					this._RequestStream = null;
				}
			}
		}
		public delegate void ReceiveStreamCallback(ReceiveStreamCallbackArgs args);
		/// <summary>
		/// ResponseStream is valid only while the receive callback runs.
		/// </summary>
		public class ReceiveStreamCallbackArgs
		{
			private HttpWebResponse _Response;
			private Stream _ResponseStream;
			public HttpWebResponse Response { get { return _Response; } }
			public Stream ResponseStream { get { return _ResponseStream; } }
			public ReceiveStreamCallbackArgs(HttpWebResponse response, Stream responseStream)
			{
				this._Response = response;
				this._ResponseStream = responseStream;
			}
		}
	}
}
