/*
 * Serializable wrapper around one PasswordChangeErrorCode from the DirectoryServices namespace.
 */
using System;
using TaldaNo.Connector.Core.Interfaces.DirectoryServices;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class ChangePasswordResult
    {
        public PasswordChangeErrorCode ErrorCode;
    }
}
