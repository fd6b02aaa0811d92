/*
 * Credential request with user name, password, application id, customer id and a PWEnc flag.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public class AuthRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public int ApplicationID { get; set; }
        public string CustomerID { get; set; }
        public bool PWEnc { get; set; }
    }
}
