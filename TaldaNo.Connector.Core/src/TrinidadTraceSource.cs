using System.Diagnostics;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// The trace source behind Log; its "filter" attribute in the application's configuration
    /// holds the per-class "class:level" pairs that Log reads.
    /// </summary>
    public class TrinidadTraceSource : TraceSource
    {
        public TrinidadTraceSource(string name) : base(name)
        {
        }

        protected override string[] GetSupportedAttributes()
        {
            return new[] { "filter" };
        }
    }
}
