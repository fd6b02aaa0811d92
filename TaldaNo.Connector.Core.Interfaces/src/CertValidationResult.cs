/*
 * Serializable single flag for a certificate check, false until set.
 */
using System;


namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class CertValidationResult
    {
        public bool Validated;
    }
}
