/*
 * Declares one call that hands a string-to-string settings dictionary to the implementer.
 */
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    public interface IIwaProxy
    {
        void HeresYourSettings(Dictionary<string, string> settings);
    }
}
