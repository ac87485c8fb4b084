using System;
using System.Net.Sockets;

namespace XSpliteS.Commun
{
    /// <summary>
    /// 简单的TCP客户端: one link to one address, used by the USB decoder card model.
    /// </summary>
    public class XCommAgent
    {
        private uint m_id;
        private string m_ip = "";
        private int m_port;
        private TcpClient m_client;
        private NetworkStream m_stream;

        /// <summary>
        /// A different address drops the link to the old one.
        /// </summary>
        public void SetAddr(uint id, string ip, int port)
        {
            if (ip != m_ip || port != m_port)
            {
                Close();
            }
            m_id = id;
            m_ip = ip;
            m_port = port;
        }

        public bool IsConnected()
        {
            return m_client != null && m_client.Connected;
        }

        public bool MakeConnection(int timeoutMs)
        {
            Close();
            m_client = TcpLink.Connect(m_ip, m_port, timeoutMs);
            m_stream = m_client == null ? null : m_client.GetStream();
            return m_client != null;
        }

        /// <summary>
        /// The bytes sent, or 0 when there is no link or the write fails.
        /// </summary>
        public int SendData(byte[] buf, int len)
        {
            try
            {
                if (!IsConnected())
                {
                    return 0;
                }
                m_stream.Write(buf, 0, len);
                return len;
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                Close();
                return 0;
            }
        }

        /// <summary>
        /// Waits up to timeoutMs for one burst of at most len bytes; len becomes the count read.
        /// On timeout it returns 0 and leaves len as it was; on a closed link, -1.
        /// </summary>
        public int RecvData(byte[] buf, ref int len, int timeoutMs)
        {
            try
            {
                if (!IsConnected())
                {
                    return -1;
                }
                if (!m_client.Client.Poll(timeoutMs * 1000, SelectMode.SelectRead))
                {
                    return 0;
                }
                int count = m_stream.Read(buf, 0, Math.Min(len, buf.Length));
                if (count <= 0)
                {
                    Close();
                    return -1;
                }
                len = count;
                return count;
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                Close();
                return -1;
            }
        }

        public void Close()
        {
            if (m_client != null)
            {
                m_client.Close();
            }
            m_client = null;
            m_stream = null;
        }
    }

    /// <summary>
    /// TCP connect with a time limit.
    /// </summary>
    static class TcpLink
    {
        public static TcpClient Connect(string ip, int port, int timeoutMs)
        {
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult ar = client.BeginConnect(ip, port, null, null);
                if (ar.AsyncWaitHandle.WaitOne(timeoutMs) && client.Connected)
                {
                    client.EndConnect(ar);
                    client.NoDelay = true;
                    return client;
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
            }
            client.Close();
            return null;
        }
    }
}
