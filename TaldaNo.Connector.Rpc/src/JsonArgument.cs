/*
 * One call argument: the parameter name, its type name and its value serialized as JSON.
 */
using System;

namespace TaldaNo.Connector.Rpc
{
	[Serializable]
	public class JsonArgument
	{
		public string Json { get; set; }

		public string Name { get; set; }

		public string Type { get; set; }
	}
}
