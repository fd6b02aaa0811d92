using System;
using System.Text;
using System.Text.RegularExpressions;

namespace TaldaNo.Connector.Core
{
    //! A prototype of how to invoke formatter, SafeFormatter.Format has avoided some formatting exceptions
    public class SafeFormat
    {
        static Regex m_regex;
        static SafeFormat()
        {
            m_regex = new Regex(@"\{(\d+)");
        }

        private SafeFormat() { }

        //! A safe format equivalent function to string.Format
        /*!
         \param format Same as string.Format behavior
         \param args Same as string.Format behavior
         \return A string formatted with the format string and avoid formating exceptions
        */
        public static string Format(string format, params object[] args)
        {
            // With no args the format is returned as is, so escaped braces such as "{{" stay
            // doubled.
            if ((args == null) || (args.Length == 0)) return format;        // short-circuit if no params to fill in.

            StringBuilder buf = new StringBuilder();
            try
            {
                // Format the cached string using the specified args.  This can fail if user logged the wrong
                // number of arguments, which is a programming error, not a security exception.
                buf.AppendFormat(format, args);

                // Check to see if there were extra arguments.  The highest index refered to in the cached string
                // is max(-1, ParamIndex).  The higest index refered to in the args array is args.Length - 1.
                // Therefore, any arguments with an index > max(-1,ParamIndex) is an extra argument.

                // Compute maxParamIndex.  This is the highest number referenced in the format string
                int maxParamIndex = -1;
                // Removing "{{" first keeps escaped braces from counting as placeholders. For
                // example, "{{0}} {1}" gives 1. "{1:N}" still counts, because only the digits
                // after the brace are matched.
                foreach (Match m in m_regex.Matches(format.Replace("{{","")))
                {
                    int index;
                    if (int.TryParse(m.Groups[1].Value, out index))
                    {
                        maxParamIndex = Math.Max(maxParamIndex, index);
                    }
                }

                // Append extra arguments
                if (args.Length > maxParamIndex + 1)
                {
                    buf.Append(", Extra information: ");
                    for (int i = maxParamIndex + 1; i < args.Length; i++)
                    {
                        if (i > maxParamIndex + 1)
                        {
                            buf.Append(", ");
                        }

                        buf.AppendFormat("{0}", args[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Termination exceptions are handed on first; every other failure falls through to
                // the fallback text below.
                TrinidadException.RethrowTerminationException(ex);

                // Do not want to make things worse by failing while complaining about a format failure.
                // If there is a failure, attempt to log the original string and info on the arguments.
                buf = new StringBuilder();
                // The partial output is discarded, and the raw format is written, not formatted.
                buf.AppendFormat("Formatting exception.  Format: '{0}', Args: ", format);
                for (int i = 0; i < args.Length; i++)
                {
                    try
                    {
                        if (i > 0)
                        {
                            buf.Append(", ");
                        }

                        // A null argument throws here and is reported through the ToString
                        // exception text.
                        buf.AppendFormat("'{0}'", args[i].ToString());
                    }
                    catch (Exception ex2)
                    {
                        // Avoid programming errors in ToString()
                        try
                        {
                            // If even formatting the exception fails, a fixed message is written
                            // so this method never throws.
                            buf.AppendFormat("<ToString() Exception: {0}>", ex2);
                        }
                        catch (Exception)
                        {
                            buf.AppendFormat("<unable to log ToString() exception>");
                        }
                    }

                }
            }
            return buf.ToString();
        }
    }
}
