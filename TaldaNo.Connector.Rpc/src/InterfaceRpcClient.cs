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
		internal class InterceptedRpcClient : IInterceptor
		{
			private readonly IRpcEndpoint m_endpoint;

			public InterceptedRpcClient(IRpcEndpoint endpoint)
			{
				this.m_endpoint = endpoint;
			}

			/// <summary>
			/// Identity comes from the WCF security context when running inside a service call,
			/// otherwise from the "call_ctx" thread dictionary.
			/// </summary>
			private static RpcInfo GetCallInfo(IInvocation invocation, string methodName)
			{
				int item;
				RpcInfo result = new RpcInfo
				{
					RpcClientVersion = 2,
					TypeFullName = TypeSystem.GetTypeName(invocation.Method.ReflectedType),
					MethodShortName = methodName,
					TxId = CommonAppenderHelper.GetTxId()
				};
				try
				{
					if (ServiceSecurityContext.Current == null)
					{
						Dictionary<string, string> dictionary = ThreadContext.Value<Dictionary<string, string>>("call_ctx", () => null as Dictionary<string, string>);
						if (dictionary != null)
						{
							result.WindowsIdentityName = dictionary.GetValueOrDefault("call_ctx_username");
							result.FromIP = dictionary.GetValueOrDefault("call_ctx_fromip");
							result.SID = dictionary.GetValueOrDefault("call_ctx_sid");
							result.UserDisplayName = dictionary.GetValueOrDefault("call_ctx_userdesc");
							result.UserDS = dictionary.GetValueOrDefault("call_ctx_dsname");
							result.HostName = dictionary.GetValueOrDefault("call_ctx_hostname");
							// A missing, null or non-numeric timeout leaves
							// OperationTimeoutSeconds at its default.
							if (dictionary.ContainsKey("call_ctx_optimeoutsec") && dictionary["call_ctx_optimeoutsec"] != null && int.TryParse(dictionary["call_ctx_optimeoutsec"], out item))
							{
								result.OperationTimeoutSeconds = item;
							}
						}
					}
					else if (ServiceSecurityContext.Current.WindowsIdentity.Name != null && ServiceSecurityContext.Current.WindowsIdentity.User != null)
					{
						SecurityIdentifier user = ServiceSecurityContext.Current.WindowsIdentity.User;
						// NetworkService and LocalSystem act on the network as the machine
						// account, so the name sent is DOMAIN\MACHINE$ and its translated SID.
						if (!user.IsWellKnown(WellKnownSidType.NetworkServiceSid) && !user.IsWellKnown(WellKnownSidType.LocalSystemSid))
						{
							result.WindowsIdentityName = ServiceSecurityContext.Current.WindowsIdentity.Name;
							result.WindowsIdentitySid = ServiceSecurityContext.Current.WindowsIdentity.User.ToString();
						}
						else
						{
							string domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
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
				return result;
			}

			/// <summary>
			/// Typed settings are tried first; on a serialization error it retries with default
			/// settings, and any other failure becomes an RpcResult carrying the exception.
			/// </summary>
			private static RpcResult GetRpcResult(string resultJson, string typeName, string methodName)
			{
				try
				{
					RpcResult result = JsonConvert.DeserializeObject<RpcResult>(resultJson, InterfaceRpcClient<InterfaceType>.s_serializerSettings);
					return result;
				}
				catch (JsonSerializationException)
				{
					RpcResult result = JsonConvert.DeserializeObject<RpcResult>(resultJson);
					return result;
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
				string text = invocation.Method.Name;
				List<JsonArgument> list = null;
				// Accumulates serialization time only; it is not read later in this method.
				long num = 0L;
				// Parameterless methods send a null argument list, which serializes as "null".
				if (invocation.Method.GetParameters().Length != 0)
				{
					long num2 = Timing.Now();
					list = new List<JsonArgument>();
					ParameterInfo[] parameters = invocation.Method.GetParameters();
					for (int i = 0; i < parameters.Length; i++)
					{
						list.Add(new JsonArgument
						{
							Name = parameters[i].Name,
							Type = TypeSystem.GetTypeName(parameters[i].ParameterType),
							Json = JsonConvert.SerializeObject(invocation.GetArgumentValue(i))
						});
					}
					num += Timing.Now() - num2;
				}
				RpcInfo rpcInfo = GetCallInfo(invocation, text);
				RpcResult result = new RpcResult();
				long num3 = Timing.Now();
				string callInfo = JsonConvert.SerializeObject(rpcInfo);
				string args = JsonConvert.SerializeObject(list);
				num += Timing.Now() - num3;
				result = InterfaceRpcClient<InterfaceType>.InterceptedRpcClient.GetRpcResult(m_endpoint.ExecuteJsonMethod(text, callInfo, args), invocation.Method.ReflectedType.FullName, text);
				// Runs before return handling, so a remote exception surfaces instead of a default
				// return value.
				result.ThrowIfNecessary(text);
				if (invocation.Method.ReturnType != typeof(void))
				{
					if (result.Result != null)
					{
						// Types are compared by name string; anything else, such as a JObject,
						// goes back to JSON text and is deserialized into the declared return
						// type.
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
						// A null result still sets ReturnValue to null, so a value-type return
						// method would fail on unboxing.
						invocation.ReturnValue = null;
					}
				}
			}
		}

		private static readonly ProxyGenerator s_proxyGenerator;

		private static readonly JsonSerializerSettings s_serializerSettings;

		/// <summary>
		/// One generator and one settings object per interface type, shared by all proxies of that
		/// type.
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
		/// Every call on the returned proxy is a remote call; there is no local target.
		/// </summary>
		public static InterfaceType GetClient(IRpcEndpoint endpointTunnel)
		{
			return InterfaceRpcClient<InterfaceType>.s_proxyGenerator.CreateInterfaceProxyWithoutTarget<InterfaceType>(new InterfaceRpcClient<InterfaceType>.InterceptedRpcClient(endpointTunnel));
		}
	}
}
