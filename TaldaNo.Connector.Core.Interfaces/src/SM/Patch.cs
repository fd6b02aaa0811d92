/*
 * Plain data types that describe one update and have no behaviour of their own. A Patch holds
 * identity and text fields, a size, integer codes, status flags, knowledge-base article strings
 * and a list of name-and-guid category pairs.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class Patchcategories
    {
        public string Name { get; set; }
        public string Guid { get; set; }
    }

    /// <summary>
    /// Marked serializable so that instances can go through .NET runtime serialization. Every
    /// property is a public auto-property with no validation.
    /// </summary>
    [Serializable]
    public class Patch
    {
        public string UpdateId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public long MaxDownloadSize { get; set; }
        public int Severity { get; set; }
        public int Type { get; set; }
        public bool UserInputRequired { get; set; }
        /// <summary>
        /// Kept as text; nothing here parses or checks its format.
        /// </summary>
        public string LastDeploymentChangeTime { get; set; }
        public bool Mandatory { get; set; }
        public int RebootBehavior { get; set; }
        public bool Installed { get; set; }
        public bool Downloaded { get; set; }
        public bool Uninstallable { get; set; }
        public string[] KBArticles { get; set; }
        public List<Patchcategories> Categories { get; set; }
        public DeltaType DeltaType { get; set; }
    }
}
