/*
 * Serializable per-key error: a GetDirectoryObjectErrorCode plus detail text.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class GetDirectoryObjectErrorInfo
    {
        public GetDirectoryObjectErrorCode ErrorCode;
        public string ErrorDetails;
    }
}
