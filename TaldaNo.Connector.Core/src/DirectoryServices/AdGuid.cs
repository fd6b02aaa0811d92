using System;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// A class that represents an object identifier in active directory when you need to specify a domain as well
    /// </summary>
    public class AdGuid
    {
        private Guid m_guid;
        private string m_domainName;
        /// <summary>
        /// The domain part of the object identifier.  May be null in which case it represents the current domain,
        /// or the object located in the root organizational unit.
        /// </summary>
        public string DomainName { get { return m_domainName; } }
        /// <summary>
        /// The guid component of the object identifier
        /// </summary>
        public Guid Guid {get { return m_guid; } }

        /// <summary>
        /// Constructs an AdGuid object from its component parts (guid and domain)
        /// </summary>
        /// <param name="guid">
        /// The guid portion of an AdGuid (can never be null since it is the identifier)
        /// </param>
        /// <param name="domainName">
        /// The domain for a guid (null to represent the current domain always)
        /// </param>
        public AdGuid(Guid guid, string domainName)
        {
            m_guid = guid;
            m_domainName = domainName;
        }
        /// <summary>
        /// Constructs an AdGuid object from a string in the form "&lt;guid&gt;[&#64;&lt;domain&gt;]"
        /// </summary>
        /// <param name="guidAtDomain">
        /// </param>
        public AdGuid(string guidAtDomain)
        {
            // A string that is exactly "@" passes this check but then fails when the empty guid
            // part is parsed.
            if(guidAtDomain == null || guidAtDomain == string.Empty)
                throw new ArgumentException("AdGuid may not be constructed with a null or empty string",
                    "guidAtDomain");

            // Only "guid" or "guid@domain" is accepted; a second '@' gives three parts and is
            // rejected.
            string[] parts = guidAtDomain.Split(new char[] { '@' });

            if (parts.Length != 1 && parts.Length != 2)
                throw new System.Exception(string.Format(
                    "Badly formed object identifier (expected guid[@domain]) {0}", guidAtDomain));

            // new Guid throws FormatException when the guid part is not in a recognised guid
            // format.
            m_guid = new Guid(parts[0]);

            // A trailing "@" leaves an empty domain rather than null. ToString then drops it, but
            // Equals treats it as different from null.
            if (parts.Length != 2)
                m_domainName = null;
            else
                m_domainName = parts[1];
        }
        /// <summary>
        /// Overloaded method to test equality of AdGuid's (equality is defined as by the Guid and by the Domain Name being equal)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is AdGuid))
                return false;
            AdGuid guid = (AdGuid)obj;

            // guids must be equal
            if (guid.Guid != m_guid)
                return false;
            // domains must be equal by string
            return string.Equals(guid.DomainName, m_domainName, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Gets a hashcode for the object (based on the hashcode of its members [guid and Domain Name])
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The domain is lower-cased before hashing so that hashes match the case-insensitive
            // Equals.
            return m_guid.GetHashCode() ^ (m_domainName == null ? 0 : m_domainName.ToLower().GetHashCode());
        }
        /// <summary>
        /// An AdGuid representation in the form "&lt;guid&gt;[&#64;&lt;domain&gt;]"
        /// </summary>
        /// <returns>
        /// Returns guid without the &#64;&lt;domain&gt; part if the domain is null or empty string
        /// </returns>
        public override string ToString()
        {
            string tmp = m_guid.ToString();
            if (!string.IsNullOrEmpty(m_domainName))
                tmp = tmp + "@" + m_domainName;
            return tmp;
        }
    }
}
