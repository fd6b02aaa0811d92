/*
 * Holds a machine name and a machine SID as strings and is marked Serializable. The parameterless
 * constructor leaves both null, and the other constructor stores both as passed, without checks.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    using System;

    [Serializable]
    public class SerializedProxy
    {
        public SerializedProxy()
        {

        }

        public SerializedProxy(string machineName, string machineSid)
        {
            this.MachineName = machineName;
            this.MachineSid = machineSid;
        }

        /// <summary>
        /// Machine Name
        /// </summary>
        public string MachineName { get; set; }

        /// <summary>
        /// MachineSid
        /// </summary>
        public string MachineSid { get; set; }
    }
}
