using System.Collections.Generic;
using TaldaNo.Connector.Core.Interfaces.O365;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Public interface for Office 365 Applications Provisioning 
    /// </summary>
    public interface IO365AppProv
    {
        /// <summary>
        /// Validates the O365 cred by logging in to the Office 365 target Tenant or account.
        /// </summary>
        /// <param name="authRequest">The O365 tenant information and credentials</param>
        /// <returns>
        /// AuthResult that will indicate if credentials are valid or not
        /// </returns>
        AuthResult Validateo365Cred(AuthRequest authRequest);

        /// <summary>
        /// Gets list of domains in Office 365 target Tenant or account.
        /// </summary>
        /// <param name="authRequest">The O365 tenant information and credentials</param>
        /// <returns>
        /// O365Domain List of Domains in the Tenant or Account
        /// </returns>
        List<O365Domain> GetOffice365Domains(AuthRequest authRequest);

        /// <summary>
        /// gets a list of license plans in Office 365 target Tenant or account.
        /// </summary>
        /// <param name="authRequest">The O365 tenant information and credentials</param>
        /// <returns>
        /// O365LicencePlans List of License Plans in the Tenant or Account
        /// </returns>
        List<O365LicencePlans> GetO365LicencePlans(AuthRequest authRequest);

        /// <summary>
        /// Gets a specific federation settings for a domain in Office 365 target Tenant or account.
        /// </summary>
        /// <param name="authRequest">The O365 tenant information and credentials</param>
        /// <param name="O365Domain">The Domain to get the setting for</param>
        /// <returns>O365DomainFedSettings Object containing the Domain Federation Settings</returns>
        O365DomainFedSettings GetO365DomainInfo(AuthRequest authRequest, string O365Domain);
        

        /// <summary>
        /// Federates the O365 domain in Office 365 target Tenant or Account.
        /// </summary>
        /// <param name="authRequest">The o365 authRequest.</param>
        /// <param name="O365Domain">The O365 domain.</param>
        /// <param name="o365DomainFedSettings">The o365 domain fed settings.</param>
        /// <returns>O365Domain Object containing new o365 DomainSettings</returns>
        O365Domain FederateO365Domain(AuthRequest authRequest, string O365Domain, O365DomainFedSettings o365DomainFedSettings);

        /// <summary>
        /// takes the ownership and federates the Domain in Office 365 target Tenant or Account.
        /// </summary>
        /// <param name="authRequest">The o365 authRequest.</param>
        /// <param name="O365Domain">The O365 domain.</param>
        /// <param name="o365DomainFedSettings">The o365 domain fed settings.</param>
        /// <returns>O365Domain Object containing new o365 DomainSettings</returns>
        O365Domain TakeOwnerFederateO365Domain(AuthRequest authRequest, string O365Domain, O365DomainFedSettings o365DomainFedSettings);

        /// <summary>
        /// UnFederates the Domain in Office 365 target Tenant or Account.
        /// </summary>
        /// <param name="authRequest">The O365 tenant information and credentials</param>
        /// <param name="O365Domain">The domain to UnFederate.</param>
        /// <returns>O365Domain Object containing new o365 DomainSettings</returns>
        O365Domain UnFederateO365Domain(AuthRequest authRequest, string O365Domain);


        /// <summary>
        /// Gets the Msol User by UPN.
        /// </summary>
        /// <param name="authRequest">The o365 authRequest.</param>
        /// <param name="UPN">User Principal Name or Immutable ID to get target Msol User</param>
        /// <returns>MsolUser Object</returns>
        MsolUser GetMsolUser(AuthRequest authRequest, string UPN);

        /// <summary>
        /// Provisions all User attributes and Permissions
        /// </summary>
        /// <param name="authRequest">The o365 authRequest.</param>
        /// <param name="o365SyncAttributes">The o365 sync attributes.</param>
        /// <returns>MsolUser Object</returns>
        MsolUser SyncMsolUser(AuthRequest authRequest, O365SyncAttributes o365SyncAttributes);

        /// <summary>
        /// Provisions attributes and permissions
        /// </summary>
        /// <param name="authRequest">The authentication request.</param>
        /// <param name="o365SyncAttributes">The o365 sync attributes.</param>
        /// <param name="UserRemoved">The UserRemoved.</param>
        /// <param name="RetainUserAccountOnRoleMemberChange">The RetainUserAccountOnRoleMemberChange.</param>
        /// <param name="HandleSamePrincipalName">SamePrincipalName</param>
        /// <returns>MsolUser Object</returns>
        MsolUser SyncMsolUserV2(AuthRequest authRequest, O365SyncAttributes o365SyncAttributes, bool UserRemoved, bool RetainUserAccountOnRoleMemberChange, string HandleSamePrincipalName, int UserDeprovisioning);

        /// <summary>
        /// Syncs the MSOL user license.
        /// </summary>
        /// <param name="authRequest">The authentication request.</param>
        /// <param name="DisabledPlans">The o365 sync attributes.</param>
        /// <param name="UserPrincipalName">The user principal name.</param>
        /// <param name="IsLiveMode">The is live mode.</param>
        /// <param name="UsageLocation">The usage location.</param>
        /// <returns>A String</returns>
        string SyncMsolUserLicense(AuthRequest authRequest, KeyValuePair<string, string> DisabledPlans, string UserPrincipalName, bool IsLiveMode, string UsageLocation);

        /// <summary>
        /// Deletes the MSOL user.
        /// </summary>
        /// <param name="authRequest">The authentication request.</param>
        /// <param name="UserPrincipalName">The user principal name.</param>
        /// <param name="IsLiveMode">The is live mode.</param>
        /// <returns></returns> 
        string RemoveMsolUser(AuthRequest authRequest, string UserPrincipalName, bool IsLiveMode);

        /// <summary>
        /// Removes a single license by AccountSkuId.
        /// </summary>
        string RemoveMsolUserLicense(AuthRequest authRequest, string AccountSkuId, string UserPrincipalName, bool IsLiveMode, string UsageLocation);

        /// <summary>
        /// Takes an array of AccountSkuIds, for removing several licenses in one call.
        /// </summary>
        string RemoveUnwantedUserLics(AuthRequest authRequest, string[] AccountSkuIds, string UserPrincipalName, bool IsLiveMode, string UsageLocation);

        /// <summary>
        /// Syncs the MSOL user photo.
        /// </summary>
        /// <param name="authRequest">The authentication request.</param>
        /// <param name="o365SyncAttributes">The o365 sync attributes.</param>
        /// <returns>A String</returns>
        string SyncMsolUserPhoto(AuthRequest authRequest, O365SyncAttributes o365SyncAttributes);

        #region O365 Webcrawler controls

        /// <summary>
        /// Revokes the user session.
        /// </summary>
        /// <param name="authRequest">The authentication request.</param>
        /// <param name="UPN">The upn.</param>
        /// <returns></returns>
        string RevokeUserSession(AuthRequest authRequest, string UPN);

        #endregion


    }
}
