/*
 * Authorized-action result extended with cloud connection and ping flags, their last timestamps
 * and any captured exception.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class CloudStatusResult: AuthorizedActionResult
    {
        public Exception Exception
        {
            get; set;
        }

        public bool IsConnectionSuccessful {
            get;
            set;
        }

        public bool IsPingSuccessful {
            get;
            set;
        }

        /// <summary>
        /// Both timestamps are plain longs; nothing here fixes their unit or epoch.
        /// </summary>
        public long LastConnectionTimestamp {
            get;
            set;
        }

        public long LastPingTimestamp {
            get;
            set;
        }
    }
}
