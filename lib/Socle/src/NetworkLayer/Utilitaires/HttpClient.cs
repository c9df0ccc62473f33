/*
 * Issues HTTP requests against an optional base address, adding the session id as X-API-Token to
 * each request built by GetWebRequest. DownloadString and Upload read the whole response as text;
 * Download streams to a file in a retry loop that resumes with a Range request after network or
 * I/O failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TemplateObjet;

namespace NetworkLayer.Utilitaires
{
	/// <summary>
	/// Client HTTP des API du service : les chemins relatifs partent de l'adresse de base, et l'identifiant de
	/// session part dans l'en-tête X-API-Token.
	/// </summary>
	public class HttpClient
	{
		public class DownloadedFile
		{
			public string Path;
			public long Length;
		}

		private readonly Uri _BaseUri;
		private readonly string _SessionId;

		public HttpClient() : this(null, null) { }

		public HttpClient(Uri BaseUri, string SessionId)
		{
			_BaseUri = BaseUri;
			_SessionId = SessionId;
		}

		private Uri Resolve(string Url)
		{
			if (Url.StartsWith("http://") || Url.StartsWith("https://") || _BaseUri == null) return new Uri(Url);
			return new Uri(_BaseUri, Url);
		}

		public HttpWebRequest GetWebRequest(string Url, IDictionary<string, string> Headers)
		{
			var request = WebRequest.CreateHttp(Resolve(Url));
			if (!string.IsNullOrEmpty(_SessionId)) request.Headers["X-API-Token"] = _SessionId;
			if (Headers != null)
				foreach (var h in Headers) request.Headers[h.Key] = h.Value;
			return request;
		}

		public string DownloadString(string Url)
		{
			using (var response = GetWebRequest(Url, null).GetResponse())
			using (var rd = new StreamReader(response.GetResponseStream()))
				return rd.ReadToEnd();
		}

		/// <summary>
		/// Télécharge Url dans OutPath (un fichier temporaire si null), qui est remplacé. Avec Resume, une coupure
		/// est reprise (en-tête Range) là où ce téléchargement en était, jusqu'à MaxRetries fois.
		/// </summary>
		public DownloadedFile Download(ProgressTraitment Traitment, string Url, string OutPath, bool Resume, int MaxRetries)
		{
			// Deleting an existing file means a resume only ever continues bytes written by this
			// call; a temp file starts empty.
			if (OutPath == null) OutPath = Path.GetTempFileName();
			else if (File.Exists(OutPath)) File.Delete(OutPath);
			while (true)
			{
				Traitment.CancelCheck();
				long existing = File.Exists(OutPath) ? new FileInfo(OutPath).Length : 0;
				var request = GetWebRequest(Url, null);
				if (existing > 0) request.AddRange(existing);
				try
				{
					// A 206 answer means the range was honoured and bytes are appended; any other
					// success rewrites the file from the start.
					using (var response = (HttpWebResponse)request.GetResponse())
					using (var input = response.GetResponseStream())
					using (var output = new FileStream(OutPath, response.StatusCode == HttpStatusCode.PartialContent ? FileMode.Append : FileMode.Create))
					{
						byte[] buffer = new byte[65536];
						int n;
						while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							Traitment.CancelCheck();
							output.Write(buffer, 0, n);
						}
					}
					return new DownloadedFile { Path = OutPath, Length = new FileInfo(OutPath).Length };
				}
				catch (WebException w)
				{
					var r = w.Response as HttpWebResponse;
					// 416 means nothing is left past the current length, so the file is returned
					// as complete.
					if (r != null && r.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
						return new DownloadedFile { Path = OutPath, Length = existing };
					// An HTTP error response is never retried; only failures without a response
					// are. MaxRetries 2 allows two retries: the checks see 2, then 1, and throw on
					// 0.
					if (r != null || !Resume || MaxRetries-- <= 0) throw;
				}
				catch (IOException)
				{
					if (!Resume || MaxRetries-- <= 0) throw;
				}
			}
		}

		/// <summary>Envoie (POST) Length octets de Source (tout le flux si Length &lt; 0) ; rend le corps de la réponse.</summary>
		public string Upload(ProgressTraitment Traitment, string Url, Stream Source, long Length, bool KeepAlive, string ContentType)
		{
			var request = GetWebRequest(Url, null);
			request.Method = "POST";
			request.KeepAlive = KeepAlive;
			request.ContentType = ContentType;
			request.AllowWriteStreamBuffering = false;
			// With write buffering off the length must be known up front, so an unknown length
			// switches to chunked sending.
			if (Length >= 0) request.ContentLength = Length;
			else request.SendChunked = true;
			using (var output = request.GetRequestStream())
			{
				byte[] buffer = new byte[65536];
				// left caps the bytes read at Length; with Length below 0 reading runs until
				// Source ends.
				long left = Length < 0 ? long.MaxValue : Length;
				int n;
				while (left > 0 && (n = Source.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
				{
					Traitment.CancelCheck();
					output.Write(buffer, 0, n);
					left -= n;
				}
			}
			using (var response = request.GetResponse())
			using (var rd = new StreamReader(response.GetResponseStream()))
				return rd.ReadToEnd();
		}
	}
}
