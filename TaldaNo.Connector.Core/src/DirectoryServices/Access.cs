/*
 * Directory access rights as bit flags, one bit per right from bit 0 upward. FullControl takes the
 * sign bit, so its int value is negative and needs unchecked.
 */
using System;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    [Flags]
    public enum Access : int
    {
        FullControl = unchecked((int)0x80000000),
        None = 0,
        WriteProperty = 0x00000001,
        ReadProperty = 0x00000002,
        ValidatedWrite = 0x00000004,
        ResetPassword = 0x00000008,
        ChangePassword = 0x00000010,
        SendAs = 0x00000020,
        ReceiveAs = 0x00000040,
        CreateChild = 0x00000080,
        Delete = 0x00000100,
        DeleteChild = 0x00000200,
        DeleteTree = 0x00000400,
        ModifyPermission = 0x00000800,
    }
}
