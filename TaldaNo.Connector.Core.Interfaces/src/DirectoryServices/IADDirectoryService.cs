using System.Collections.Generic;
using TaldaNo.Connector.Core.Data;

namespace TaldaNo.Connector.Core.Interfaces.DirectoryServices
{
    /// <summary>
    /// Backed by uint because some members (AccessDenied, NewPasswordNotComplex) are above
    /// int.MaxValue and would not fit an int-based enum. Several summaries repeat the same text, so
    /// tell members apart by name and value, not by summary.
    /// </summary>
    public enum PasswordChangeErrorCode : uint
    {
        /// <summary>
        /// Success
        /// </summary>
        OK = 0x0,
        /// <summary>
        /// Insufficient password complexity
        /// </summary>
        NewSameAsOld = 0x00000001,
        /// <summary>
        /// Insufficient password complexity
        /// </summary>
        SameAsOneofLastN = 0x00000002,
        /// <summary>
        /// Passsword change disallowed
        /// </summary>
        NotAllowed = 0x00000003,
        /// <summary>
        /// Passsword change disallowed
        /// </summary>
        AdminLogonError = 0x00000004,
        /// <summary>
        ///  Change password not allowed on this account
        /// </summary>
        NotEnabled = 0x00000005,
        /// <summary>
        /// This member has no summary. Like the others, its value is fixed and must stay unchanged.
        /// </summary>
        NoSuchUser = 0x00000006,
        /// <summary>
        /// Change password not allowed on this account
        /// </summary>
        OtherError = 0x00000028,
        /// <summary>
        /// Incorrect old password specified
        /// </summary>
        OldPasswordWrong = 0x0000052E,
        /// <summary>
        /// Change password not allowed on this account
        /// </summary>
        AccessDenied = 0x80070005,
        /// <summary>
        /// Insufficient password complexity
        /// </summary>
        NewPasswordNotComplex = 0x800708C5
    }

    /// <summary>
    /// Unknown is 0, so an uninitialised or defaulted value of this type reads as Unknown, not as a
    /// success.
    /// </summary>
    public enum UnlockAcocuntErrorCode : uint
    {
        /// <summary>
        ///  Failed to unlock account
        /// </summary>
        Unknown = 0x00000000,
        /// <summary>
        ///  Failed to unlock account
        /// </summary>
        OtherFailure = 0x00000001,
        /// <summary>
        ///  You do not have permissions to perform this operation.  Contact your administrator.
        /// </summary>
        Unauthorized = 0x00000002,

        /// <summary>
        ///  The username was incorrect.  Please retry.
        /// </summary>
        NoSuchUser = 0x00000003,

        /// <summary>
        ///  The administrator's username was incorrect. Please retry.
        /// </summary>
        NoSuchAdmin = 0x00000004,

        /// <summary>
        /// The administrator's password is incorrect. Please retry.
        /// </summary>
        InvalidAdminPassword = 0x00000005,
    }

