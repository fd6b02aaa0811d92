using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory
{
    /// <summary>
    /// A domain controller of an Active Directory forest: a server that knows its own domain.
    /// </summary>
    [Serializable]
    public class DomainController : Server
    {
        /// <summary>
        /// The controller's own domain, built on first use and not serialized.
        /// </summary>
        private ADDomain m_domain = null;

        /// <summary>
        /// Gets the domain this controller belongs to: the default naming context of its RootDSE,
        /// with this controller as the domain's default controller. The DNS name is read from the
        /// naming context by the managed DN parser, so no name-translation call is made.
        /// </summary>
        public ADDomain Domain
        {
            get
            {
                if (m_domain == null)
                {
                    string ncName = (string)RootDse.Properties[AttributeType.DefaultNamingContext];
                    m_domain = ADDomain.CreateInstance(m_ds, ncName, ObjectName._DN.Get(ncName).Domain, ServerHostName);
                }
                return m_domain;
            }
        }

        /// <summary>
        /// Gets the naming context of the controller's own domain.
        /// </summary>
        public override NamingContext LocalNamingContext
        {
            get { return Domain; }
        }

        /// <summary>
        /// Create a DomainController instance.
        /// </summary>
        /// <param name="forest">The forest the controller serves.</param>
        /// <param name="server">The Fully Qualified Domain Name (FQDN) of the controller, or null to let the lower layer locate one.</param>
        public DomainController(ADForest forest, string server)
            : base(forest, server)
        {
        }

        /// <summary>
        /// Deserializes a DomainController instance.
        /// </summary>
        protected DomainController(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
