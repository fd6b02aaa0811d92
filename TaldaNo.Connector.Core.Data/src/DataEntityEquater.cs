/*
 * Compares DataEntity instances by property values, either over a fixed list of property names
 * given to the constructor or, when none are given, over every property of the first entity once
 * both are shown to hold the same number of properties. Hashing uses property names only, so
 * entities that Equals matches always land on the same hash.
 */
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.Linq;

namespace TaldaNo.Connector.Core.Data
{
    public class DataEntityEquater : IEqualityComparer<DataEntity>
    {
        /// <summary>
        /// Null means "compare every property"; the constructor turns an empty list into null so
        /// both cases behave the same.
        /// </summary>
        string[] m_equateBy = null;

        private DataEntityEquater() : this(null) { }
        public DataEntityEquater(params string[] equateBy)
        {
            m_equateBy = equateBy;
            if (m_equateBy != null && !m_equateBy.Any())
                m_equateBy = null;
        }

        public bool Equals(DataEntity x, DataEntity y)
        {
            if (x == y)
                return true;

            if (x == null || y == null)
                return false;

            var equateBy = m_equateBy;
            if (equateBy == null)
            {
                // Only counts are checked, so names present in y but not x are caught by this test
                // rather than by the loop below.
                if (x.PropertyCount != y.PropertyCount)
                    return false;

                // Sorting fixes the comparison order but does not change the result, since every
                // name must match.
                equateBy = x.PropertyNames.OrderBy(n => n).ToArray();
            }

            bool isEqual = true;
            foreach (var propName in equateBy)
            {
                var xVal = x.Get<object>(propName);
                if (xVal != null)
                {
                    // y is read as the runtime type of x's value, so both sides are compared as
                    // the same type.
                    var yVal = y.Get(propName, xVal.GetType());
                    isEqual = xVal.Equals(yVal);
                }
                else
                    isEqual = y.Get<object>(propName) == null;

                if (!isEqual)
                    break;
            }

            return isEqual;
        }

        public int GetHashCode(DataEntity entity)
        {
            // XOR does not depend on order, and a name listed twice cancels itself out:
            // ("Id","Id") hashes to 0.
            var propNames = m_equateBy ?? entity.PropertyNames.OrderBy(n => n).ToArray();
            int hashCode = 0;

            foreach (var propName in propNames)
            {
                // Values do not add to the hash, since Equals lets differently typed values
                // that convert to each other match, and their raw hashes differ.
                hashCode ^= propName.GetHashCode();
            }

            return hashCode;
        }
    }
}
