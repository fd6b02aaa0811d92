using System;

namespace ZENMEZO.Core.Helpers.Log4net
{
    /// <summary>
    /// Keeps the transaction id of the current call in the thread's log4net context, where a
    /// layout reads it as %property{TxId}.
    /// </summary>
    public static class CommonAppenderHelper
    {
        public const string TxIdProperty = "TxId";

        /// <summary>
        /// Starts the thread's log context with a new transaction id.
        /// </summary>
        public static void InitThreadInfo()
        {
            InitThreadInfo(Guid.NewGuid().ToString());
        }

        public static void InitThreadInfo(string txId)
        {
            log4net.ThreadContext.Properties.Clear();
            SetTxId(txId);
        }

        public static void SetTxId(string txId)
        {
            log4net.ThreadContext.Properties[TxIdProperty] = txId;
        }

        public static string GetTxId()
        {
            return log4net.ThreadContext.Properties[TxIdProperty] as string;
        }
    }
}
