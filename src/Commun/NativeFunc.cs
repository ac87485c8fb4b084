using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace XSpliteS.Commun
{
    /// <summary>
    /// 本机网络信息与ARP查询, for the LAN search of the device IP dialog.
    /// </summary>
    public static class NativeFunc
    {
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(int destIp, int srcIp, byte[] macAddr, ref uint macLen);

        /// <summary>
        /// The IPv4 addresses of the interfaces that are up, loopback left out.
        /// </summary>
        public static List<string> GetLocalIPAddress()
        {
            List<string> list = new List<string>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation addr in nic.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(addr.Address))
                    {
                        list.Add(addr.Address.ToString());
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// "XX:XX:XX:XX:XX:XX" of the host that answers ARP for ip, or "00:00:00:00:00:00".
        /// </summary>
        public static string GetMacAddress(string ip)
        {
            byte[] mac = new byte[6];
            try
            {
                uint len = (uint)mac.Length;
                int dest = BitConverter.ToInt32(IPAddress.Parse(ip).GetAddressBytes(), 0);
                if (SendARP(dest, 0, mac, ref len) != 0)
                {
                    mac = new byte[6];
                }
            }
            catch (Exception err)
            {
                // no ARP service (not Windows) or a malformed address: no answer
                Console.WriteLine(err.Message);
                mac = new byte[6];
            }
            return BitConverter.ToString(mac).Replace('-', ':');
        }
    }
}
