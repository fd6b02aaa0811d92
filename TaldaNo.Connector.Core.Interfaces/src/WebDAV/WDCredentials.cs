/*
 * Holds a username, domain and password as plain strings.
 */
namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class WDCredentials
    {
        public string Username { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
    }
}
