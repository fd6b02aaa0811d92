/*
 * Delegate for a raw trace call with event type, operation ids, a MethodBase and format arguments.
 */
using System.Reflection;

namespace TaldaNo.Connector.Core
{
    public delegate void RawTrace(TracingEventType tracingEventType, object globalOperationId, object operationId,
        MethodBase method, string format, params object[] args);
}
