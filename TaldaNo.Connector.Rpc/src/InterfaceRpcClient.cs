/*
 * Builds Castle DynamicProxy proxies with no target for an RPC interface, so every call on the
 * proxy goes to the interceptor's Intercept method. Intercept serializes each argument to JSON
 * along with its name and type. It also gathers call metadata such as the caller identity,
 * transaction id and optional timeout. Both are then sent as JSON strings through the endpoint's
 * ExecuteJsonMethod. The JSON reply is parsed into an RpcResult, its exception is raised through
 * ThrowIfNecessary, and its value is converted to the method's declared return type.
 */
using ZENMEZO.Core.Helpers.Log4net;
using TaldaNo.Connector.Core;
using TaldaNo.Connector.Core.Extensions;
using Castle.DynamicProxy;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;

namespace TaldaNo.Connector.Rpc
{
	public class InterfaceRpcClient<InterfaceType> where InterfaceType : class
	{
		/// <summary>
		/// Holds the endpoint that every intercepted call on one proxy is sent through.
		/// </summary>
		internal class InterceptedRpcClient : IInterceptor
		{
			private readonly IRpcEndpoint m_endpoint;

			public InterceptedRpcClient(IRpcEndpoint endpoint)
			{
				this.m_endpoint = endpoint;
			}

			/// <summary>
			/// Fills identity fields from one of two sources: the thread's "call_ctx" dictionary
			/// when the code is not running inside a WCF security context, or the current WCF
			/// caller's Windows identity.
			/// </summary>
			private static RpcInfo GetCallInfo(IInvocation invocation, string methodName)
			{
				int timeoutSeconds;
				RpcInfo result = new RpcInfo
				{
					RpcClientVersion = RpcInfo.CURRENT_CLIENT_VERSION,
					TypeFullName = TypeSystem.GetTypeName(invocation.Method.ReflectedType),
					MethodShortName = methodName,
					TxId = CommonAppenderHelper.GetTxId()
				};
				try
				{
					if (ServiceSecurityContext.Current == null)
					{
						// Each value is read with GetValueOrDefault, so a missing key leaves that
						// field at its default.
						Dictionary<string, string> callContext = ThreadContext.Value<Dictionary<string, string>>("call_ctx", () => null as Dictionary<string, string>);
						if (callContext != null)
						{
							result.WindowsIdentityName = callContext.GetValueOrDefault("call_ctx_username");
							result.FromIP = callContext.GetValueOrDefault("call_ctx_fromip");
							result.SID = callContext.GetValueOrDefault("call_ctx_sid");
							result.UserDisplayName = callContext.GetValueOrDefault("call_ctx_userdesc");
							result.UserDS = callContext.GetValueOrDefault("call_ctx_dsname");
							result.HostName = callContext.GetValueOrDefault("call_ctx_hostname");
							// The timeout is set only when the value parses as an int: "30" sets
							// 30 seconds, while "abc" or a missing key leaves the field untouched.
							if (callContext.ContainsKey("call_ctx_optimeoutsec") && callContext["call_ctx_optimeoutsec"] != null && int.TryParse(callContext["call_ctx_optimeoutsec"], out timeoutSeconds))
							{
								result.OperationTimeoutSeconds = timeoutSeconds;
							}
						}
					}
					else if (ServiceSecurityContext.Current.WindowsIdentity.Name != null && ServiceSecurityContext.Current.WindowsIdentity.User != null)
					{
						SecurityIdentifier user = ServiceSecurityContext.Current.WindowsIdentity.User;
						// A caller running as NetworkService or LocalSystem is reported as the
						// machine's domain account instead, so the remote side sees a real account
						// name and SID.
						if (!user.IsWellKnown(WellKnownSidType.NetworkServiceSid) && !user.IsWellKnown(WellKnownSidType.LocalSystemSid))
						{
							result.WindowsIdentityName = ServiceSecurityContext.Current.WindowsIdentity.Name;
							result.WindowsIdentitySid = ServiceSecurityContext.Current.WindowsIdentity.User.ToString();
						}
						else
						{
							string domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
							// With domain D and machine name M, the account becomes D\M$ and is
							// translated to its SID.
							string accountName = Environment.MachineName + "$";
							NTAccount account = new NTAccount(domainName, accountName);
							SecurityIdentifier securityIdentifier = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
							result.WindowsIdentityName = account.ToString();
							result.WindowsIdentitySid = securityIdentifier.ToString();
						}
					}
				}
				catch (ObjectDisposedException)
				{
				}
				// If the security context was disposed partway through, the fields already filled
				// are still returned.
				return result;
			}

