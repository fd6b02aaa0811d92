using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Net
{
    /// <summary>
    /// This class holds helper methods for working with IP addresses.  
    /// Including checking for private addresses according to RFC 1918 is
    /// a particular concern.
    /// </summary>
    public static class IPAddressHelper
    {

        public static List<String> GetMyIpAddresses()
        {
            List<String> myIpAddressList = new List<String>();

            //get all net adapters
            foreach (NetworkInterface netIf in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netIf.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || netIf.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation addr in netIf.GetIPProperties().UnicastAddresses)
                    {
                        if (addr.Address.AddressFamily == AddressFamily.InterNetworkV6 || addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            myIpAddressList.Add(addr.Address.ToString());
                        }
                    }
                }
            }

            return myIpAddressList;
        }

        public static bool IsIpv4Address(String addr)
        {
            IPAddress ip = null;

            try
            {
                ip = IPAddress.Parse(addr);
            }
            catch (Exception)
            {
                //eat this exception to return the correct addrfamily result
            }

            if (ip == null) return false;

            return ip.AddressFamily == AddressFamily.InterNetwork;
        }

        public static bool IsIpv6Address(String addr)
        {
            IPAddress ip = null;

            try
            {
                ip = IPAddress.Parse(addr);
            }
            catch (Exception)
            {
                //eat this exception to return the correct addrfamily result
            }

            if (ip == null) return false;

            return ip.AddressFamily == AddressFamily.InterNetworkV6;
        }

        /// <summary>
        /// This method returns true if the address given is matches those of the reserved block specified in RFC 1918.
        /// </summary>
        public static bool IsPrivateIP(String ipAddress)
        {
            // Checks for null input value.  Will return an exception if null.
            Contract.IsNotNullOrWhitespace(ipAddress, "ipAddress");

            //Try to parse the Ip addresss.  This method does not throw an exception if invalid.
            System.Net.IPAddress convertedAdrs = null;
            if (System.Net.IPAddress.TryParse(ipAddress, out convertedAdrs))
            {
                return IsPrivateIP(convertedAdrs);
            }
            else
            {
                if (ipAddress.Equals("localhost", StringComparison.InvariantCultureIgnoreCase))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// This method returns true if the address given is matches those of the reserved block specified in RFC 1918, with IPAddress passed as an argument.
        /// </summary>
        public static bool IsPrivateIP(System.Net.IPAddress ipAddress)
        {
            // Checks for null input value.  Will return an exception if null.
            Contract.IsNotNull(ipAddress, @"ipAddress");

            if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                if (ipAddress.IsIPv6SiteLocal)
                    return true;
                return ipAddress.IsIPv6LinkLocal;
            }

            //Check if this Ip is in a Private range based on RFC 1918
            System.Byte[] ip = ipAddress.GetAddressBytes();

            //If this address is too short to be IPv4, it is not private.
            if (ip.Length < 4)
                return false;

            switch (ip[0])
            {
                case 10:
                    return true;
                case 172:
                    return ip[1] >= 16 && ip[1] < 32;
                case 192:
                    return ip[1] == 168;
                case 127:
                    return ip[1] == 0 && ip[2] == 0 && ip[3] == 1;
                default:
                    return false;
            }
        }
    }
}
