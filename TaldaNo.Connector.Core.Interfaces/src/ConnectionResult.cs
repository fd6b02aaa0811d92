/*
 * Summary of an HTTP outcome: a success flag, a System.Net status code and a reason phrase.
 */
using System.Net;

namespace TaldaNo.Connector.Core.Interfaces {
    public class ConnectionResult {
        public bool IsSuccessStatusCode{ get; set; }

        public HttpStatusCode HttpStatusCode {
            get;
            set;
        }

        public string ReasonPhrase{ get; set; }
    }
}
