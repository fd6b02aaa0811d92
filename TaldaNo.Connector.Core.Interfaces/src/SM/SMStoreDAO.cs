using System;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    /// <summary>
    /// Audit Types
    /// </summary>
    public enum AuditType
    {
        /// <summary>
        /// No explicit values: FULL is 0 and DELTA is 1 by declaration order.
        /// </summary>
        FULL,
        DELTA
    }

    /// <summary>
    /// Enumeration
    /// </summary>
    [Serializable]
    public enum DeltaType
    {
        /// <summary>
        /// Implicitly numbered ADD = 0, DELETE = 1, CHANGE = 2. Reordering the members changes the
        /// values.
        /// </summary>
        ADD,
        DELETE,
        CHANGE
    }
}
