/*
 * Base result for authorized actions that pairs a result code with a message. AddOnResult,
 * CloudStatusResult and EncryptActionResult extend it.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class AuthorizedActionResult
    {
        public enum ResultCode
        {
            /// <summary>
            /// Success is 0, so the parameterless constructor leaves Code at Success, unlike
            /// AuthenticationResult, where 0 means UnknownError.
            /// </summary>
            Success = 0,

            ActionFailed = 1,

            AccessDenied = 2,

            UnknownFailure = 3,

            UnknownCustomerId = 4,
            CommunicationFailure = 5,
            OperationTimeout = 6,


        }

        public ResultCode Code { get; set; }

        public string Message { get; set; }

        public AuthorizedActionResult()
        { }

        public AuthorizedActionResult(ResultCode code, string message)
        {
            Code = code;
            Message = message;
        }
    }
}
