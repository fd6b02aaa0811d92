namespace TaldaNo.Connector.Rpc
{
    public interface IRpcController
    {
        /// <summary>
        /// Details about the current invocation held by the controller.
        /// </summary>
        RpcContext RpcContext
        {
            get;
        }
        /// <summary>
        /// This method is executed in the controller on the server side before the controller's actual method is invoked.  It allows the
        /// controller to authenticate/authorize access to  its methods and capture details about the invocation (as specified in the
        /// RpcContext class).
        /// </summary>
        void Authorize(RpcContext context);
        /// <summary>
        /// Runs on the server after the controller's method returns.
        /// </summary>
        void PostInvoke(RpcContext context);
        /// <summary>
        /// Runs on the server before the controller's method, after Authorize.
        /// </summary>
        void PreInvoke(RpcContext context);
    }
}
