namespace TaldaNo.Connector.Core.Properties {
    
    
    /// <summary>
    ///   Een sterk getypt bronklasse om gelokaliseerde tekenreeksen te kunnen zoeken enz.
    /// </summary>
    // Deze klasse is automatisch gegenereerd door de klasse StronglyTypedResourceBuilder.
    // aan de hand van een tool zoals ResGen of Visual Studio.
    // Als u een lid wilt toevoegen of verwijderen gebruikt u de optie /str om het bestand
    // .ResX opnieuw uit te voeren of bouwt u uw VS-project opnieuw.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retourneert de in de cache opgeslagen ResourceManager-instantie die door deze klasse wordt gebruikt.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TaldaNo.Connector.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overschrijft de CurrentUICulture-eigenschap van de huidige thread voor alle
        ///   zoekopdrachten naar resources met behulp van deze klasse met sterke typen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_CANONICAL_NAME_TRANSLATION lijkt te zijn.
        /// </summary>
        internal static string ERROR_CANONICAL_NAME_TRANSLATION {
            get {
                return ResourceManager.GetString("ERROR_CANONICAL_NAME_TRANSLATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_ADMIN_LIMIT_EXCEED lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_ADMIN_LIMIT_EXCEED {
            get {
                return ResourceManager.GetString("ERROR_DS_ADMIN_LIMIT_EXCEED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_CANT_ON_NON_LEAF lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_CANT_ON_NON_LEAF {
            get {
                return ResourceManager.GetString("ERROR_DS_CANT_ON_NON_LEAF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_CONSTRAINT_VIOLATION lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_CONSTRAINT_VIOLATION {
            get {
                return ResourceManager.GetString("ERROR_DS_CONSTRAINT_VIOLATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_INVALID_ATTRIBUTE_SYNTAX lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_INVALID_ATTRIBUTE_SYNTAX {
            get {
                return ResourceManager.GetString("ERROR_DS_INVALID_ATTRIBUTE_SYNTAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_INVALID_DN_SYNTAX lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_INVALID_DN_SYNTAX {
            get {
                return ResourceManager.GetString("ERROR_DS_INVALID_DN_SYNTAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_NO_ATTRIBUTE_OR_VALUE lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_NO_ATTRIBUTE_OR_VALUE {
            get {
                return ResourceManager.GetString("ERROR_DS_NO_ATTRIBUTE_OR_VALUE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_NO_SUCH_OBJECT lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_NO_SUCH_OBJECT {
            get {
                return ResourceManager.GetString("ERROR_DS_NO_SUCH_OBJECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_OPERATIONS_ERROR lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_OPERATIONS_ERROR {
            get {
                return ResourceManager.GetString("ERROR_DS_OPERATIONS_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_REFERRAL lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_REFERRAL {
            get {
                return ResourceManager.GetString("ERROR_DS_REFERRAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_SERVER_DOWN lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_SERVER_DOWN {
            get {
                return ResourceManager.GetString("ERROR_DS_SERVER_DOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_SERVER_UNAVAILABLE lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_SERVER_UNAVAILABLE {
            get {
                return ResourceManager.GetString("ERROR_DS_SERVER_UNAVAILABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_DS_UNWILLING_TO_PERFORM lijkt te zijn.
        /// </summary>
        internal static string ERROR_DS_UNWILLING_TO_PERFORM {
            get {
                return ResourceManager.GetString("ERROR_DS_UNWILLING_TO_PERFORM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_GEN_FAILURE lijkt te zijn.
        /// </summary>
        internal static string ERROR_GEN_FAILURE {
            get {
                return ResourceManager.GetString("ERROR_GEN_FAILURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_LOCAL_ERROR lijkt te zijn.
        /// </summary>
        internal static string ERROR_LOCAL_ERROR {
            get {
                return ResourceManager.GetString("ERROR_LOCAL_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_LOGON_FAILURE lijkt te zijn.
        /// </summary>
        internal static string ERROR_LOGON_FAILURE {
            get {
                return ResourceManager.GetString("ERROR_LOGON_FAILURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_NO_SUCH_DOMAIN lijkt te zijn.
        /// </summary>
        internal static string ERROR_NO_SUCH_DOMAIN {
            get {
                return ResourceManager.GetString("ERROR_NO_SUCH_DOMAIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_NOT_IMPLEMENTED_EXCEPTION lijkt te zijn.
        /// </summary>
        internal static string ERROR_NOT_IMPLEMENTED_EXCEPTION {
            get {
                return ResourceManager.GetString("ERROR_NOT_IMPLEMENTED_EXCEPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_OBJECT_ALREADY_EXISTS lijkt te zijn.
        /// </summary>
        internal static string ERROR_OBJECT_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("ERROR_OBJECT_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die ERROR_PASSWORD_NOT_MEET_REQUIREMENT lijkt te zijn.
        /// </summary>
        internal static string ERROR_PASSWORD_NOT_MEET_REQUIREMENT {
            get {
                return ResourceManager.GetString("ERROR_PASSWORD_NOT_MEET_REQUIREMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_ANONYMOUS lijkt te zijn.
        /// </summary>
        internal static string SidNameAnonymous {
            get {
                return ResourceManager.GetString("SidNameAnonymous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_AUTHENTICATED_USER lijkt te zijn.
        /// </summary>
        internal static string SidNameAuthenticatedUser {
            get {
                return ResourceManager.GetString("SidNameAuthenticatedUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_BATCH lijkt te zijn.
        /// </summary>
        internal static string SidNameBatch {
            get {
                return ResourceManager.GetString("SidNameBatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_CONSOLE_LOGON lijkt te zijn.
        /// </summary>
        internal static string SidNameConsoleLogon {
            get {
                return ResourceManager.GetString("SidNameConsoleLogon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_CREATOR_GROUP lijkt te zijn.
        /// </summary>
        internal static string SidNameCreatorGroup {
            get {
                return ResourceManager.GetString("SidNameCreatorGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_CREATOR_GROUP_SERVER lijkt te zijn.
        /// </summary>
        internal static string SidNameCreatorGroupServer {
            get {
                return ResourceManager.GetString("SidNameCreatorGroupServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_CREATOR_OWNER lijkt te zijn.
        /// </summary>
        internal static string SidNameCreatorOwner {
            get {
                return ResourceManager.GetString("SidNameCreatorOwner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_CREATOR_OWNER_SERVER lijkt te zijn.
        /// </summary>
        internal static string SidNameCreatorOwnerServer {
            get {
                return ResourceManager.GetString("SidNameCreatorOwnerServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_DIALUP lijkt te zijn.
        /// </summary>
        internal static string SidNameDialup {
            get {
                return ResourceManager.GetString("SidNameDialup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_DIGEST_AUTHENTICATION lijkt te zijn.
        /// </summary>
        internal static string SidNameDigestAuthentication {
            get {
                return ResourceManager.GetString("SidNameDigestAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_ENTERPRISE_CONTROLLERS lijkt te zijn.
        /// </summary>
        internal static string SidNameEnterpriseControllers {
            get {
                return ResourceManager.GetString("SidNameEnterpriseControllers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_INTERACTIVE lijkt te zijn.
        /// </summary>
        internal static string SidNameInteractive {
            get {
                return ResourceManager.GetString("SidNameInteractive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_IUSR lijkt te zijn.
        /// </summary>
        internal static string SidNameIUSR {
            get {
                return ResourceManager.GetString("SidNameIUSR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_LOCAL lijkt te zijn.
        /// </summary>
        internal static string SidNameLocal {
            get {
                return ResourceManager.GetString("SidNameLocal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_LOCAL_SERVICE lijkt te zijn.
        /// </summary>
        internal static string SidNameLocalService {
            get {
                return ResourceManager.GetString("SidNameLocalService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_LOCAL_SYSTEM lijkt te zijn.
        /// </summary>
        internal static string SidNameLocalSystem {
            get {
                return ResourceManager.GetString("SidNameLocalSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_NETWORK lijkt te zijn.
        /// </summary>
        internal static string SidNameNetwork {
            get {
                return ResourceManager.GetString("SidNameNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_NETWORK_SERVICE lijkt te zijn.
        /// </summary>
        internal static string SidNameNetworkService {
            get {
                return ResourceManager.GetString("SidNameNetworkService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_NTLM_AUTHENTICATION lijkt te zijn.
        /// </summary>
        internal static string SidNameNtlmAuthentication {
            get {
                return ResourceManager.GetString("SidNameNtlmAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_OTHER_ORGANIZATION lijkt te zijn.
        /// </summary>
        internal static string SidNameOtherOrganization {
            get {
                return ResourceManager.GetString("SidNameOtherOrganization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_OWNER_RIGHTS lijkt te zijn.
        /// </summary>
        internal static string SidNameOwnerRights {
            get {
                return ResourceManager.GetString("SidNameOwnerRights", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_PROXY lijkt te zijn.
        /// </summary>
        internal static string SidNameProxy {
            get {
                return ResourceManager.GetString("SidNameProxy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_REMOTE_LOGON_ID lijkt te zijn.
        /// </summary>
        internal static string SidNameRemoteLogonId {
            get {
                return ResourceManager.GetString("SidNameRemoteLogonId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_RESTRICTED_CODE lijkt te zijn.
        /// </summary>
        internal static string SidNameRestrictedCode {
            get {
                return ResourceManager.GetString("SidNameRestrictedCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_SCHANNEL_AUTHENTICATION lijkt te zijn.
        /// </summary>
        internal static string SidNameSChannelAuthentication {
            get {
                return ResourceManager.GetString("SidNameSChannelAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_SELF lijkt te zijn.
        /// </summary>
        internal static string SidNameSelf {
            get {
                return ResourceManager.GetString("SidNameSelf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_SERVICE lijkt te zijn.
        /// </summary>
        internal static string SidNameService {
            get {
                return ResourceManager.GetString("SidNameService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_TERMINAL_SERVER lijkt te zijn.
        /// </summary>
        internal static string SidNameTerminalServer {
            get {
                return ResourceManager.GetString("SidNameTerminalServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_THIS_ORGANIZATION lijkt te zijn.
        /// </summary>
        internal static string SidNameThisOrganization {
            get {
                return ResourceManager.GetString("SidNameThisOrganization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Zoekt een gelokaliseerde tekenreeks die SID_NAME_WORLD lijkt te zijn.
        /// </summary>
        internal static string SidNameWorld {
            get {
                return ResourceManager.GetString("SidNameWorld", resourceCulture);
            }
        }
    }
}
