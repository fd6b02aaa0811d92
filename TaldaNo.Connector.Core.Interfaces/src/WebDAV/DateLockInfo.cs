using System;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    /// <summary>
    /// Date lock info.
    /// </summary>
    public class DateLockInfo
    {

        /// <summary>
        /// Gets or sets the client owner.
        /// </summary>
        /// <value>The client owner.</value>
        public string ClientOwner { get; set; }

        /// <summary>
        /// Gets or sets the expiration.
        /// </summary>
        /// <value>The expiration.</value>
        public DateTime Expiration { get; set; }

        /// <summary>
        /// Gets or sets the lock token.
        /// </summary>
        /// <value>The lock token.</value>
        public string LockToken { get; set; }

        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        /// <value>The level.</value>
        public int Level { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is deep.
        /// </summary>
        /// <value><c>true</c> if this instance is deep; otherwise, <c>false</c>.</value>
        public bool IsDeep { get; set; }

        /// <summary>
        /// Gets or sets the lock root.
        /// </summary>
        /// <value>The lock root.</value>
        public string LockRoot { get; set; }

        /// <summary>
        /// Gets or sets the time out.
        /// </summary>
        /// <value>The time out.</value>
        public TimeSpan TimeOut { get; set; }
    }}
