/*
 * Declares plain integer enums for directory lookup results, policy and OU management modes, group
 * lookup styles, object key kinds, object states and query row changes. Every member has an
 * explicit value, so the numbers stay fixed if members are reordered.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Success is 0, so a default-initialized value of this type reads as Success, not as an error.
    /// </summary>
    public enum GetDirectoryObjectErrorCode
    {
        Success = 0,
        GenericError = 1,
        ObjectNotFound = 2,
        ForeignObjectNotFound = 3,
        ForeignObjectWithoutSid = 4,
        NotYetLookedUp = 5
    }

    public enum GpMode
    {
        Unknown = 0,
        CloudGp = 1,
        AdGp = 2
    }

    public enum GroupsLookupMode
    {
        Unknown = 0,
        Legacy = 1,
        AllGroups = 2,
        GlobalAndUniversalSecurityGroups = 3,
        GlobalAndUniversalSecurityAndDirectGroups = 4,
        TokenGroups = 5
    }

    public enum ObjectKeyType
    {
        ObjectDn = 0,
        ObjectGuid = 1,
        ObjectSid = 2
    }

    /// <summary>
    /// Exist is 0, so an unset value of this type reads as Exist.
    /// </summary>
    public enum ObjectStates
    {
        Exist = 0,
        Created = 1,
        Modified = 2,
        NoAction = 3,
        DoesNotExist = 4,
        CNAllInUse = 5,
        Error = 6
    }

    public enum OuManagementMode
    {
        Unknown = 0,
        CloudOuManagement = 1,
        AdOuManagement = 2
    }

    public enum PagedADGroupMemberSearchErrorCode
    {
        Success = 0,
        GenericError = 1
    }

    public enum QueryDataRowStates
    {
        Added = 0,
        Changed = 1,
        Removed = 2
    }

    public enum RequestType
    {
        DEFAULT = 0
    }
}
