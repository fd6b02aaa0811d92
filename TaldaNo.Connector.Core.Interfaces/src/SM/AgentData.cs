/*
 * Holds one settable string, SMApiKey, with no logic or checks.
 */
namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class AgentData
    {
        public string SMApiKey { get; set; }
    }
}
