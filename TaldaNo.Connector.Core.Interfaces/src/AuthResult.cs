/*
 * Extends StatusResult with a user name and a PasswordEnc string.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public class AuthResult : StatusResult
    {
        public string UserName { get; set; }
        public string PasswordEnc { get; set; }
    }
}
