/*
 * Marks a single method, not inherited and at most once, with the AllowAnonymous and FireAndForget
 * flags.
 */
using System;

namespace TaldaNo.Connector.Rpc
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class RpcCallBehaviorAttribute : Attribute
	{
		public bool AllowAnonymous
		{
			get;
			set;
		}

		public bool FireAndForget
		{
			get;
			set;
		}
	}
}
