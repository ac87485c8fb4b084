/*
 * Stand-in network end of a device: listens on one loopback address and hands each complete
 * "<...>" request to a handler, writing its reply in one write. Not part of the program.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SplicerStandIn
{
    public class StandInServer
    {
        private readonly Func<string, string> m_handler;
        private TcpListener m_listener;
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        public int Port { get; private set; }

        /// <summary>
        /// Called with a connection and the text that is not a bracketed request (the firmware
        /// loader's commands); returns true when it is done with the connection, which is closed.
        /// </summary>
        public Func<TcpClient, string, bool> PlainHandler;

        /// <summary>
        /// Called first for each new connection; returns true when it served the connection
        /// itself (the firmware loader), which is then closed.
        /// </summary>
        public Func<TcpClient, bool> ConnectionHandler;

        public StandInServer(Func<string, string> handler)
        {
            m_handler = handler;
        }

        /// <summary>
        /// Listens on address:port (port 0: a free one, kept for later restarts).
        /// </summary>
        public void Start(string address, int port)
        {
            IPAddress ip = IPAddress.Parse(address);
            if (!IPAddress.IsLoopback(ip))
            {
                throw new ArgumentException("the stand-in listens on loopback addresses only: " + address);
            }
            m_listener = new TcpListener(ip, port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            Thread accept = new Thread(Accept) { IsBackground = true };
            accept.Start(m_listener);
        }

        /// <summary>
        /// Listens on address:port instead, as a device does after its address changed; open
        /// connections stay. False when it cannot listen there (not loopback, port taken), and
        /// the old address stays.
        /// </summary>
        public bool Move(string address, int port)
        {
            TcpListener old = m_listener;
            IPEndPoint now = (IPEndPoint)old.LocalEndpoint;
            IPAddress ip;
            if (IPAddress.TryParse(address, out ip) && ip.Equals(now.Address) && port == now.Port)
            {
                return true;
            }
            try
            {
                Start(address, port);
            }
            catch (Exception)
            {
                m_listener = old;
                return false;
            }
            old.Stop();
            return true;
        }

        public void Stop()
        {
            if (m_listener != null)
            {
                m_listener.Stop();
                m_listener = null;
            }
            lock (m_clients)
            {
                foreach (TcpClient client in m_clients)
                {
                    client.Close();
                }
                m_clients.Clear();
            }
        }

        private void Accept(object state)
        {
            TcpListener listener = (TcpListener)state;
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (m_clients)
                    {
                        m_clients.Add(client);
                    }
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        private void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            NetworkStream stream = client.GetStream();
            byte[] buf = new byte[65536];
            StringBuilder pending = new StringBuilder();
            try
            {
                if (ConnectionHandler != null && ConnectionHandler(client))
                {
                    return;
                }
                while (true)
                {
                    int count = stream.Read(buf, 0, buf.Length);
                    if (count <= 0)
                    {
                        break;
                    }
                    pending.Append(Encoding.UTF8.GetString(buf, 0, count));
                    string text = pending.ToString();
                    if (text.TrimStart().Length > 0 && text.TrimStart()[0] != '<')
                    {
                        pending.Clear();
                        if (PlainHandler != null && PlainHandler(client, text.Trim()))
                        {
                            return;
                        }
                        continue;
                    }
                    int end;
                    while ((end = text.IndexOf('>')) >= 0)
                    {
                        int start = text.IndexOf('<');
                        string request = text.Substring(start + 1, end - start - 1);
                        text = text.Substring(end + 1);
                        byte[] reply = Encoding.UTF8.GetBytes(m_handler(request));
                        stream.Write(reply, 0, reply.Length);
                    }
                    pending.Clear().Append(text);
                }
            }
            catch (Exception)
            {
                // connection closed
            }
            finally
            {
                client.Close();
                lock (m_clients)
                {
                    m_clients.Remove(client);
                }
            }
        }
    }
}
