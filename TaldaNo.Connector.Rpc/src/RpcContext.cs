/*
 * Captures server-side details of one incoming RPC call from the WCF OperationContext. These are
 * the caller's Windows user name, the X509 certificates from its claim sets and its remote address
 * and port. The call info and arguments are stored next to them. Fields whose source is missing
 * stay null.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace TaldaNo.Connector.Rpc
{
	public class RpcContext
	{
		public List<JsonArgument> Arguments
		{
			get;
			set;
		}

		public Tuple<string, int> CallerEndpoint
		{
			get;
			set;
		}

		public RpcInfo CallInfo
		{
			get;
			set;
		}

		public List<X509Certificate2> Certificates
		{
			get;
			set;
		}

		public OperationContext Context
		{
			get;
			set;
		}

		public MethodInfo MethodInfo
		{
			get;
			set;
		}

		public object Result
		{
			get;
			set;
		}

		public string Username
		{
			get;
			set;
		}

		/// <summary>
		/// Reads OperationContext.Current, so it must be built on the thread serving the WCF
		/// operation. A null context makes FromContext throw.
		/// </summary>
		public RpcContext(RpcInfo info, List<JsonArgument> args)
			: this(OperationContext.Current)
		{
			CallInfo = info;
			Arguments = args;
		}

		private RpcContext(OperationContext context)
		{
			FromContext(context);
		}

		private void FromContext(OperationContext context)
		{
			Context = context;
			// A binding without security brings no security property; Mono's getter then throws
			// where .NET returns null, so the property is checked first.
			SetSecurityContextInfo(context.IncomingMessageProperties?.Security != null ? context.ServiceSecurityContext : null);
			SetCallerInfo();
		}

		private void SetCallerInfo()
		{
			// CallerEndpoint stays null when the message has no remote endpoint property, e.g. on
			// some non-HTTP transports.
			if (Context.IncomingMessageProperties != null && Context.IncomingMessageProperties.ContainsKey(RemoteEndpointMessageProperty.Name) && Context.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] is RemoteEndpointMessageProperty remoteEndpointMessageProperty)
			{
				CallerEndpoint = new Tuple<string, int>(remoteEndpointMessageProperty.Address, remoteEndpointMessageProperty.Port);
			}
		}

		/// <summary>
		/// Certificates stays null without claim sets, and becomes an empty list when claim sets
		/// exist but none hold an X509 certificate.
		/// </summary>
		private void SetSecurityContextInfo(ServiceSecurityContext context)
		{
			if (context == null)
			{
				return;
			}
			Username = context.WindowsIdentity.Name;
			if (context.AuthorizationContext != null && context.AuthorizationContext.ClaimSets != null && context.AuthorizationContext.ClaimSets.Count != 0)
			{
				Certificates = new List<X509Certificate2>();
				foreach (X509Certificate2 item in from cert in (from claimSet in context.AuthorizationContext.ClaimSets.OfType<X509CertificateClaimSet>()
				select claimSet.X509Certificate).Where(delegate(X509Certificate2 cert)
				{
					return cert != null;
				})
					select cert)
				{
					Certificates.Add(item);
				}
			}
		}
	}
}
