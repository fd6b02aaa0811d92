using System;
using System.Collections;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory
{
    /// <summary>
    /// Read-only collection of the domains of a forest, looked up by DNS or NC name. It is also
    /// the forest's collection of naming contexts.
    /// </summary>
    public abstract class ADDomainCollection : ICollection<NamingContext>
    {
        public abstract int Count { get; }

        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the domain with the specified name, or null when the forest has none.
        /// </summary>
        public abstract ADDomain this[string domainName] { get; }

        public abstract bool Contains(ADDomain item);

        public abstract IEnumerator<ADDomain> GetEnumerator();

        bool ICollection<NamingContext>.Contains(NamingContext item)
        {
            ADDomain domain = item as ADDomain;
            return domain != null && Contains(domain);
        }

        void ICollection<NamingContext>.CopyTo(NamingContext[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            foreach (ADDomain domain in this)
            {
                array[arrayIndex++] = domain;
            }
        }

        void ICollection<NamingContext>.Add(NamingContext item)
        {
            throw new NotSupportedException();
        }

        void ICollection<NamingContext>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<NamingContext>.Remove(NamingContext item)
        {
            throw new NotSupportedException();
        }

        IEnumerator<NamingContext> IEnumerable<NamingContext>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
