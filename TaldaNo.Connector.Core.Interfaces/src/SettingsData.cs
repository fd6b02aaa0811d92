/*
 * Stores a string Value and an IsEncrypted flag; nothing here encrypts it.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class SettingsData
    {
        public bool IsEncrypted { get; set; }

        public string Value { get; set; }

    }
}
