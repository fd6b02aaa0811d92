using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    /// <summary>
    /// Scan result for one device. The XmlInclude attributes let XmlSerializer write and read the
    /// array types that may sit in object-typed values such as RegSubKeyValue.Value; an array type
    /// not listed here fails at serialization time.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ushort[]))]
    [XmlInclude(typeof(uint[]))]
    [XmlInclude(typeof(ulong[]))]
    [XmlInclude(typeof(int[]))]
    [XmlInclude(typeof(string[]))]
    public class NetworkScanInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkScanInfo"/> class.
        /// </summary>
        public NetworkScanInfo()
            : this(false)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkScanInfo"/> class.
        /// </summary>
        /// <param name="WithPorts">if set to <c>true</c> [with ports].</param>
        public NetworkScanInfo(bool WithPorts)
        {
            // A new GUID is made on every construction, including when XmlSerializer creates the
            // object before it reads the stored ID over it.
            NetworkScanInfo_ID = System.Guid.NewGuid().ToString();
            // Every list starts empty, not null, so callers can add without null checks; a list
            // can still become null if a setter is given null.
            AntiSpywareInfo = new List<AntiSpywareInfo>();
            AntiVirusInfoItems = new List<AntiVirusInfo>();
            FirewallInfo = new List<FirewallInfo>();
            PortInfoItems = new List<PortInfo>();
            MSProductsLicenseInfo = new List<MSProductsLicenseInfo>();
            WMIInfoItems = new List<WMIInfo>();
            RegInfoItems = new List<RegInfo>();
            SNMPObjectItems = new List<SNMPObjectItem>();
            SSHInfoItems = new List<SSHInfo>();
            DesktopMonitors = new List<WmiMonitorID>();
            // DC_Computer_WMI starts as an empty child, not null, so its property list can be
            // filled at once.
            DC_Computer_WMI = new WMIChild();
            DeviceEventLog = new List<DeviceEventLog>();
            Hotfix = new List<Hotfix>();
            Software = new List<Software>();
            // With ports requested, 15 well-known ports are seeded closed, so a device with no
            // reply still reports every one as closed rather than missing.
            if (WithPorts)
            {
                PortInfoItems.Add(new PortInfo() { Name = "FTP", Port = 21, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "SSH", Port = 22, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "TELNET", Port = 23, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "SMTP", Port = 25, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "HTTP", Port = 80, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "POP3", Port = 110, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "RPC", Port = 135, PortType = "Tcp", IsOpen = false });
                // SNMP is seeded here as Udp at 161.
                PortInfoItems.Add(new PortInfo() { Name = "SNMP", Port = 161, PortType = "Udp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "HTTPS", Port = 443, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "RTSP", Port = 554, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "RDP", Port = 3389, PortType = "Tcp", IsOpen = false });
                // SIP is also seeded as Udp.
                PortInfoItems.Add(new PortInfo() { Name = "SIP", Port = 5060, PortType = "Udp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "VNC", Port = 5800, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "JETDIRECT", Port = 9100, PortType = "Tcp", IsOpen = false });
                PortInfoItems.Add(new PortInfo() { Name = "VPRO", Port = 16992, PortType = "Tcp", IsOpen = false });
            }

            // IsVirtual is a string, and the default is the text "False" rather than a bool, so
            // readers compare text.
            IsVirtual = "False";
        }

        /// <summary>
        /// Gets or sets the network scan info_ ID.
        /// </summary>
        /// <value>
        /// The network scan info_ ID.
        /// </value>
        public string NetworkScanInfo_ID { get; set; }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        /// <value>
        /// The IP address.
        /// </value>
        public string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets the name of the host.
        /// </summary>
        /// <value>
        /// The name of the host.
        /// </value>
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [ping successful].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ping successful]; otherwise, <c>false</c>.
        /// </value>
        public bool PingSuccessful { get; set; }

        /// <summary>
        /// Gets or sets the MAC address.
        /// </summary>
        /// <value>
        /// The MAC address.
        /// </value>
        public string MACAddress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [WMI successful].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [WMI successful]; otherwise, <c>false</c>.
        /// </value>
        public bool WMISuccessful { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [SNMP successful].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [SNMP successful]; otherwise, <c>false</c>.
        /// </value>
        public bool SNMPSuccessful { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether [ssh successful].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ssh successful]; otherwise, <c>false</c>.
        /// </value>
        public bool SSHSuccessful { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [telnet successful].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [telnet successful]; otherwise, <c>false</c>.
        /// </value>
        public bool TelnetSuccessful { get; set; }

        /// <summary>
        /// Gets or sets the WMI status.
        /// </summary>
        /// <value>
        /// The WMI status.
        /// </value>
        public string WMIStatus { get; set; }

        /// <summary>
        /// Gets or sets the SNMP status.
        /// </summary>
        /// <value>
        /// The SNMP status.
        /// </value>
        public string SNMPStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is excluded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is excluded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExcluded { get; set; }

        /// <summary>
        /// Gets or sets the NT domain.
        /// </summary>
        /// <value>
        /// The NT domain.
        /// </value>
        public string NTDomain { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the HTTP server title.
        /// </summary>
        /// <value>
        /// The HTTP server title.
        /// </value>
        public string WebServerTitle { get; set; }

        /// <summary>
        /// Gets or sets the HTTP server.
        /// </summary>
        /// <value>
        /// The HTTP server.
        /// </value>
        public string WebServer { get; set; }

        /// <summary>
        /// Gets or sets the site id.
        /// </summary>
        /// <value>
        /// The site id.
        /// </value>
        public string Site_id { get; set; }

        /// <summary>
        /// Gets or sets the asset tag.
        /// </summary>
        /// <value>
        /// The asset tag.
        /// </value>
        public string AssetTag { get; set; }

        /// <summary>
        /// Gets or sets the bios date.
        /// </summary>
        /// <value>
        /// The bios date.
        /// </value>
        public string BiosDate { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public string BiosVersion { get; set; }

        /// <summary>
        /// Gets or sets the DNS domain.
        /// </summary>
        /// <value>
        /// The DNS domain.
        /// </value>
        public string DNSDomain { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the distinguished name.
        /// </summary>
        /// <value>
        /// The distinguished name.
        /// </value>
        public string DistinguishedName { get; set; }

        /// <summary>
        /// Gets or sets the domain role.
        /// </summary>
        /// <value>
        /// The domain role.
        /// </value>
        public string DomainRole { get; set; }

        /// <summary>
        /// Gets or sets the error alert count.
        /// </summary>
        /// <value>
        /// The error alert count.
        /// </value>
        public string ErrorAlertCount { get; set; }

        /// <summary>
        /// Gets or sets the install date.
        /// </summary>
        /// <value>
        /// The install date.
        /// </value>
        public string InstallDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is virtual.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is virtual; otherwise, <c>false</c>.
        /// </value>
        public string IsVirtual { get; set; }

        /// <summary>
        /// Gets or sets the kernel.
        /// </summary>
        /// <value>
        /// The kernel.
        /// </value>
        public string Kernel { get; set; }

        /// <summary>
        /// Gets or sets the last backup time.
        /// </summary>
        /// <value>
        /// The last backup time.
        /// </value>
        public string LastBackupTime { get; set; }

        /// <summary>
        /// Gets or sets the last boot time.
        /// </summary>
        /// <value>
        /// The last boot time.
        /// </value>
        public string LastBootTime { get; set; }

        /// <summary>
        /// Gets or sets the last login.
        /// </summary>
        /// <value>
        /// The last login.
        /// </value>
        public string LastLogin { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer.
        /// </summary>
        /// <value>
        /// The manufacturer.
        /// </value>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the memory.
        /// </summary>
        /// <value>
        /// The memory.
        /// </value>
        public string Memory { get; set; }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the number of licensed users.
        /// </summary>
        /// <value>
        /// The number of licensed users.
        /// </value>
        public string NumberOfLicensedUsers { get; set; }

        /// <summary>
        /// Gets or sets the number of processors.
        /// </summary>
        /// <value>
        /// The number of processors.
        /// </value>
        public string NumberOfProcessors { get; set; }

        /// <summary>
        /// Gets or sets the OS serial number.
        /// </summary>
        /// <value>
        /// The OS serial number.
        /// </value>
        public string OSSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the operating system.
        /// </summary>
        /// <value>
        /// The operating system.
        /// </value>
        public string OperatingSystem { get; set; }

        /// <summary>
        /// Gets or sets the operating system version.
        /// </summary>
        /// <value>
        /// The operating system version.
        /// </value>
        public string OperatingSystemVersion { get; set; }

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        public string Owner { get; set; }

        /// <summary>
        /// Gets or sets the type of the processor.
        /// </summary>
        /// <value>
        /// The type of the processor.
        /// </value>
        public string ProcessorType { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        /// <value>
        /// The name of the server.
        /// </value>
        public string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the SP major ver.
        /// </summary>
        /// <value>
        /// The SP major ver.
        /// </value>
        public string SPMajorVer { get; set; }

        /// <summary>
        /// Gets or sets the SP minor ver.
        /// </summary>
        /// <value>
        /// The SP minor ver.
        /// </value>
        public string SPMinorVer { get; set; }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public string User { get; set; }

        /// <summary>
        /// Gets or sets the warning alert count.
        /// </summary>
        /// <value>
        /// The warning alert count.
        /// </value>
        public string WarningAlertCount { get; set; }

        /// <summary>
        /// Gets or sets the windows product ID.
        /// </summary>
        /// <value>
        /// The windows product ID.
        /// </value>
        public string WindowsProductID { get; set; }

        /// <summary>
        /// Gets or sets the UUID.
        /// </summary>
        /// <value>
        /// The UUID.
        /// </value>
        public string UUID { get; set; }

        /// <summary>
        /// Gets or sets the type of the chassis.
        /// </summary>
        /// <value>
        /// The type of the chassis.
        /// </value>
        public string ChassisType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has battery.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has battery; otherwise, <c>false</c>.
        /// </value>
        public bool HasBattery { get; set; }

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public string DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the vendor.
        /// </summary>
        /// <value>
        /// The vendor.
        /// </value>
        public string MACAddressVendor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is o s64 bit].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is o s64 bit]; otherwise, <c>false</c>.
        /// </value>
        public bool IsOS64Bit { get; set; }

        /// <summary>
        /// Gets or sets the type of the audit.
        /// </summary>
        /// <value>
        /// The type of the audit.
        /// </value>
        public AuditType AuditType { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [has delta changes].
        /// </summary>
        /// <value>
        /// <c>true</c> if [has delta changes]; otherwise, <c>false</c>.
        /// </value>
        public bool HasDeltaChanges { get; set; }

        /// <summary>
        /// Gets or sets the reference id.
        /// </summary>
        /// <value>
        /// The reference id.
        /// </value>
        public int MyAm_network_scan_que_ID { get; set; }

        /// <summary>
        /// Gets or sets the port info items.
        /// </summary>
        /// <value>
        /// The port info items.
        /// </value>
        public List<PortInfo> PortInfoItems { get; set; }

        /// <summary>
        /// Gets or sets the anti virus info items.
        /// </summary>
        /// <value>
        /// The anti virus info items.
        /// </value>
        public List<AntiVirusInfo> AntiVirusInfoItems { get; set; }

        /// <summary>
        /// Gets or sets the anti spyware info.
        /// </summary>
        /// <value>
        /// The anti spyware info.
        /// </value>
        public List<AntiSpywareInfo> AntiSpywareInfo { get; set; }

        /// <summary>
        /// Gets or sets the firewall info.
        /// </summary>
        /// <value>
        /// The firewall info.
        /// </value>
        public List<FirewallInfo> FirewallInfo { get; set; }

        /// <summary>
        /// Gets or sets the MS products license info.
        /// </summary>
        /// <value>
        /// The MS products license info.
        /// </value>
        public List<MSProductsLicenseInfo> MSProductsLicenseInfo { get; set; }

        /// <summary>
        /// Gets or sets the device event log.
        /// </summary>
        /// <value>
        /// The device event log.
        /// </value>
        public List<DeviceEventLog> DeviceEventLog { get; set; }

        /// <summary>
        /// Gets or sets the computer WMI.
        /// </summary>
        /// <value>
        /// The computer WMI.
        /// </value>
        public WMIChild DC_Computer_WMI { get; set; }

        /// <summary>
        /// Gets or sets the WMI info items.
        /// </summary>
        /// <value>
        /// The WMI info items.
        /// </value>
        public List<WMIInfo> WMIInfoItems { get; set; }

        /// <summary>
        /// Gets or sets the reg info items.
        /// </summary>
        /// <value>
        /// The reg info items.
        /// </value>
        public List<RegInfo> RegInfoItems { get; set; }

        /// <summary>
        /// Gets or sets the sNMP object items.
        /// </summary>
        /// <value>
        /// The sNMP object items.
        /// </value>
        public List<SNMPObjectItem> SNMPObjectItems { get; set; }

        /// <summary>
        /// Gets or sets the SSH info items.
        /// </summary>
        /// <value>
        /// The SSH info items.
        /// </value>
        public List<SSHInfo> SSHInfoItems { get; set; }

        /// <summary>
        /// Gets or sets the desktop monitors.
        /// </summary>
        /// <value>
        /// The desktop monitors.
        /// </value>
        public List<WmiMonitorID> DesktopMonitors { get; set; }

        /// <summary>
        /// Gets or sets the hotfix.
        /// </summary>
        /// <value>
        /// The hotfix.
        /// </value>
        public List<Hotfix> Hotfix { get; set; }

        /// <summary>
        /// Gets or sets the software.
        /// </summary>
        /// <value>
        /// The software.
        /// </value>
        public List<Software> Software { get; set; }
    }

    /// <summary>
    /// PortInfo
    /// </summary>
    [Serializable]
    public class PortInfo
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the type of the port.
        /// </summary>
        /// <value>
        /// The type of the port.
        /// </value>
        public string PortType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is open.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is open; otherwise, <c>false</c>.
        /// </value>
        public bool IsOpen { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// AntiVirusInfo
    /// </summary>
    [Serializable]
    public class AntiVirusInfo
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [up to date].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [up to date]; otherwise, <c>false</c>.
        /// </value>
        public bool UpToDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AntiVirusInfo"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// AntiSpywareInfo
    /// </summary>
    [Serializable]
    public class AntiSpywareInfo
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [up to date].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [up to date]; otherwise, <c>false</c>.
        /// </value>
        public bool UpToDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AntiSpywareInfo"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// FirewallInfo
    /// </summary>
    [Serializable]
    public class FirewallInfo
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [up to date].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [up to date]; otherwise, <c>false</c>.
        /// </value>
        public bool UpToDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FirewallInfo"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// MSProductsLicenseInfo
    /// </summary>
    [Serializable]
    public class MSProductsLicenseInfo
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the product key.
        /// </summary>
        /// <value>
        /// The product key.
        /// </value>
        public string ProductKey { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// SNMPObjectItem
    /// </summary>
    [Serializable]
    public class SNMPObjectItem
    {
        /// <summary>
        /// Gets or sets the oid.
        /// </summary>
        /// <value>
        /// The oid.
        /// </value>
        public string OID { get; set; }

        /// <summary>
        /// Gets or sets the name of the oid.
        /// </summary>
        /// <value>
        /// The name of the oid.
        /// </value>
        public string OIDName { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value>
        /// The type of the object.
        /// </value>
        public string ObjectType { get; set; }

        /// <summary>
        /// Gets or sets the octet string.
        /// </summary>
        /// <value>
        /// The octet string.
        /// </value>
        public string OctetString { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// EventLog
    /// </summary>
    [Serializable]
    public class DeviceEventLog
    {
        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public string User { get; set; }

        /// <summary>
        /// Gets or sets the UID.
        /// </summary>
        /// <value>
        /// The UID.
        /// </value>
        public int Uid { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets the record.
        /// </summary>
        /// <value>
        /// The record.
        /// </value>
        public int Record { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the log.
        /// </summary>
        /// <value>
        /// The log.
        /// </value>
        public string Log { get; set; }

        /// <summary>
        /// Gets or sets the type of the event.
        /// </summary>
        /// <value>
        /// The type of the event.
        /// </value>
        public string Event_type { get; set; }

        /// <summary>
        /// Gets or sets the event date.
        /// </summary>
        /// <value>
        /// The event date.
        /// </value>
        public DateTime Event_date { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// Hot fixes
    /// </summary>
    [Serializable]
    public class Hotfix
    {
        /// <summary>
        /// Gets or sets the hot fix ID.
        /// </summary>
        /// <value>
        /// The hot fix ID.
        /// </value>
        public string HotFixID { get; set; }

        /// <summary>
        /// Gets or sets the installed by.
        /// </summary>
        /// <value>
        /// The installed by.
        /// </value>
        public string InstalledBy { get; set; }

        /// <summary>
        /// Gets or sets the installed on.
        /// </summary>
        /// <value>
        /// The installed on.
        /// </value>
        public DateTime? InstalledOn { get; set; }

        /// <summary>
        /// Gets or sets the service pack in effect.
        /// </summary>
        /// <value>
        /// The service pack in effect.
        /// </value>
        public string ServicePackInEffect { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// SoftwareAudit
    /// </summary>
    [Serializable]
    public class Software
    {
        /// <summary>
        /// Gets or sets the software inst ID.
        /// </summary>
        /// <value>
        /// The software inst ID.
        /// </value>
        public string SoftwareInstID { get; set; }

        /// <summary>
        /// Gets or sets the name of the software.
        /// </summary>
        /// <value>
        /// The name of the software.
        /// </value>
        public string SoftwareName { get; set; }

        /// <summary>
        /// Gets or sets the inst date.
        /// </summary>
        /// <value>
        /// The inst date.
        /// </value>
        public string InstDate { get; set; }

        /// <summary>
        /// Gets or sets the software version.
        /// </summary>
        /// <value>
        /// The software version.
        /// </value>
        public string Software_version { get; set; }

        /// <summary>
        /// Gets or sets the support URL.
        /// </summary>
        /// <value>
        /// The support URL.
        /// </value>
        public string SupportURL { get; set; }

        /// <summary>
        /// Gets or sets the update URL.
        /// </summary>
        /// <value>
        /// The update URL.
        /// </value>
        public string UpdateURL { get; set; }

        /// <summary>
        /// Gets or sets the publisher.
        /// </summary>
        /// <value>
        /// The publisher.
        /// </value>
        public string Publisher { get; set; }

        /// <summary>
        /// Gets or sets the install location.
        /// </summary>
        /// <value>
        /// The install location.
        /// </value>
        public string InstallLocation { get; set; }

        /// <summary>
        /// Gets or sets the product ID.
        /// </summary>
        /// <value>
        /// The product ID.
        /// </value>
        public string ProductID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is64 bit].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is64 bit]; otherwise, <c>false</c>.
        /// </value>
        public bool Is64Bit { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// RegInfo
    /// </summary>
    public class RegInfo
    {
        /// <summary>
        /// Gets the reg sub keys.
        /// </summary>
        /// <value>
        /// The reg sub keys.
        /// </value>
        public List<RegSubKey> RegSubKeys
        {
            // Get-only with no setter: XmlSerializer fills this by adding to the existing list, so
            // the list must be created in the field initializer.
            get
            {
                // The same list instance is always returned, so callers that add items change this
                // RegInfo.
                return regSubKeys;
            }
        }

        /// <summary>
        /// The reg sub keys
        /// </summary>
        private List<RegSubKey> regSubKeys = new List<RegSubKey>();

        /// <summary>
        /// Gets or sets the registry hive.
        /// </summary>
        /// <value>
        /// The registry hive.
        /// </value>
        public string RegistryHive { get; set; }

        /// <summary>
        /// Gets or sets the key path.
        /// </summary>
        /// <value>
        /// The key path.
        /// </value>
        public string KeyPath { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// RegSubKey
    /// </summary>
    public class RegSubKey
    {
        /// <summary>
        /// Gets the reg saub key values.
        /// </summary>
        /// <value>
        /// The reg saub key values.
        /// </value>
        public List<RegSubKeyValue> RegSubKeyValues { get { return regSubKeyValues; } }

        /// <summary>
        /// The reg saub key values
        /// </summary>
        private List<RegSubKeyValue> regSubKeyValues = new List<RegSubKeyValue>();

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// RegSubKeyValue
    /// </summary>
    public class RegSubKeyValue
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the value.
        /// </summary>
        /// <value>
        /// The type of the value.
        /// </value>
        public RegValueType ValueType { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// Scan status request
    /// </summary>
    public class ScanStatusRequest
    {
        /// <summary>
        /// Sets or gets the Network_scan_que_id
        /// </summary>
        /// <value>
        /// The network_scan_que_id.
        /// </value>
        public int Network_scan_que_id { get; set; }

        /// <summary>
        /// Sets or gets the Status
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public string Status { get; set; }
    }

    /// <summary>
    /// WMIInfo
    /// </summary>
    public class WMIInfo
    {
        /// <summary>
        /// Gets the WMI children.
        /// </summary>
        /// <value>
        /// The WMI children.
        /// </value>
        public List<WMIChild> WMIChildren
        {
            // Get-only, like RegInfo.RegSubKeys, and depends on the initialized field for
            // deserialization.
            get
            {
                // Returns the shared list instance; there is no defensive copy.
                return wMIChildren;
            }
        }

        /// <summary>
        /// The WMI children
        /// </summary>
        private List<WMIChild> wMIChildren = new List<WMIChild>();

        /// <summary>
        /// Gets or sets the WMI class.
        /// </summary>
        /// <value>
        /// The WMI class.
        /// </value>
        public string WMIClass { get; set; }

        /// <summary>
        /// Gets or sets the WMI query.
        /// </summary>
        /// <value>
        /// The WMI query.
        /// </value>
        public string WMIQuery { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }

    /// <summary>
    /// WMIChild
    /// </summary>
    public class WMIChild
    {
        /// <summary>
        /// Gets the WMI property items.
        /// </summary>
        /// <value>
        /// The WMI property items.
        /// </value>
        public List<ZENMEZOPropertyData> WMIPropertyItems
        {
            // Get-only, filled in place; the field initializer keeps it non-null even after
            // deserialization.
            get
            {
                // The same instance is returned each time, so property items added by callers
                // persist on this child.
                return wMIPropertyItems;
            }
        }

        /// <summary>
        /// The wMI property items
        /// </summary>
        private List<ZENMEZOPropertyData> wMIPropertyItems = new List<ZENMEZOPropertyData>();

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the delta.
        /// </summary>
        /// <value>
        /// The type of the delta.
        /// </value>
        public DeltaType DeltaType { get; set; }
    }
}
