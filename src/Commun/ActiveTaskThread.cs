using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace XSpliteS.Commun
{
    /// <summary>
    /// status false: the link dropped; true: the device answers again. signalChanged: the
    /// device's input entry changed.
    /// </summary>
    public delegate void DeviceStatusEventHandler(object sender, bool status, bool signalChanged);

    /// <summary>
    /// One keep-alive probe of a live link; false when the device does not answer.
    /// </summary>
    public delegate bool HeartbeatProbe(ActiveTaskThread task, ref bool signalChanged);

    /// <summary>
    /// 设备链路任务: one TCP link to a device and its worker thread. Commands go through
    /// SendDataCmdXY under the link's lock (SyncRoot); the worker reconnects a dropped link every
    /// reconnect interval and, while the link is watched by DevicesKeepAliveTool and the
    /// heartbeat is on, probes it once a second and raises DeviceStatusEvent.
    /// The firmware loader's frames (RecvDataXY, SendDataXY) follow shared/PROTOCOL.md.
    /// </summary>
    public class ActiveTaskThread
    {
        private const int HEARTBEAT_MS = 1000;
        private const int CONNECT_TIMEOUT_MS = 1000;
        private const int FRAME_SIZE = 1024;
        private const byte FRAME_STX = 0x02;
        private const byte FRAME_ACK = 0x06;
        private const byte FRAME_NAK = 0x15;
        private const byte LOADER_READY = 0x43;    // 'C'

        private uint m_devId;
        private string m_ip = "";
        private int m_port;
        private TcpClient m_client;
        private NetworkStream m_stream;
        private Thread m_thread;
        private ManualResetEvent m_stopEvent;
        private readonly object m_taskLock = new object();
        private int m_reconnectSeconds = 20;
        private int m_reconnectTries = 0;
        private int m_triesLeft = 0;
        private bool m_reportedDown = false;
        private byte m_frameSeq = 1;    // the loader's next frame number: 1 on each new link

        /// <summary>
        /// The link's lock: one command and its reply at a time.
        /// </summary>
        public readonly object SyncRoot = new object();

        /// <summary>
        /// Set while DevicesKeepAliveTool watches this link.
        /// </summary>
        public bool KeepAlive { get; set; }

        /// <summary>
        /// The keep-alive probe; without one a link counts as alive while it is open.
        /// </summary>
        public HeartbeatProbe Probe { get; set; }

        public event DeviceStatusEventHandler DeviceStatusEvent;

        public uint DevId
        {
            get { return m_devId; }
        }

        public void SetAddr(uint devId, string ip, int port)
        {
            lock (SyncRoot)
            {
                if (ip != m_ip || port != m_port)
                {
                    Close();
                }
                m_devId = devId;
                m_ip = ip;
                m_port = port;
            }
        }

        /// <summary>
        /// "ip:port"
        /// </summary>
        public string GetAddr()
        {
            return m_ip + ":" + m_port.ToString();
        }

        public bool IsConnected()
        {
            TcpClient client = m_client;
            return client != null && client.Connected;
        }

        public bool MakeConnection(int timeoutMs)
        {
            lock (SyncRoot)
            {
                Close();
                m_client = TcpLink.Connect(m_ip, m_port, timeoutMs);
                m_stream = m_client == null ? null : m_client.GetStream();
                m_frameSeq = 1;
                return m_client != null;
            }
        }

        public void Close()
        {
            lock (SyncRoot)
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
        /// The worker's reconnect interval in seconds (0: no reconnect) and how many tries it
        /// makes after a drop (0: no limit).
        /// </summary>
        public void SetTimeOut_Reconnect_InternalTime(int seconds, int tries = 0)
        {
            m_reconnectSeconds = seconds;
            m_reconnectTries = tries;
        }

        public void StartTask()
        {
            lock (m_taskLock)
            {
                if (m_thread != null)
                {
                    return;
                }
                ManualResetEvent stop = new ManualResetEvent(false);
                m_stopEvent = stop;
                m_reportedDown = false;
                m_thread = new Thread(() => Run(stop));
                m_thread.IsBackground = true;
                m_thread.Start();
            }
        }

        /// <summary>
        /// Stops the worker and releases the socket; StartTask starts it again. The wait for the
        /// worker is bounded: it may be inside a status handler that waits for this caller.
        /// </summary>
        public void StopTask()
        {
            Thread thread;
            lock (m_taskLock)
            {
                thread = m_thread;
                m_thread = null;
                if (m_stopEvent != null)
                {
                    m_stopEvent.Set();
                }
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(HEARTBEAT_MS + CONNECT_TIMEOUT_MS);
            }
            Close();
        }

        private void RaiseStatus(bool status, bool signalChanged)
        {
            DeviceStatusEventHandler handler = DeviceStatusEvent;
            if (handler != null)
            {
                handler(this, status, signalChanged);
            }
        }

        private bool ProbeLink(ref bool signalChanged)
        {
            HeartbeatProbe probe = Probe;
            if (probe != null)
            {
                return probe(this, ref signalChanged);
            }
            lock (SyncRoot)
            {
                try
                {
                    // readable with nothing to read: the peer closed the link
                    return IsConnected() && !(m_client.Client.Poll(0, SelectMode.SelectRead) && m_client.Available == 0);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        private void Run(ManualResetEvent stop)
        {
            int sinceTry = 0;
            while (!stop.WaitOne(HEARTBEAT_MS))
            {
                bool watched = KeepAlive;
                if (watched && !DevicesKeepAliveTool.GetInst().IsHeartbeatEnabled())
                {
                    continue;
                }
                bool changed = false;
                if (IsConnected())
                {
                    if (!watched)
                    {
                        continue;
                    }
                    if (ProbeLink(ref changed))
                    {
                        if (m_reportedDown || changed)
                        {
                            m_reportedDown = false;
                            RaiseStatus(true, changed);
                        }
                        continue;
                    }
                    Close();
                }
                if (watched && !m_reportedDown)
                {
                    m_reportedDown = true;
                    m_triesLeft = m_reconnectTries;
                    sinceTry = 0;
                    RaiseStatus(false, false);
                    continue;
                }
                sinceTry += HEARTBEAT_MS;
                if (m_reconnectSeconds <= 0 || sinceTry < m_reconnectSeconds * 1000 || (m_reconnectTries > 0 && m_triesLeft <= 0 && watched))
                {
                    continue;
                }
                sinceTry = 0;
                m_triesLeft--;
                lock (SyncRoot)
                {
                    // a stopped task leaves the link closed
                    if (stop.WaitOne(0) || !MakeConnection(CONNECT_TIMEOUT_MS))
                    {
                        continue;
                    }
                }
                if (watched && ProbeLink(ref changed))
                {
                    m_reportedDown = false;
                    RaiseStatus(true, changed);
                }
            }
        }

        /// <summary>
        /// Reads whatever is waiting on the link without blocking.
        /// </summary>
        private void Drain()
        {
            byte[] buf = new byte[4096];
            while (m_client.Available > 0 && m_stream.Read(buf, 0, buf.Length) > 0)
            {
            }
        }

        /// <summary>
        /// Reads until text holds `records` complete "&lt;...&gt;" records (or, for an unbracketed
        /// reply, anything at all) or the time is up; false on timeout or a closed link.
        /// </summary>
        public bool RecvReply(StringBuilder text, int records, int timeoutMs)
        {
            lock (SyncRoot)
            {
                byte[] buf = new byte[4096];
                DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
                try
                {
                    while (IsConnected())
                    {
                        string now = text.ToString().TrimStart();
                        if (now.Length > 0 && (now[0] != '<' ? true : CountRecords(now) >= records))
                        {
                            return true;
                        }
                        int left = (int)(end - DateTime.Now).TotalMilliseconds;
                        if (left <= 0 || !m_client.Client.Poll(left * 1000, SelectMode.SelectRead))
                        {
                            return false;
                        }
                        int count = m_stream.Read(buf, 0, buf.Length);
                        if (count <= 0)
                        {
                            Close();
                            return false;
                        }
                        text.Append(Encoding.UTF8.GetString(buf, 0, count));
                    }
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                    Close();
                }
                return false;
            }
        }

        private static int CountRecords(string text)
        {
            int count = 0;
            foreach (char c in text)
            {
                if (c == '>')
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Sends data and waits for the reply; true when it names cmd and does not say err.
        /// </summary>
        public bool SendDataCmdXY(string cmd, string data, ref string reply, int timeoutMs)
        {
            lock (SyncRoot)
            {
                reply = "";
                if (!IsConnected())
                {
                    return false;
                }
                StringBuilder text = new StringBuilder();
                try
                {
                    Drain();
                    byte[] bytes = Encoding.UTF8.GetBytes(data);
                    m_stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                    Close();
                    return false;
                }
                bool got = RecvReply(text, 1, timeoutMs);
                reply = text.ToString().Trim();
                if (!got)
                {
                    return false;
                }
                string[] fields = reply.TrimStart('<').Split(new char[] { ',', ':', '>' });
                return fields[0] == cmd && (fields.Length < 2 || fields[1] != "err");
            }
        }

        /// <summary>
        /// Loader mode: 1 when the device's 'C' arrived within the time, 0 on timeout, -1 on a
        /// closed link.
        /// </summary>
        public int RecvDataXY(int timeoutMs)
        {
            lock (SyncRoot)
            {
                if (!IsConnected())
                {
                    return -1;
                }
                byte[] one = new byte[1];
                DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
                try
                {
                    while (true)
                    {
                        int left = (int)(end - DateTime.Now).TotalMilliseconds;
                        if (left <= 0 || !m_client.Client.Poll(left * 1000, SelectMode.SelectRead))
                        {
                            return 0;
                        }
                        if (m_stream.Read(one, 0, 1) <= 0)
                        {
                            Close();
                            return -1;
                        }
                        if (one[0] == LOADER_READY)
                        {
                            return 1;
                        }
                    }
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                    Close();
                    return -1;
                }
            }
        }

        private static ushort Crc16Xmodem(byte[] data, int offset, int len)
        {
            ushort crc = 0;
            for (int i = offset; i < offset + len; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Waits for the loader's answer to a frame: ACK true, NAK or timeout false ('C' skipped).
        /// </summary>
        private bool WaitAck(int timeoutMs)
        {
            byte[] one = new byte[1];
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (true)
            {
                int left = (int)(end - DateTime.Now).TotalMilliseconds;
                if (left <= 0 || !m_client.Client.Poll(left * 1000, SelectMode.SelectRead))
                {
                    return false;
                }
                if (m_stream.Read(one, 0, 1) <= 0)
                {
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
                if (one[0] == FRAME_ACK)
                {
                    return true;
                }
                if (one[0] == FRAME_NAK)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends len bytes of data to the loader in numbered frames, each sent again on NAK or
        /// timeout up to retries times. The numbering goes on from the link's previous call, so
        /// an image may go out in several calls. reply tells where it stopped.
        /// </summary>
        public bool SendDataXY(byte[] data, int len, ref string reply, int retries, int timeoutMs)
        {
            lock (SyncRoot)
            {
                if (!IsConnected())
                {
                    reply = "no link";
                    return false;
                }
                try
                {
                    Drain();
                    for (int offset = 0; offset < len; offset += FRAME_SIZE, m_frameSeq++)
                    {
                        byte seq = m_frameSeq;
                        int size = Math.Min(FRAME_SIZE, len - offset);
                        List<byte> frame = new List<byte>(size + 7);
                        frame.Add(FRAME_STX);
                        frame.Add(seq);
                        frame.Add((byte)(0xFF - seq));
                        frame.Add((byte)(size >> 8));
                        frame.Add((byte)(size & 0xFF));
                        for (int i = 0; i < size; i++)
                        {
                            frame.Add(data[offset + i]);
                        }
                        ushort crc = Crc16Xmodem(data, offset, size);
                        frame.Add((byte)(crc >> 8));
                        frame.Add((byte)(crc & 0xFF));
                        byte[] bytes = frame.ToArray();
                        int tries = 0;
                        do
                        {
                            if (++tries > retries)
                            {
                                reply = string.Format("frame at {0} refused", offset);
                                return false;
                            }
                            m_stream.Write(bytes, 0, bytes.Length);
                        } while (!WaitAck(timeoutMs));
                    }
                    reply = string.Format("sent {0}", len);
                    return true;
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                    reply = err.Message;
                    Close();
                    return false;
                }
            }
        }
    }
}
