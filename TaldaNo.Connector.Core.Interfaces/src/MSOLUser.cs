/*
 * Status result describing one cloud user: principal and sign-in names, contact and address
 * fields, licensing and usage location, identifiers, a credential-block flag, an optional user
 * type and untyped licenses.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public class MsolUser : StatusResult
    {
        public string UserPrincipalName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Department { get; set; }
        public string Fax { get; set; }
        public string MobilePhone { get; set; }
        public string Office { get; set; }
        public string PhoneNumber { get; set; }
        public string PostalCode { get; set; }
        public string PreferredLanguage { get; set; }
        public string State { get; set; }
        public string StreetAddress { get; set; }
        public bool isLicensed { get; set; }
        public string UsageLocation { get; set; }
        public string Title { get; set; }
        public string SignInName { get; set; }
        public string ObjectId { get; set; }
        public string ImmutableId { get; set; }
        public string DisplayName { get; set; }
        public bool BlockCredential { get; set; }
        /// <summary>
        /// Nullable, so an unset type stays null instead of reading as 0.
        /// </summary>
        public int? UserType { get; set; }
        /// <summary>
        /// Declared as object, so its shape is left to whoever assigns it, and readers must cast.
        /// </summary>
        public object Licenses { get; set; }
    }
}
