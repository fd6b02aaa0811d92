/*
 * Declares a serializable TrinidadException subtype with the usual four constructors, each
 * forwarding unchanged to the base so that message and inner exception behave identically.
 */
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
  [Serializable]
  public class InvalidAttributeSyntaxException : TrinidadException
  {
    public InvalidAttributeSyntaxException() : base() { }
    public InvalidAttributeSyntaxException(String message) : base(message) { }
    public InvalidAttributeSyntaxException(String message, Exception inner) : base(message, inner) { }
    protected InvalidAttributeSyntaxException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
