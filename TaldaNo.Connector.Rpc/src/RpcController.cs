/*
 * Base for server-side RPC controllers: PreInvoke stores the call's context, PostInvoke does
 * nothing, and subclasses must implement Authorize.
 */
namespace TaldaNo.Connector.Rpc
{
	public abstract class RpcController : IRpcController
	{
		public virtual RpcContext RpcContext
		{
			get;
			protected set;
		}

		public virtual void PostInvoke(RpcContext context)
		{
		}

		public virtual void PreInvoke(RpcContext context)
		{
			RpcContext = context;
		}

		public abstract void Authorize(RpcContext context);
	}
}
