/*
 * Callback signature taking a retry count, the last exception and a delay.
 */
using System;

namespace TaldaNo.Connector.Core
{
    public delegate void RetryCallbackDelegate(int currentRetryCount, Exception lastException, TimeSpan delay);
}
