/*
 * Dispatches JSON-encoded remote calls to controller classes found by a plugin factory, and
 * returns each outcome as a serialized RpcResult envelope. ExecuteJsonMethod decodes the call info
 * and arguments, and stores an RpcContext in thread-local context. It then asks
 * GetControllerToCall for a controller instance and method, converts each argument to the
 * parameter's type, and runs InvokeRpcCall either inline or on a queued work item. Lookups are
 * kept in a lock-guarded static cache that maps a "type|method|count" or "method|count" key to
 * candidate (type, method) pairs. A new controller instance is created on every call, and any
 * exception becomes an RpcResult carrying a serialized exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using ZENMEZO.Core.Helpers.Log4net;
using TaldaNo.Connector.Core;
using TaldaNo.Connector.Core.Exceptions;
using log4net;
using Newtonsoft.Json;

namespace TaldaNo.Connector.Rpc
{
    public class RpcHostEndpointRegistrar : IRpcEndpoint
    {
        /// <summary>
        /// Key under which the current call's RpcContext is stored in Connector.Core.ThreadContext.
        /// </summary>
        private const string CREDENTIAL_OBJECT_KEY = "Connector.Core.Rpc.ContextCredentials";
        private static readonly RpcHostEndpointRegistrar s_instance = new RpcHostEndpointRegistrar();
        private static readonly PluginFactory<IRpcController> s_pluginFactory = new PluginFactory<IRpcController>();
        private static readonly object s_controllerTypeAndMethodInfoCacheLock = new object();
        /// <summary>
        /// Maps a lookup key to the (controller type, method) pairs found for it; it is read and
        /// written only while s_controllerTypeAndMethodInfoCacheLock is held.
        /// </summary>
        private static readonly Dictionary<string, List<Tuple<Type, MethodInfo>>> s_controllerTypeAndMethodInfoCache = new Dictionary<string, List<Tuple<Type, MethodInfo>>>();
        /// <summary>
        /// TypeNameHandling.All writes type names into the JSON, so clients using protocol version
        /// 2 or later can rebuild the concrete result type.
        /// </summary>
        private static readonly JsonSerializerSettings s_serializerSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

        public static IRpcEndpoint Endpoint
        {
            get { return s_instance; }
        }

        public static RpcContext RpcContext
        {
            // Returns null when no context has been stored for the current thread.
            get { return Connector.Core.ThreadContext.Value<RpcContext>(CREDENTIAL_OBJECT_KEY, () => null); }
            set { Connector.Core.ThreadContext.Set(CREDENTIAL_OBJECT_KEY, value); }
        }

        /// <summary>
        /// Records the pair under cacheKey, then resolves through the cache. GetControllerFromCache
        /// takes the same lock again, which C# lock allows on the same thread.
        /// </summary>
        private Tuple<IRpcController, MethodInfo> CreateControllerAndCacheResult(string cacheKey, Type controllerType, MethodInfo methodInfo, RpcInfo rpcInfo, List<JsonArgument> args)
        {
            lock (s_controllerTypeAndMethodInfoCacheLock)
            {
                if (!s_controllerTypeAndMethodInfoCache.ContainsKey(cacheKey))
                {
                    var t = new Tuple<Type, MethodInfo>(controllerType, methodInfo);
                    s_controllerTypeAndMethodInfoCache.Add(cacheKey, new List<Tuple<Type, MethodInfo>> { t });
                }
                else
                {
                    // An entry is added only if none already stored under this key matches the
                    // name and argument count. As a result, the pair returned below is the first
                    // matching cached entry, which may differ from the one passed in.
                    if (s_controllerTypeAndMethodInfoCache[cacheKey].FirstOrDefault(tp => DoesMethodMatch(tp.Item2, rpcInfo.MethodShortName, args)) == null)
                    {
                        var t = new Tuple<Type, MethodInfo>(controllerType, methodInfo);
                        s_controllerTypeAndMethodInfoCache[cacheKey].Add(t);
                    }
                }

                return GetControllerFromCache(cacheKey, rpcInfo, args);
            }
        }

        /// <summary>
        /// Matches on public visibility, exact name and parameter count only, never on parameter
        /// types. For example, overloads Bar(int) and Bar(string) both match "Bar" with one
        /// argument, and whichever is met first wins.
        /// </summary>
        private bool DoesMethodMatch(MethodInfo method, string methodName, List<JsonArgument> args)
        {
            // A null argument list counts as zero arguments, so it matches parameterless methods.
            int argCount = (args != null ? args.Count : 0);
            if (method.IsPublic &&
                method.Name == methodName &&
                method.GetParameters().Length == argCount)
            {
                return true;
            }
            return false;
        }

        private static object DoRpc(object target, MethodInfo method, object[] methodArgs)
        {
            try
            {
                return method.Invoke(target, methodArgs);
            }
            catch (Exception ex)
            {
                // Reflection wraps exceptions thrown by the target in TargetInvocationException;
                // the inner exception is rethrown so callers see the controller's own exception
                // type.
                if (ex is TargetInvocationException && ex.InnerException != null)
                {
                    ex.InnerException.PreserveStackTrace();
                    throw ex.InnerException;
                }
                throw;
            }
        }

        public string ExecuteJsonMethod(string methodName, string callInfoJson, string argumentJson)
        {
            return ExecuteJsonMethod(methodName, callInfoJson, argumentJson, (Action<RpcContext>)null);
        }

        public string ExecuteJsonMethod(string methodName, string callInfoJson, string argumentJson, Action<RpcContext> contextExtension)
        {
            string resultJson;

            try
            {
                // Cleared before the call and again in finally, so context values from an earlier
                // call on this thread never reach this one.
                Connector.Core.ThreadContext.Clear();
                CommonAppenderHelper.InitThreadInfo();
                long startTime = Timing.Now();
                RpcInfo callInfo = JsonConvert.DeserializeObject<RpcInfo>(callInfoJson);
                List<JsonArgument> actualArgs = JsonConvert.DeserializeObject<List<JsonArgument>>(argumentJson);
                int actualArgsLen = (actualArgs != null ? actualArgs.Count : 0);
                object[] args = null;

                // The method name passed as a parameter overrides any name carried in the
                // call-info JSON.
                callInfo.MethodShortName = methodName;

                if (!string.IsNullOrEmpty(callInfo.TxId))
                {
                    CommonAppenderHelper.SetTxId(callInfo.TxId);
                }

                RpcContext context = new RpcContext(callInfo, actualArgs);

                if (contextExtension != null)
                {
                    contextExtension(context);
                }

                // Stored before lookup and invocation so controller code and
                // ValidateAnonymousAvailability can read it through the static property.
                RpcContext = context;
                Tuple<IRpcController, MethodInfo> controllerAndMethodInfo = GetControllerToCall(callInfo, actualArgs);
                
                // GetControllerToCall returns a pair of nulls when nothing matched, which leads to
                // the not-found path rather than an exception.
                if (controllerAndMethodInfo.Item1 == null)
                {
                    resultJson = ProcessMethodNotFound(methodName, callInfoJson, argumentJson);
                }
                else
                {
                    IRpcController controller = controllerAndMethodInfo.Item1;
                    MethodInfo method = controllerAndMethodInfo.Item2;

                    if (actualArgsLen > 0)
                    {
                        ParameterInfo[] parameters = method.GetParameters();
                        args = new object[actualArgsLen];

                        // Each JSON argument is converted to the type named in its Type field.
                        // More arguments than parameters, or a named type not assignable to the
                        // parameter, throws and is returned as an exception result. If the type
                        // name does not resolve, the assignability check is skipped.
                        for (int ndx = 0; ndx < actualArgsLen; ndx++)
                        {
                            Type t = TypeSystem.GetType(actualArgs[ndx].Type);
                            if (ndx >= parameters.Length || (t != null && !parameters[ndx].ParameterType.IsAssignableFrom(t)))
                            {
                                throw new ArgumentException(string.Format("Argument {0} of type '{1}' does not match the parameters of method '{2}'", ndx, actualArgs[ndx].Type, method.Name));
                            }
                            args[ndx] = JsonConvert.DeserializeObject(actualArgs[ndx].Json, t);
                        }
                    }

                    context.MethodInfo = method;
                    var rpcCallBehaviorAttribute = Attribute.GetCustomAttribute(method, typeof(RpcCallBehaviorAttribute), false) as RpcCallBehaviorAttribute;
                    // The attribute's fire-and-forget setting counts only for void methods, but
                    // callInfo.FireAndForget alone forces queuing whatever the return type.
                    bool fireAndForget = (rpcCallBehaviorAttribute != null && rpcCallBehaviorAttribute.FireAndForget) && method.ReturnType == typeof(void);
                    object result = null;

                    if (fireAndForget || callInfo.FireAndForget)
                    {
                        // The response is built without waiting, so result stays null and the
                        // timing covers only dispatch. Exceptions from the queued call are caught
                        // and not reported to the caller.
                        Threading.QueueUserWorkItem(x =>
                        {
                            try
                            {
                                if(!string.IsNullOrEmpty(callInfo.TxId))
                                {
                                    CommonAppenderHelper.InitThreadInfo(callInfo.TxId);
                                }
                                // serializeResult is false, so InvokeRpcCall returns null; it
                                // still sets the RpcContext for the worker thread itself.
                                InvokeRpcCall(context, method, controller, args, false, rpcCallBehaviorAttribute);
                            }
                            catch(Exception)
                            {
                            }
                        });
                    }
                    else
                    {
                        result = InvokeRpcCall(context, method, controller, args, true, rpcCallBehaviorAttribute);
                    }

                    // Version 2 and later clients get the result object embedded with type names.
                    // Older clients get the result first serialized to a JSON string, which is
                    // then placed inside the envelope.
                    if (callInfo.RpcClientVersion >= 2)
                    {
                        resultJson = JsonConvert.SerializeObject(new RpcResult { Result = result, InvocationTime = (Timing.TicksToMicros(Timing.Now() - startTime)) }, s_serializerSettings);
                    }
                    else
                    {
                        resultJson = JsonConvert.SerializeObject(new RpcResult { Result = JsonConvert.SerializeObject(result), InvocationTime = (Timing.TicksToMicros(Timing.Now() - startTime)) });
                    }
                }
            }
            catch (Exception excep)
            {
                JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
                // Any failure in decoding, lookup, argument conversion, authorization or
                // invocation ends here, so the method returns a JSON envelope instead of throwing.
                resultJson = JsonConvert.SerializeObject(new RpcResult { Exception = new RpcHostSerializedException(excep) }, settings);
            }
            finally
            {
                Connector.Core.ThreadContext.Clear();
            }

            return resultJson;
        }
        
        /// <summary>
        /// Returns null when the key is absent or no cached pair matches. Otherwise it builds a
        /// fresh controller with Activator.CreateInstance, which needs a parameterless constructor.
        /// If the type does not implement IRpcController, the "as" cast leaves the controller null.
        /// </summary>
        private Tuple<IRpcController, MethodInfo> GetControllerFromCache(string cacheKey, RpcInfo rpcInfo, List<JsonArgument> args)
        {
            lock (s_controllerTypeAndMethodInfoCacheLock)
            {
                if (s_controllerTypeAndMethodInfoCache.ContainsKey(cacheKey))
                {
                    var t = s_controllerTypeAndMethodInfoCache[cacheKey].FirstOrDefault(tp => DoesMethodMatch(tp.Item2, rpcInfo.MethodShortName, args));
                    if (t != null)
                    {
                        return new Tuple<IRpcController, MethodInfo>((Activator.CreateInstance(t.Item1) as IRpcController), t.Item2);
                    }
                    return null;
                }

                return null;
            }
        }

        private Tuple<IRpcController, MethodInfo> GetControllerToCall(RpcInfo rpcInfo, List<JsonArgument> args)
        {
            int methodParamCount = (args == null ? 0 : args.Count);
            // Example: TypeFullName "IFoo", method "Bar" and two arguments give "IFoo|Bar|2"; a
            // blank TypeFullName gives "Bar|2".
            string cacheKey = string.IsNullOrWhiteSpace(rpcInfo.TypeFullName)
                ? $"{rpcInfo.MethodShortName}|{methodParamCount}"
                : $"{rpcInfo.TypeFullName}|{rpcInfo.MethodShortName}|{methodParamCount}";
            Tuple<IRpcController, MethodInfo> objInfo;

            if (!string.IsNullOrEmpty(rpcInfo.TypeFullName))
            {
                objInfo = GetControllerFromCache(cacheKey, rpcInfo, args);
                if (objInfo != null)
                {
                    return objInfo;
                }
            }

            if (!string.IsNullOrEmpty(rpcInfo.TypeFullName))
            {
                // The named type is treated as an interface; the first plugin type implementing it
                // that has a matching method is cached and returned.
                Type type = TypeSystem.GetType(rpcInfo.TypeFullName);
                if (type != null)
                {
                    foreach (Type t in s_pluginFactory.CachedTypes)
                    {
                        if (t.GetInterfaces().Contains(type))
                        {
                            foreach (MethodInfo method in t.GetMethods())
                            {
                                if (DoesMethodMatch(method, rpcInfo.MethodShortName, args))
                                {
                                    objInfo = CreateControllerAndCacheResult(cacheKey, t, method, rpcInfo, args);
                                    if (objInfo != null)
                                    {
                                        return objInfo;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no type was named, the named type did not resolve, or no implementer
            // matched. From here the search uses the type-free key across all plugin types.
            cacheKey = $"{rpcInfo.MethodShortName}|{methodParamCount}";
            objInfo = GetControllerFromCache(cacheKey, rpcInfo, args);
            if (objInfo != null)
            {
                return objInfo;
            }

            foreach (Type t in s_pluginFactory.CachedTypes)
            {
                MethodInfo[] methods = t.GetMethods();
                for (int x = 0; x < methods.Length; x++)
                {
                    MethodInfo method = methods[x];
                    // When TypeSystem.Equals treats the reflected type's assembly-qualified name
                    // as equal to TypeFullName, the controller is created directly without
                    // caching. Every other match goes through the cache.
                    if (!TypeSystem.Equals(method.ReflectedType.AssemblyQualifiedName, rpcInfo.TypeFullName))
                    {
                        if (DoesMethodMatch(method, rpcInfo.MethodShortName, args))
                        {
                            objInfo = CreateControllerAndCacheResult(cacheKey, t, method, rpcInfo, args);
                            if (objInfo != null)
                            {
                                return objInfo;
                            }
                        }
                    }
                    else if (DoesMethodMatch(method, rpcInfo.MethodShortName, args))
                    {
                        IRpcController newObj = (Activator.CreateInstance(t) as IRpcController);
                        return new Tuple<IRpcController, MethodInfo>(newObj, method);
                    }
                }
            }
            // Signals not-found to ExecuteJsonMethod without throwing.
            return new Tuple<IRpcController, MethodInfo>(null, null);
        }

        private static string GetNotFoundRpcResult()
        {
            return JsonConvert.SerializeObject(new RpcResult { RpcError = RpcResult.RpcLayerError.RemoteProcedureNotFound });
        }
        
        /// <summary>
        /// The order is fixed: PreInvoke, the credential check, Authorize, then the method itself.
        /// PostInvoke runs in finally, so it also runs when any earlier step throws. The exception
        /// is logged at debug level and rethrown unchanged.
        /// </summary>
        private object InvokeRpcCall(RpcContext context, MethodInfo method, IRpcController controller, object[] actualArgs, bool serializeResult, RpcCallBehaviorAttribute callBehavior)
        {
            try
            {
                // Set again here because, on the fire-and-forget path, this runs on a different
                // thread from the one ExecuteJsonMethod set.
                RpcContext = context;
                try
                {
                    controller.PreInvoke(context);

                    ValidateAnonymousAvailability(callBehavior);
                    
                    controller.Authorize(context);
                    
                    context.Result = DoRpc(controller, method, actualArgs);
                }
                finally
                {
                    controller.PostInvoke(context);
                }

                if (!serializeResult)
                {
                    return null;
                }
                
                return context.Result;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("RpcHostEndpointRegistrar").DebugFormat("RPC exception being returned to caller for IFace: {0} Method: {1} => {2}", context.CallInfo.TypeFullName, context.CallInfo.MethodShortName, ex);
                throw;
            }
        }

        private static string ProcessMethodNotFound(string methodName, string callInfoJson, string argumentJson)
        {
            string resultJson = null;
            // Without a callback, or when the callback returns false, the standard
            // RemoteProcedureNotFound result is returned. When it returns true, its resultJson is
            // sent as is.
            if (RemoteMethodNotFoundCallback == null)
            {
                return GetNotFoundRpcResult();
            }

            if (RemoteMethodNotFoundCallback(methodName, callInfoJson, argumentJson, out resultJson)) return resultJson;

            return GetNotFoundRpcResult();
        }

        public delegate bool MethodNotFoundCallback(string methodName, string callInfoJson, string argumentJson, out string resultJson);

        /// <summary>
        /// Public static hook that lets the host answer calls that no controller matched.
        /// </summary>
        public static MethodNotFoundCallback RemoteMethodNotFoundCallback;

        /// <summary>
        /// Unless the method's attribute sets AllowAnonymous, the caller must have a username or at
        /// least one certificate. Otherwise RpcClientCredentialValidationException is thrown before
        /// Authorize runs.
        /// </summary>
        private void ValidateAnonymousAvailability(RpcCallBehaviorAttribute callBehavior)
        {
            var allowAnonymous = false;
            if (callBehavior != null)
            {
                allowAnonymous = callBehavior.AllowAnonymous;
            }

            // Read from the thread context rather than passed in; InvokeRpcCall sets it just
            // before this runs.
            var context = RpcContext;

            if (!allowAnonymous)
            {
                if (context.Username == null)
                {
                    if (context.Certificates == null
                        || context.Certificates.Count <= 0)
                    {
                        throw new RpcClientCredentialValidationException("No client credentials supplied");
                    }
                }
            }
        }
    }
}
