/*
 * Holds a device IP string and whether that device is connected.
 */
using System.Net.Sockets;

namespace XSpliteS.Model
{
    public class DevConnectionStatus
    {
        public string devIp;
        public bool bConnectStatus;
    }
}
