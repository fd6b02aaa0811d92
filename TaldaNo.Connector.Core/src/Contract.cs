/*
 * Argument guards that throw on bad input and otherwise return with no effect.
 */
using System;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Argument checks that throw the matching ArgumentException.
    /// </summary>
    public static class Contract
    {
        public static void IsNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void IsNotNullOrWhitespace(string value, string name)
        {
            // Null is checked first so that it raises ArgumentNullException; only empty or
            // white-space strings reach the ArgumentException below.
            IsNotNull(value, name);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value must not be empty or white space.", name);
            }
        }
    }
}
