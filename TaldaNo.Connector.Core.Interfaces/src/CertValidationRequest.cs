/*
 * Serializable holder for raw certificate bytes, paired with CertValidationResult.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class CertValidationRequest
    {
        public byte[] Cert;
    }

}
