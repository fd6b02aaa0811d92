namespace TaldaNo.Connector.Core.Interfaces
{
    public interface IProxyRegistration
    {
        /// <summary>
        /// IProxyRegistration's remote method handling request to authenticate a Galletec Connector
        /// </summary>
        /// <param name="username">Galletec Customer Id</param>
        /// <param name="password">Galletec Customer Secret</param>
        /// <returns>JSON AuthenticationResult</returns>
        AuthenticationResult Authenticate(string username, string password);

        /// <summary>
        /// Returns the certificate as a string.
        /// </summary>
        string GetServerCert();

        /// <summary>
        /// IProxyRegistration's remote method handling GetTrustedRootCert requests
        /// </summary>
        /// <returns></returns>
        string GetTrustedRootCert();

        /// <summary>
        /// IProxyRegistration's remote method handling request to register a Galletec Connector
        /// </summary>
        /// <param name="request">RegistrationRequest containing information about the Galletec Connector</param>
        /// <returns>JSON RegistrationResult</returns>
        RegistrationResult Register(RegistrationRequest request);
    }
}
