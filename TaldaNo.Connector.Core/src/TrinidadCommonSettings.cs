namespace TaldaNo.Connector.Core
{
    public static class TrinidadCommonSettings
    {
        /// <summary>
        /// The key under Software (and Software\Policies) that holds the product's settings.
        /// </summary>
        public const string COMPANY_NAME = "TaldaNo";
    }
}
