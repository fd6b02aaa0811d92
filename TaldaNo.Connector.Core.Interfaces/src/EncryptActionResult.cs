/*
 * Authorized-action result that adds a single string Value.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class EncryptActionResult: AuthorizedActionResult
    {
        public string Value { get; set; }
    }
}
