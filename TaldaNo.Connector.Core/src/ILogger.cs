/*
 * Logging sink with one format-string method per severity; Common uses ErrorFormat to report a
 * failed encryption.
 */
namespace TaldaNo.Connector.Core
{
    public interface ILogger
    {
        #region Methods

        void DebugFormat(string log, params object[] args);

        void ErrorFormat(string log, params object[] args);

        void UberVerboseFormat(string log, params object[] args);

        void WarnFormat(string log, params object[] args);

        #endregion Methods
    }
}
