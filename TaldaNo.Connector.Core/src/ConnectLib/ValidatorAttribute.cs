/*
 * Marker attribute for methods; at most one per method, carrying no data.
 */
using System;
namespace TaldaNo.Connector.Core.ConnectLib
{
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
  public class ValidatorAttribute : Attribute
  {
    public ValidatorAttribute()
    {
    }
  }
}
