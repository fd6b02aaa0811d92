namespace TaldaNo.Connector.Core.Interfaces
{
    using System;

    /// <summary>
    /// Serializable representation of sql entry.
    /// </summary>
    [Serializable]
    public class SerializedSQLEntry
    {
        /// <summary>
        /// Every member starts at its default: null strings, zero ProvSourceId and the zero value
        /// of QueryDataRowStates.
        /// </summary>
        public SerializedSQLEntry()
        {
            
        }

        /// <summary>
        /// Gets or sets the row state.
        /// </summary>
        public QueryDataRowStates QueryDataRowState { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// Gets or sets the provider source identifier.
        /// </summary>
        public int ProvSourceId { get; set; }

        /// <summary>
        /// Gets or sets the source object type.
        /// </summary>
        public string SrcObjType { get; set; }

        /// <summary>
        /// Gets or sets the primary key.
        /// </summary>
        public string PrimaryKey { get; set; }

        public string ResultConfig { get; set; }
    }
}
