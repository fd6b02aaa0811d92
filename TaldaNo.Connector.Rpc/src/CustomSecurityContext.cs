/*
 * Gives each managed thread its own lazily created security context holding a certificate list,
 * kept in a static map keyed by managed thread id.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace TaldaNo.Connector.Rpc
{
	public class CustomSecurityContext
	{
		private static ConcurrentDictionary<int, CustomSecurityContext> s_contextDict = new ConcurrentDictionary<int, CustomSecurityContext>();

		public List<X509Certificate2> Certificates = new List<X509Certificate2>();

		public static CustomSecurityContext Current
		{
			get
			{
				// This overload builds a new instance on every read, and the map discards it when
				// the thread already has an entry.
				return s_contextDict.GetOrAdd(Thread.CurrentThread.ManagedThreadId, new CustomSecurityContext());
			}
		}
	}
}