			/// <summary>
			/// Parses the reply with type-name handling turned off, and falls back to default
			/// settings when that throws JsonSerializationException. Any other failure is wrapped
			/// in an RpcResult so the caller raises it through ThrowIfNecessary. An exception
			/// thrown by the fallback parse itself propagates.
			/// </summary>
			private static RpcResult GetRpcResult(string resultJson, string typeName, string methodName)
			{
				try
				{
					return JsonConvert.DeserializeObject<RpcResult>(resultJson, InterfaceRpcClient<InterfaceType>.s_serializerSettings);
				}
				catch (JsonSerializationException)
				{
					return JsonConvert.DeserializeObject<RpcResult>(resultJson);
				}
				catch (Exception ex)
				{
					return new RpcResult
					{
						Exception = new RpcHostSerializedException(ex)
					};
				}
			}

			public void Intercept(IInvocation invocation)
			{
				string methodName = invocation.Method.Name;
				// Stays null for a parameterless method, and is then sent as the JSON text null.
				List<JsonArgument> arguments = null;
				long serializationTicks = 0L;
				if (invocation.Method.GetParameters().Length != 0)
				{
					long argumentsStart = Timing.Now();
					arguments = new List<JsonArgument>();
					ParameterInfo[] parameters = invocation.Method.GetParameters();
					for (int i = 0; i < parameters.Length; i++)
					{
						arguments.Add(new JsonArgument
						{
							Name = parameters[i].Name,
							Type = TypeSystem.GetTypeName(parameters[i].ParameterType),
							Json = JsonConvert.SerializeObject(invocation.GetArgumentValue(i))
						});
					}
					serializationTicks += Timing.Now() - argumentsStart;
				}
				// Runs on the calling thread, because the identity sources it reads are per-thread
				// or per-operation.
				RpcInfo rpcInfo = GetCallInfo(invocation, methodName);
				RpcResult result = new RpcResult();
				long callInfoStart = Timing.Now();
				string callInfo = JsonConvert.SerializeObject(rpcInfo);
				string args = JsonConvert.SerializeObject(arguments);
				serializationTicks += Timing.Now() - callInfoStart;
				result = InterfaceRpcClient<InterfaceType>.InterceptedRpcClient.GetRpcResult(m_endpoint.ExecuteJsonMethod(methodName, callInfo, args), invocation.Method.ReflectedType.FullName, methodName);
				// Must run before the return value is read, so a remote failure surfaces as an
				// exception instead of a default value.
				result.ThrowIfNecessary(methodName);
				if (invocation.Method.ReturnType != typeof(void))
				{
					if (result.Result != null)
					{
						// Types are compared by their string names. On a match the value is used
						// as is; otherwise it is round-tripped through JSON into the declared
						// type, e.g. a long 5 becomes "5" and then an int 5 for an int method.
						if (result.Result.GetType().ToString() == invocation.Method.ReturnType.ToString())
						{
							invocation.ReturnValue = result.Result;
						}
						else
						{
							invocation.ReturnValue = invocation.ReturnValue = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(result.Result), invocation.Method.ReturnType);
						}
					}
					else
					{
						// A null result gives null even for a value-type return.
						invocation.ReturnValue = null;
					}
				}
			}
		}

		private static readonly ProxyGenerator s_proxyGenerator;

		private static readonly JsonSerializerSettings s_serializerSettings;

		/// <summary>
		/// Each closed generic type gets its own proxy generator and serializer settings.
		/// </summary>
		static InterfaceRpcClient()
		{
			InterfaceRpcClient<InterfaceType>.s_proxyGenerator = new ProxyGenerator();
			InterfaceRpcClient<InterfaceType>.s_serializerSettings = new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.None
			};
		}

		/// <summary>
		/// Every call creates a new proxy and interceptor bound to the given endpoint.
		/// </summary>
		public static InterfaceType GetClient(IRpcEndpoint endpointTunnel)
		{
			return InterfaceRpcClient<InterfaceType>.s_proxyGenerator.CreateInterfaceProxyWithoutTarget<InterfaceType>(new InterfaceRpcClient<InterfaceType>.InterceptedRpcClient(endpointTunnel));
		}
	}
}
