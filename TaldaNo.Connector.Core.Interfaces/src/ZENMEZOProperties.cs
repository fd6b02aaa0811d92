/*
 * Holder for a single Action string, null until set.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    public class ZENMEZOProperties
    {
        public String Action { get; set; }
    }
}
