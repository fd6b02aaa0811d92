/*
 * Declares a serializable TrinidadException subtype whose default, message, inner-exception and
 * deserialization constructors all forward to the base.
 */
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
  [Serializable]
  public class GCNotAvailableException : TrinidadException
  {
    public GCNotAvailableException() : base() { }
    public GCNotAvailableException(String message) : base(message) { }
    public GCNotAvailableException(String message, Exception inner) : base(message, inner) { }
    protected GCNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
