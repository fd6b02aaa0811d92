/*
 * Declares a serializable TrinidadException subtype; its default, message, message-plus-inner and
 * serialization constructors just call the base versions.
 */
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
  [Serializable]
  public class InvalidDNSyntaxException : TrinidadException
  {
    public InvalidDNSyntaxException() : base() { }
    public InvalidDNSyntaxException(String message) : base(message) { }
    public InvalidDNSyntaxException(String message, Exception inner) : base(message, inner) { }
    protected InvalidDNSyntaxException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
