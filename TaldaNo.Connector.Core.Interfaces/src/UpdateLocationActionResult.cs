/*
 * Extends AuthorizedActionResult with one string Value and is marked Serializable.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    using System;

    [Serializable]
    public class UpdateLocationActionResult : AuthorizedActionResult
    {
        public string Value { get; set; }
    }
}
