/*
 * Holds one user's directory attributes as a flat set of get/set properties with no constructor
 * and no logic. Every reference property starts null, every bool starts false and SyncOperation
 * starts 0. Text-like values are typed string, while many others are typed object and carry
 * whatever runtime value the filling code chose. The only collection, ChangedProperties, is the
 * reason for the System.Collections.Generic import.
 */
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces.O365
{
    /// <summary>
    /// Nothing validates the properties or links them to one another, so any mix of values,
    /// including all null, can be built and passed on; readers must check each value they rely on.
    /// </summary>
    public class O365SyncAttributes
    {
        public string ApplicationUserId { get; set; }
        /// <summary>
        /// This is a non-nullable bool, so an instance whose producer never set it reads false, the
        /// same as an account explicitly marked disabled.
        /// </summary>
        public bool AccountEnabled { get; set; }
        public string City { get; set; }
        /// <summary>
        /// Object-typed properties accept any runtime value, such as a string, an array or null.
        /// Readers must test the actual type before casting, because a wrong cast throws
        /// InvalidCastException.
        /// </summary>
        public object CloudMSExchArchiveStatus { get; set; }
        /// <summary>
        /// This is kept apart from MSExchDelegateListLink further down. No code here copies one
        /// into the other, so each must be set on its own.
        /// </summary>
        public object CloudMSExchDelegateListLink { get; set; }
        public object CloudMSExchBlockedSendersHash { get; set; }
        public object CloudMSExchRecipientDisplayType { get; set; }
        public object CloudMSExchSafeRecipientsHash { get; set; }
        public object CloudMSExchSafeSendersHash { get; set; }
        public object CloudMSExchTeamMailboxExpiration { get; set; }
        public object CloudMSExchTeamMailboxOwners { get; set; }
        public object CloudMSExchTeamMailboxSharePointUrl { get; set; }
        public object CloudMSExchUCVoiceMailSettings { get; set; }
        public object CloudMSExchUserHoldPolicies { get; set; }
        public string Company { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// CountryCode and CountryLetterCode are independent strings; nothing here checks that they
        /// agree with each other or with Country.
        /// </summary>
        public string CountryCode { get; set; }
        public string CountryLetterCode { get; set; }
        public string Department { get; set; }
        public string FacsimileTelephoneNumber { get; set; }
        public string GivenName { get; set; }
        public string HomePhone { get; set; }
        public string Initials { get; set; }
        public string InternetEncoding { get; set; }
        public string IPPhone { get; set; }
        public object LastPasswordChangeTimestamp { get; set; }
        public string Manager { get; set; }
        public string MiddleName { get; set; }
        public string Mobile { get; set; }
        public object MSExchArchiveGuid { get; set; }
        public object MSExchArchiveName { get; set; }
        public object MSExchAssistantName { get; set; }
        public object MSExchAuditAdmin { get; set; }
        public object MSExchAuditDelegate { get; set; }
        public object MSExchAuditDelegateAdmin { get; set; }
        public object MSExchAuditOwner { get; set; }
        public object MSExchBlockedSendersHash { get; set; }
        public object MSExchBypassAudit { get; set; }
        public object MSExchDelegateListLink { get; set; }
        public object MSExchElcExpirySuspensionEnd { get; set; }
        public object MSExchElcExpirySuspensionStart { get; set; }
        public object MSExchElcMailboxFlags { get; set; }
        public object MSExchExtensionCustomAttribute1 { get; set; }
        public object MSExchExtensionCustomAttribute2 { get; set; }
        public object MSExchExtensionCustomAttribute3 { get; set; }
        public object MSExchExtensionCustomAttribute4 { get; set; }
        public object MSExchExtensionCustomAttribute5 { get; set; }
        public object MSExchImmutableId { get; set; }
        public object MSExchMailboxAuditEnable { get; set; }
        public object MSExchMailboxAuditLogAgeLimit { get; set; }
        public object MSExchMailboxGuid { get; set; }
        public object MSExchRemoteRecipientType { get; set; }
        public object MSExchResourceCapacity { get; set; }
        public object MSExchResourceDisplay { get; set; }
        public object MSExchResourceMetadata { get; set; }
        public object MSExchResourceSearchProperties { get; set; }
        public object MSExchSafeRecipientsHash { get; set; }
        public object MSExchSafeSendersHash { get; set; }
        public object MSExchTeamMailboxExpiration { get; set; }
        public object MSExchTeamMailboxOwners { get; set; }
        public object MSExchTeamMailboxSharePointLinkedBy { get; set; }
        public object MSExchTeamMailboxSharePointUrl { get; set; }
        public object MSExchUserHoldPolicies { get; set; }
        public object MSRtcSipApplicationOptions { get; set; }
        public object MSRtcSipDeploymentLocator { get; set; }
        public object MSRtcSipLine { get; set; }
        public object MSRtcSipOptionFlags { get; set; }
        public object MSRtcSipOwnerUrn { get; set; }
        public object MSRtcSipPrimaryUserAddress { get; set; }
        public object MSRtcSipUserEnabled { get; set; }
        public string OnPremiseSecurityIdentifier { get; set; }
        public string OtherFacsimileTelephoneNumber { get; set; }
        public string OtherHomePhone { get; set; }
        public string OtherIPPhone { get; set; }
        public string OtherMobile { get; set; }
        public string OtherPager { get; set; }
        public string OtherTelephone { get; set; }
        public string Pager { get; set; }
        public string PhysicalDeliveryOfficeName { get; set; }
        public string PostalCode { get; set; }
        public string PostOfficeBox { get; set; }
        public string PreferredLanguage { get; set; }
        public string State { get; set; }
        public string StreetAddress { get; set; }
        public string Surname { get; set; }
        public string TargetAddress { get; set; }
        public string TelephoneAssistant { get; set; }
        public string TelephoneNumber { get; set; }
        /// <summary>
        /// This is held as a string rather than bytes, so any binary content must be turned into
        /// text by the code that fills it and turned back by the code that reads it.
        /// </summary>
        public string ThumbnailPhoto { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string UsageLocation { get; set; }
        public object UserCertificate { get; set; }
        /// <summary>
        /// UserPrincipalName and UserPrincipalNameOrig are separate properties; assigning one
        /// leaves the other unchanged.
        /// </summary>
        public string UserPrincipalName { get; set; }
        public string UserPrincipalNameOrig { get; set; }
        public object UserSMIMECertificate { get; set; }
        public string WwwHomepage { get; set; }
        public string Alias { get; set; }
        public string Assistant { get; set; }
        public object AuthOrig { get; set; }
        public object CloudAnchor { get; set; }
        public object CloudLegacyExchangeDN { get; set; }
        public object CloudPublicDelegates { get; set; }
        public string CommonName { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public object DLMemRejectPerms { get; set; }
        public object DLMemSubmitPerms { get; set; }
        /// <summary>
        /// ExtensionAttribute1 to 15 are declared in text order (1, 10 to 15, then 2 to 9); each is
        /// read by its own name, so the order has no effect inside this class.
        /// </summary>
        public object ExtensionAttribute1 { get; set; }
        public object ExtensionAttribute10 { get; set; }
        public object ExtensionAttribute11 { get; set; }
        public object ExtensionAttribute12 { get; set; }
        public object ExtensionAttribute13 { get; set; }
        public object ExtensionAttribute14 { get; set; }
        public object ExtensionAttribute15 { get; set; }
        public object ExtensionAttribute2 { get; set; }
        public object ExtensionAttribute3 { get; set; }
        public object ExtensionAttribute4 { get; set; }
        public object ExtensionAttribute5 { get; set; }
        public object ExtensionAttribute6 { get; set; }
        public object ExtensionAttribute7 { get; set; }
        public object ExtensionAttribute8 { get; set; }
        public object ExtensionAttribute9 { get; set; }
        public object Info { get; set; }
        /// <summary>
        /// This defaults to false, and nothing in this class consults it when ChangedProperties is
        /// set or read.
        /// </summary>
        public bool IsTrackingChanges { get; set; }
        public object LegacyExchangeDN { get; set; }
        public string Mail { get; set; }
        public object MSExchBypassModerationFromDLMembersLink { get; set; }
        public object MSExchBypassModerationLink { get; set; }
        public object MSExchEnableModeration { get; set; }
        /// <summary>
        /// Unlike its object-typed neighbours, this is a plain bool, so it can never be null and an
        /// unset value reads false.
        /// </summary>
        public bool MSExchHideFromAddressLists { get; set; }
        public object MSExchLitigationHoldDate { get; set; }
        public object MSExchLitigationHoldOwner { get; set; }
        public object MSExchModeratedByLink { get; set; }
        public object MSExchModerationFlags { get; set; }
        public object MSExchRecipientDisplayType { get; set; }
        public object MSExchRecipientTypeDetails { get; set; }
        public object MSExchRequireAuthToSendTo { get; set; }
        public object MSExchRetentionComment { get; set; }
        public object MSExchRetentionUrl { get; set; }
        public object MSExchSenderHintTranslations { get; set; }
        /// <summary>
        /// Typed object, so the code that sets it decides whether it holds one value or a
        /// collection; readers must check the runtime type.
        /// </summary>
        public object ProxyAddresses { get; set; }
        public object PublicDelegates { get; set; }
        public string SourceAnchor { get; set; }
        /// <summary>
        /// This is a plain int with no range check. It is 0 until set, and this class gives no
        /// meaning to any particular number.
        /// </summary>
        public int SyncOperation { get; set; }
        public object UnauthOrig { get; set; }
        public object MSDSHABSeniorityIndex { get; set; }
        public object MSDSPhoneticDisplayName { get; set; }
        public bool IsLiveMode { get; set; }
        public string SrcObjType { get; set; }
        public string MSExchAddressBookPolicy { get; set; }
        public string SharePointAdminURI { get; set; }
        public string SharePointSiteURI { get; set; }
        public string OneDrive4BSecondaryAdmin { get; set; }
        /// <summary>
        /// This flag and OneDrive4BSecondaryAdmin are set independently; nothing here requires the
        /// name to be filled when the flag is true.
        /// </summary>
        public bool AddSecondaryAdminToOneDrive4B { get; set; }
        /// <summary>
        /// There is no initializer, so this is null until assigned, and callers must create the
        /// list before adding names. The list accepts duplicates and any order.
        /// </summary>
        public List<string> ChangedProperties { get; set; }
    }
}
