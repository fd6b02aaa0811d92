/*
 * Declares another serializable TrinidadException subtype; each of its four constructors simply
 * passes its arguments to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
  [Serializable]
  public class GeneralFailureException : TrinidadException
  {
    public GeneralFailureException() : base() { }
    public GeneralFailureException(String message) : base(message) { }
    public GeneralFailureException(String message, Exception inner) : base(message, inner) { }
    protected GeneralFailureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
