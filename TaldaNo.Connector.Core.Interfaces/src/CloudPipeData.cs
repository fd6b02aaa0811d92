/*
 * Serializable pairing of a pipe name with its DataEntity configuration.
 */
using System;
using TaldaNo.Connector.Core.Data;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class CloudPipeData
    {
        public string PipeName;
        public DataEntity PipeConfig;
    }
}
