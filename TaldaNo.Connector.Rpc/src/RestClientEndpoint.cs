/*
 * Sends RPC calls as form-encoded HTTP POSTs to one URL, authenticating with either a client
 * certificate or a bearer token. Instances are created only by the ExecuteRestRpc overloads, which
 * wrap a new endpoint in an interface proxy and pass it to the caller's action. For each call,
 * ExecuteJsonMethod encodes the method name, call info and arguments, posts them and decodes the
 * body as UTF-8. It records the outcome in static fields shared by all instances.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace TaldaNo.Connector.Rpc
{
	public class RestClientEndpoint : IRpcEndpoint
	{
		/// <summary>
		/// Shared by every request from this endpoint, so cookies set by one call are sent on later
		/// calls within the same action.
		/// </summary>
		private CookieContainer m_cookies = new CookieContainer();

		private string m_userAgent = "Trinidad Https RPC Client";

		private bool m_keepAlive = false;

		private bool m_noCache = true;

		/// <summary>
		/// Request timeout in milliseconds, here 60 seconds.
		/// </summary>
		private int m_timeout = 60000;

		private X509Certificate2 ClientCert
		{
			get;
			set;
		}

		private string accessToken
		{
			get;
			set;
		}

		/// <summary>
		/// These static status fields describe the most recent call on any endpoint on any thread,
		/// not this instance's calls.
		/// </summary>
		public static Exception LastConnectionException
		{
			get;
			private set;
		}

		public static bool LastConnectionSuccessful
		{
			get;
			private set;
		}

		public static long LastConnectionTimestamp
		{
			get;
			private set;
		}

		private string Url
		{
			get;
			set;
		}

		private RestClientEndpoint()
		{
		}

		/// <summary>
		/// Each value is URL-encoded separately, so the body is pure ASCII. On failure the status
		/// fields are updated before the exception is rethrown.
		/// </summary>
		public string ExecuteJsonMethod(string methodName, string callInfo, string args)
		{
			string jsonResponse;
			try
			{
				string result = null;
				string content = string.Format("method={0}&callInfo={1}&args={2}", HttpUtility.UrlEncode(methodName), HttpUtility.UrlEncode(callInfo), HttpUtility.UrlEncode(args));
				using (HttpWebResponse response = POST(content))
				{
					result = GetJsonResponse(response);
				}
				RestClientEndpoint.LastConnectionTimestamp = DateTime.UtcNow.Ticks;
				RestClientEndpoint.LastConnectionSuccessful = true;
				RestClientEndpoint.LastConnectionException = null;
				jsonResponse = result;
			}
			catch (Exception ex)
			{
				RestClientEndpoint.LastConnectionTimestamp = DateTime.UtcNow.Ticks;
				RestClientEndpoint.LastConnectionSuccessful = false;
				RestClientEndpoint.LastConnectionException = ex;
				throw;
			}
			return jsonResponse;
		}

		/// <summary>
		/// Creates a fresh endpoint, so cookies last only while the action runs.
		/// </summary>
		public static void ExecuteRestRpc<InterfaceType>(string url, X509Certificate2 clientCert, Action<InterfaceType> action) where InterfaceType : class
		{
			RestClientEndpoint endpointTunnel = new RestClientEndpoint
			{
				Url = url,
				ClientCert = clientCert
			};
			action(InterfaceRpcClient<InterfaceType>.GetClient(endpointTunnel));
		}

		public static void ExecuteRestRpc<InterfaceType>(string url, string accessToken, Action<InterfaceType> action) where InterfaceType : class
		{
			RestClientEndpoint endpointTunnel = new RestClientEndpoint
			{
				Url = url,
				accessToken = accessToken
			};
			action(InterfaceRpcClient<InterfaceType>.GetClient(endpointTunnel));
		}

		private string GetJsonResponse(HttpWebResponse response)
		{
			byte[] postResponse = GetPostResponse(response);
			// A null response yields a null byte array here.
			if (postResponse == null)
			{
				return null;
			}
			return Encoding.UTF8.GetString(postResponse);
		}

		private byte[] GetPostResponse(HttpWebResponse response)
		{
			byte[] result = null;
			// Bodies with a declared Content-Length are read to that length; chunked or empty
			// responses are read to the end of the stream.
			if (response != null && response.ContentLength <= 0)
			{
				using (Stream responseStream = response.GetResponseStream())
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						responseStream.CopyTo(memoryStream);
						result = memoryStream.ToArray();
					}
				}
			}
			if (response != null && response.ContentLength > 0)
			{
				using (Stream responseStream = response.GetResponseStream())
				{
					using (BinaryReader binaryReader = new BinaryReader(responseStream))
					{
						result = new byte[response.ContentLength];
						// Keeps reading until the declared length is filled, and throws
						// EndOfStreamException if the stream ends early.
						for (int offset = 0; offset < response.ContentLength; )
						{
							int read = binaryReader.Read(result, offset, (int)(response.ContentLength - offset));
							if (read <= 0)
							{
								throw new EndOfStreamException();
							}
							offset += read;
						}
					}
				}
			}
			return result;
		}

		private HttpWebRequest GetRequest(string url)
		{
			// Redirects are followed automatically.
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
			httpWebRequest.CookieContainer = m_cookies;
			httpWebRequest.UserAgent = m_userAgent;
			httpWebRequest.KeepAlive = m_keepAlive;
			httpWebRequest.AllowAutoRedirect = true;
			if (m_noCache)
			{
				httpWebRequest.Headers.Set("Pragma", "no-cache");
			}
			httpWebRequest.Timeout = m_timeout;
			return httpWebRequest;
		}

		private HttpWebResponse POST(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return POST(Url, null);
			}
			// ASCII is enough here because the content was URL-encoded by ExecuteJsonMethod.
			byte[] bytes = Encoding.ASCII.GetBytes(content);
			return POST(Url, bytes);
		}

		private HttpWebResponse POST(string url, byte[] content)
		{
			HttpWebRequest request = GetRequest(url);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			// A certificate and a token can both be attached; each is added only when set.
			if (ClientCert != null)
			{
				request.ClientCertificates.Add(ClientCert);
			}
			if (accessToken != null)
			{
				request.Headers.Add("Authorization", "Bearer " + accessToken);
			}
			if (content == null)
			{
				request.ContentLength = 0L;
			}
			else
			{
				request.ContentLength = content.Length;
				using (Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(content, 0, content.Length);
					requestStream.Flush();
				}
			}
			// A non-success HTTP status makes GetResponse throw WebException, which
			// ExecuteJsonMethod records and rethrows.
			return (HttpWebResponse)request.GetResponse();
		}
	}
}
