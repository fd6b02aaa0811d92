namespace TaldaNo.Connector.Core.Interfaces
{
    using System;

    [Serializable]
    public class StatusResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether there was an error.
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// Gets or sets the error message when there is one.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the exception.
        /// </summary>
        public string Exception { get; set; }

        /// <summary>
        /// HasError and Success are set independently, and nothing here keeps them consistent.
        /// Exception holds text, not an Exception object.
        /// </summary>
        public bool Success { get; set; }
        public string GlobalTrace { get; set; }
        public string UserTrace { get; set; }       
        public string JobReport { get; set; }
        public bool CallContinueInLoop { get; set; }
    }
}
