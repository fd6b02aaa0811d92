/*
 * Serializable authentication outcome: a result code plus a list of proxy ids.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class AuthenticationResult
    {
        public enum ResultCode
        {
            /// <summary>
            /// This is the zero value, so a new instance reports UnknownError until Code is set.
            /// </summary>
            UnknownError = 0,
            Success = 1,
            RequestError = 2,
            AccessDenied = 3
        }

        public ResultCode Code { get; set; }

        public List<string> ProxyIds { get; set; }
    }
}
