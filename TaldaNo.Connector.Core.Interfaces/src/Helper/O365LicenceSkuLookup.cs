/*
 * Maps a license SKU part number to a readable plan name through one static method that
 * upper-cases the input and matches it against fixed labels in a switch. The class keeps no state,
 * so calls need no order. The same local variable holds the key and then the name, so a code with
 * no matching label comes back upper-cased rather than unchanged. Several part numbers share one
 * display name, so a result can't be mapped back to a single code.
 */
namespace TaldaNo.Connector.Core.Interfaces.Helper
{
    /// <summary>
    /// Static and without fields, so it can't be instantiated and is reached only through the type
    /// name.
    /// </summary>
    public static class O365LicenceSkuLookup
    {
        #region Sku Part Numbers

        /// <summary>
        /// Gets the fullname of the Licence from SkuPartNumber.
        /// http://msdn.microsoft.com/en-us/library/office/dn641737(v=office.15).aspx
        /// </summary>
        /// <param name="SkuPartNumber">The SkuPartNumber.</param>
        /// <returns>
        /// Full name look up of SkuPartNumber
        /// </returns>
        public static string GetFullnameFromSkuPartNumber(string SkuPartNumber)
        {
            // Upper-casing first lets mixed-case input such as "Sway" or "sway" reach the
            // all-capitals labels; a null argument throws a NullReferenceException here, before
            // the switch runs. Only case is normalized: surrounding spaces are kept, so " SWAY"
            // matches no label and is returned as " SWAY".
            var SkuPartNumberUpper = SkuPartNumber.ToUpper();
            // A string switch compares whole values by ordinal equality, so prefixes and
            // substrings never match; for example "SWAY_PLUS" passes every label and comes back as
            // "SWAY_PLUS".
            switch (SkuPartNumberUpper)
            {
                // Each case overwrites the key with its display name and breaks, so at most one
                // label applies; "o365_business_premium" becomes "O365_BUSINESS_PREMIUM" and then
                // "Office 365 Business Premium".
                case "O365_BUSINESS_PREMIUM":
                    SkuPartNumberUpper = "Office 365 Business Premium";
                    break;
                case "OFFICE_BUSINESS":
                    SkuPartNumberUpper = "Office 365 Business";
                    break;
                case "CRMIUR":
                    SkuPartNumberUpper = "Microsoft Dynamics CRM Online Internal Use Rights (IUR)";
                    break;
                case "INTUNE_O365":
                    SkuPartNumberUpper = "Mobile Device Management for Office 365";
                    break;
                case "YAMMER_ENTERPRISE":
                    SkuPartNumberUpper = "Yammer Enterprise";
                    break;
                case "RMS_S_ENTERPRISE":
                    SkuPartNumberUpper = "Azure Rights Management (RMS)";
                    break;
                // OFFICESUBSCRIPTION_GOV yields this same display name, so the two codes can't be
                // told apart from the output.
                case "OFFICESUBSCRIPTION":
                    SkuPartNumberUpper = "Office Professional Plus";
                    break;
                case "MCOSTANDARD":
                    // The text holds an invisible U+200E left-to-right mark before the
                    // parenthesis, so it won't compare equal to the same words typed without that
                    // character.
                    SkuPartNumberUpper = "Skype for Business Online \u200E(Plan 2)";
                    break;
                case "SHAREPOINTWAC":
                    SkuPartNumberUpper = "Office Online";
                    break;
                case "SHAREPOINTENTERPRISE":
                    SkuPartNumberUpper = "SharePoint Online";
                    break;
                case "EXCHANGE_S_ENTERPRISE":
                    SkuPartNumberUpper = "Exchange Online Plan 2";
                    break;
                // Three codes, this one, EXCHANGE_S_STANDARD_MIDMARKET and EXCHANGE_S_STANDARD,
                // all yield "Exchange Online (Plan 1)".
                case "EXCHANGE_L_STANDARD":
                    SkuPartNumberUpper = "Exchange Online (Plan 1)";
                    break;
                // MCOSTANDARD_MIDMARKET gives this same result.
                case "MCOLITE":
                    SkuPartNumberUpper = "Lync Online (Plan 1)";
                    break;
                // SHAREPOINTENTERPRISE_MIDMARKET and SHAREPOINTSTANDARD give this same name too.
                case "SHAREPOINTLITE":
                    SkuPartNumberUpper = "SharePoint Online (Plan 1)";
                    break;
                case "EXCHANGE_S_STANDARD_MIDMARKET":
                    SkuPartNumberUpper = "Exchange Online (Plan 1)";
                    break;
                case "MCOSTANDARD_MIDMARKET":
                    SkuPartNumberUpper = "Lync Online (Plan 1)";
                    break;
                case "SHAREPOINTENTERPRISE_MIDMARKET":
                    SkuPartNumberUpper = "SharePoint Online (Plan 1)";
                    break;
                case "YAMMER_MIDSIZE":
                    SkuPartNumberUpper = "Yammer";
                    break;
                case "EXCHANGE_S_STANDARD":
                    SkuPartNumberUpper = "Exchange Online (Plan 1)";
                    break;
                case "MCVOICECONF":
                    SkuPartNumberUpper = "Lync Online (Plan 3)";
                    break;
                case "EXCHANGE_S_DESKLESS":
                    SkuPartNumberUpper = "Exchange Online Kiosk";
                    break;
                // SHAREPOINTDESKLESS_GOV maps to this identical name.
                case "SHAREPOINTDESKLESS":
                    SkuPartNumberUpper = "SharePoint Online Kiosk";
                    break;
                case "STANDARDPACK_STUDENT":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan A1) for Students";
                    break;
                case "STANDARDPACK_FACULTY":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan A1) for Faculty";
                    break;
                case "STANDARDWOFFPACK_FACULTY":
                    SkuPartNumberUpper = "Office 365 Education E1 for Faculty";
                    break;
                case "STANDARDWOFFPACK_STUDENT":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan A2) for Students";
                    break;
                case "STANDARDWOFFPACK_IW_FACULTY":
                    SkuPartNumberUpper = "Office 365 Education for Faculty";
                    break;
                case "EOP_ENTERPRISE_FACULTY":
                    SkuPartNumberUpper = "Exchange Online Protection for Faculty";
                    break;
                case "EXCHANGESTANDARD_STUDENT":
                    SkuPartNumberUpper = "Exchange Online (Plan 1) for Students";
                    break;
                case "OFFICESUBSCRIPTION_STUDENT":
                    SkuPartNumberUpper = "Office ProPlus Student Benefit";
                    break;
                // The _GOV labels are separate cases; a code without the suffix, such as
                // STANDARDPACK, matches only its own label further down.
                case "STANDARDPACK_GOV":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan G1) for Government";
                    break;
                case "STANDARDWOFFPACK_GOV":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan G2) for Government";
                    break;
                case "ENTERPRISEPACK_GOV":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan G3) for Government";
                    break;
                case "ENTERPRISEWITHSCAL_GOV":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan G4) for Government";
                    break;
                case "DESKLESSPACK_GOV":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan K1) for Government";
                    break;
                case "ESKLESSWOFFPACK_GOV":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan K2) for Government";
                    break;
                case "EXCHANGESTANDARD_GOV":
                    SkuPartNumberUpper = "Microsoft Office 365 Exchange Online (Plan 1) only for Government";
                    break;
                case "EXCHANGEENTERPRISE_GOV":
                    SkuPartNumberUpper = "Microsoft Office 365 Exchange Online (Plan 2) only for Government";
                    break;
                case "SHAREPOINTDESKLESS_GOV":
                    SkuPartNumberUpper = "SharePoint Online Kiosk";
                    break;
                case "EXCHANGE_S_DESKLESS_GOV":
                    SkuPartNumberUpper = "Exchange Kiosk";
                    break;
                case "RMS_S_ENTERPRISE_GOV":
                    SkuPartNumberUpper = "Windows Azure Active Directory Rights Management";
                    break;
                case "OFFICESUBSCRIPTION_GOV":
                    SkuPartNumberUpper = "Office Professional Plus";
                    break;
                case "MCOSTANDARD_GOV":
                    SkuPartNumberUpper = "Skype for Business Online";
                    break;
                case "SHAREPOINTWAC_GOV":
                    SkuPartNumberUpper = "Office Online for Government";
                    break;
                case "SHAREPOINTENTERPRISE_GOV":
                    SkuPartNumberUpper = "SharePoint Plan 2G";
                    break;
                case "EXCHANGE_S_ENTERPRISE_GOV":
                    SkuPartNumberUpper = "Exchange Plan 2G";
                    break;
                // EXCHANGEARCHIVE gives the same name.
                case "EXCHANGE_S_ARCHIVE_ADDON_GOV":
                    SkuPartNumberUpper = "Exchange Online Archiving";
                    break;
                case "LITEPACK":
                    SkuPartNumberUpper = "Office 365 (Plan P1)";
                    break;
                // Matched apart from STANDARDPACK_STUDENT, STANDARDPACK_FACULTY and
                // STANDARDPACK_GOV because the switch picks the exact string, so the order of the
                // labels makes no difference to the result.
                case "STANDARDPACK":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan E1)";
                    break;
                case "STANDARDWOFFPACK":
                    SkuPartNumberUpper = "Microsoft Office 365 (Plan E2)";
                    break;
                case "DESKLESSPACK":
                    SkuPartNumberUpper = "Office 365 (Plan K1)";
                    break;
                case "EXCHANGEARCHIVE":
                    SkuPartNumberUpper = "Exchange Online Archiving";
                    break;
                case "EXCHANGETELCO":
                    SkuPartNumberUpper = "Exchange Online POP";
                    break;
                case "SHAREPOINTSTORAGE":
                    SkuPartNumberUpper = "SharePoint Online Storage";
                    break;
                case "AAD_PREMIUM":
                    SkuPartNumberUpper = "Azure Active Directory Premium";
                    break;
                case "MFA_PREMIUM":
                    SkuPartNumberUpper = "Azure Multi-Factor Authentication";
                    break;
                case "OFFICESUBSCRIPTION_FACULTY":
                    SkuPartNumberUpper = "Office 365 ProPlus Faculty Benefit";
                    break;
                // INTUNE_A and INTUNE_O365 are distinct labels with different names, even though
                // both mention Intune.
                case "INTUNE_A":
                    SkuPartNumberUpper = "Intune for Office 365";
                    break;
                case "CRMSTORAGE":
                    SkuPartNumberUpper = "Microsoft Dynamics CRM Online Additional Storage";
                    break;
                case "MDM_SALES_COLLABORATION":
                    SkuPartNumberUpper = "Microsoft Dynamics Marketing Sales Collaboration";
                    break;
                case "PROJECTONLINE_PLAN1_FACULTY":
                    SkuPartNumberUpper = "Project Online for Faculty";
                    break;
                case "SHAREPOINTWAC_EDU":
                    SkuPartNumberUpper = "Office Online for Education";
                    break;
                case "SHAREPOINTENTERPRISE_EDU":
                    SkuPartNumberUpper = "SharePoint Plan 2 for EDU";
                    break;
                case "SHAREPOINT_PROJECT_EDU":
                    SkuPartNumberUpper = "Project Online for Education";
                    break;
                case "PROJECTONLINE_PLAN1_STUDENT":
                    SkuPartNumberUpper = "Project Online for Students";
                    break;
                case "EQUIVIO_ANALYTICS":
                    SkuPartNumberUpper = "Office 365 Advanced eDiscovery";
                    break;
                case "SHAREPOINTSTANDARD":
                    SkuPartNumberUpper = "SharePoint Online (Plan 1)";
                    break;
                case "SHAREPOINTSTANDARD_EDU":
                    SkuPartNumberUpper = "SharePoint Plan 1 for EDU";
                    break;
                case "YAMMER_EDU":
                    SkuPartNumberUpper = "Yammer for Academic";
                    break;
                // A code added to this table needs its label in upper case, since the input is
                // upper-cased first and a lower-case label could never match.
                case "SWAY":
                    SkuPartNumberUpper = "Sway";
                    break;
            }

            // Returns the mapped name or, when no label matched, the upper-cased input; an empty
            // code comes back empty, and for non-null input the result is never null.
            return SkuPartNumberUpper;
        }

        #endregion Sku Part Numbers

    }
}
