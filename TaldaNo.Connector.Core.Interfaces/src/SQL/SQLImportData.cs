/*
 * Holds a diff of SerializedSQLEntry items: lists of removed and added entries, and a list of
 * changed entries stored as pairs.
 */
namespace TaldaNo.Connector.Core.Interfaces.SQL
{
    using System;
    using System.Collections.Generic;

    public class SQLImportData
    {
        public List<SerializedSQLEntry> removed { get; set; }

        public List<SerializedSQLEntry> added { get; set; }

        public List<Tuple<SerializedSQLEntry, SerializedSQLEntry>> changed { get; set; }
    }
}
