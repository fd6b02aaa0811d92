/*
 * Describes a host in string properties: host, domain and machine names, machine SID, OS and
 * process user, version strings, binding and relay mode, interfaces and addresses, plus a list of
 * enabled features.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces {
    public class ProxyHelloArgument {
        public string BindingType { get; set; }
        public string DnsHostName { get; set; }
        public string DomainName { get; set; }
        public List<string> FeaturesEnabled{ get; set; }
        public string InternalAddresses { get; set; }
        public string IwaVersion { get; set; }
        public string MachineName { get; set; }
        public string MachineSid { get; set; }
        public string OsVersion { get; set; }
        public string ProcessUser { get; set; }
        public string RelayConnectionMode { get; set;}
        public string RpcInterfaces { get; set; }
        public string Version { get; set; }
    }
}