    /// <summary>
    /// Result fields for the SelfServiceUnlock method call.
    /// </summary>
    public enum SelfServiceUnlockResultFields
    {
        /// <summary>
        /// Result field index for success flag in the CommandResult.DataResult DataRow.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Result field index for error code in the CommandResult.DataResult DataRow.
        /// </summary>
        ErrorCode = 1,
        /// <summary>
        /// Result field index for error message in the CommandResult.DataResult DataRow.
        /// </summary>
        ErrorMessage = 2,
        /// <summary>
        /// Result field index for exception in the CommandResult.DataResult DataRow.
        /// </summary>
        Exception = 3
    }
}

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Directory operations contract. The numbered variants (v2, V2, V3) sit beside the originals
    /// with different parameter lists. Changing an existing signature changes the contract for
    /// every implementer and caller.
    /// </summary>
    public interface IADDirectoryService
    {   
        bool AddMember(string groupDn, string memberDn);
        /// <summary>
        /// requestInfo defaults to null, so callers may leave it out.
        /// </summary>
        SerializedDirectoryEntry AuthenticateUser(string username, string password, string requestInfo = null);
        Dictionary<string, bool> CanEditProperties(string uuid, List<string> properties);
        /// <summary>
        /// Unlike CanEditProperties, this variant takes explicit credentials for the check.
        /// </summary>
        Dictionary<string, bool> CanEditPropertiesv2(string uuid, List<string> properties, string username, string password);
        bool ClearUserCache();
        /// <summary>
        /// Pairs with PagedGroupMemberSearch and takes the same argument object, so the search it
        /// ends is the one described by those arguments.
        /// </summary>
        void ClosePagedGroupMemberSearch(PagedADGroupMemberSearch searchArguments);
        /// <summary>
        /// Pairs with PagedSearch in the same way as the group-member close above.
        /// </summary>
        void ClosePagedSearch(PagedActiveDirectorySearch searchArguments);
        SerializedDirectoryEntry CreateGroup(string groupname);
        SerializedDirectoryEntry CreateUser(string username, string password);
        CreateUpdateADObjectResult CreateUpdateADObject(CreateUpdateADObjectRequest request);
        GetDirectoryObjectsResult GetDirectoryObjects(GetDirectoryObjectsParam objectQuery);
        SerializedDirectoryEntry GetEntity(string uuid);
        SerializedDirectoryEntry GetGroup(string groupname);
        SerializedDirectoryEntry GetObjectByPath(string path);
        SerializedDirectoryEntry GetUser(string username);
        SerializedDirectoryEntry GetUserObject(string username);
        void NotifyEnvironment();
        PagedADGroupMemberSearchResult PagedGroupMemberSearch(PagedADGroupMemberSearch searchArguments);
        PagedActiveDirectorySearchResult PagedSearch(PagedActiveDirectorySearch searchArguments);
        bool QuickAuthenticate(string user, string password);
        bool QuickValidate(string user);
        ValidateResult QuickValidateV2(string username);
        /// <summary>
        /// Takes a descriptor instead of a plain username, as in the other V2/V3 lookups.
        /// </summary>
        ValidateResult QuickValidateV3(ADUserDescriptor userDescriptorValues);
        VerifyResult QuickVerifyUser(string username, string password);
        VerifyResult QuickVerifyUserV2(ADUserDescriptor userDescriptorValues, string password);
        bool RemoveMember(string groupDn, string memberDn);
        bool ResetUserPassword(string username, string oldPassword, string newPassword);
        ChangePasswordResult ResetUserPasswordV2(string username, string oldPassword, string newPassword);
        /// <summary>
        /// Unlike V2, this takes admin credentials instead of the user's old password.
        /// </summary>
        ChangePasswordResult ResetUserPasswordV3(string username, string password, string adminUsername, string adminPassword);
        /// <summary>
        /// Returns a DataEntity. SelfServiceUnlockResultFields names the column positions of one
        /// result row.
        /// </summary>
        DataEntity UnlockAccount(string username, string adminUsername, string adminPassword);
        SerializedDirectoryEntry UpdateObject(string uuid, Dictionary<string, List<string>> properties);
        SerializedDirectoryEntry UpdateObjectv2(string uuid, Dictionary<string, List<string>> properties, string username, string password);
        /// <summary>
        /// Same parameter list as UpdateObjectv2. The two are told apart only by name.
        /// </summary>
        SerializedDirectoryEntry UpdateObjectv3(string uuid, Dictionary<string, List<string>> properties, string username, string password);
        /// <summary>
        /// newValue is an int, written as a whole value rather than as individual flags.
        /// </summary>
        SerializedDirectoryEntry UpdateUserAccountControl(string uuid, int newValue);
        bool UserInGroup(string username, string groupname);
        bool UserInGroupV2(ADUserDescriptor userdesc, GroupDescriptor group);
        bool ValidateUser(string user, string password, bool cacheCreds, bool checkAlternateIds);
        /// <summary>
        /// requestType defaults to RequestType.DEFAULT, which is currently the only member of that
        /// enum.
        /// </summary>
        VerifyResult VerifyUser(string username, string password, RequestType requestType = RequestType.DEFAULT);
        VerifyResult VerifyUserV2(ADUserDescriptor userDescriptorValues, string password, RequestType requestType = RequestType.DEFAULT);

        #region AD Provisioning Methods

        /// <summary>
        /// Gets the AD prov log.
        /// </summary>
        /// <param name="Jobid">The jobid.</param>
        /// <param name="UpdateReportTag">The update report tag.</param>
        /// <returns></returns>
        string GetAdProvLog(string Jobid, string UpdateReportTag);

        /// <summary>
        /// Deletes the ad prov log.
        /// </summary>
        /// <param name="Jobid">The jobid.</param>
        /// <param name="UpdateReportTag">The update report tag.</param>
        void DeleteAdProvLog(string Jobid, string UpdateReportTag);
        #endregion
    }
}
