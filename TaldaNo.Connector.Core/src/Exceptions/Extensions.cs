using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace TaldaNo.Connector.Core.Exceptions
{
    /// <summary>
    ///     Additional extensions for Exception class
    /// </summary>
    public static class Extensions
    {
        #region constructors

        /// <summary>
        ///     Initializes the <see cref="Extensions" /> class.
        /// </summary>
        static Extensions()
        {
            // Looks up a non-public framework method by name; if it is absent the delegate
            // creation below throws and the type initializer fails on first use of any member.
            var internalPreserveStackTrace = typeof(Exception).GetMethod(
                "InternalPreserveStackTrace",
                BindingFlags.Instance | BindingFlags.NonPublic);

            // An open instance delegate, so each call passes the exception as the instance
            // argument.
            s_preserveInternalException =
                (Action<Exception>)Delegate.CreateDelegate(typeof(Action<Exception>), internalPreserveStackTrace);
        }

        #endregion

        #region methods

        /// <summary>
        ///     Extension method for the <see cref="Exception" /> exception that allows to retain a stack trace
        ///     for an exception that has previously been thrown using it's InternalPreserveStackTrace method which can
        ///     be invoked using reflection
        /// </summary>
        /// <param name="ex">The <see cref="Exception" /> to perform the operation on</param>
        public static void PreserveStackTrace(this Exception ex)
        {
            // Call this before rethrowing a caught exception so its current stack trace is kept
            // instead of being replaced.
            s_preserveInternalException(ex);
        }

        /// <summary>
        ///     Extension method for the <see cref="WebException" /> exception that provides you with additional information
        ///     about the exception such as the status code and any error message that was returned in the response
        /// </summary>
        /// <param name="ex">The <see cref="WebException" /> to perform the operation on</param>
        /// <returns>A string containing the additional error information</returns>
        public static string ToAdditionalErrorInfoString(this WebException ex)
        {
            var ret = new StringBuilder();

            // The full exception text comes first; it is not followed by a line break, so the
            // header below continues on the same line.
            ret.AppendFormat("Exception: {0}", ex);
            ret.AppendLine("Additional Error Information");
            ret.AppendFormat("Status: {0}", ex.Status);
            ret.AppendLine();

            if (ex.Response == null)
                return ret.ToString();

            // Only HTTP responses carry a status code and body worth reporting; other response
            // types stop here with just the status.
            var response = ex.Response as HttpWebResponse;

            if (response == null)
                return ret.ToString();

            ret.AppendFormat(
                "Status Code: {0}, Status Desc: {1}",
                response.StatusCode,
                response.StatusDescription ?? "<Unspecified>");

            // Reading the body can fail after the response has been consumed or closed; any
            // failure is swallowed so the text built so far is still returned.
            try
            {
                var stream = response.GetResponseStream();

                if (stream == null)
                    return ret.ToString();

                // The stream is disposed explicitly as well as through the reader so it is
                // released even if the reader constructor throws.
                using (stream)
                {
                    using (var sr = new StreamReader(stream))
                    {
                        var body = sr.ReadToEnd();
                        ret.AppendLine();
                        ret.AppendFormat("Error Response: {0}", body);
                    }
                }

                return ret.ToString();
            }
            catch (Exception)
            {
                /* NOP */
            }

            return ret.ToString();
        }

        #endregion

        #region fields

        private static readonly Action<Exception> s_preserveInternalException;

        #endregion
    }
}
