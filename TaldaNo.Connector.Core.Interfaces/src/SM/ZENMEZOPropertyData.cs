/*
 * Declares an empty serializable class in the SM namespace, without members.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    [Serializable]
    public class ZENMEZOPropertyData
    {
    }
}
