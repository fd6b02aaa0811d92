/*
 * Serializable pair of public fields: a UInt32 ErrorCode and a PasswordExpiryDate.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class ValidateResult
    {
        public UInt32 ErrorCode;
        public DateTime PasswordExpiryDate;
    }
}
