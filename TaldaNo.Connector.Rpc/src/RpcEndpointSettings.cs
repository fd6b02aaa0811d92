/*
 * Declares an enum whose one member names an RPC endpoint setting.
 */
namespace TaldaNo.Connector.Rpc
{
	public enum RpcEndpointSettings
	{
		/// <summary>
		/// Being zero, this member is also the enum's default value.
		/// </summary>
		OperationTimeoutSeconds = 0
	}
}
