/*
 * Stand-in for one splicer device: it keeps the device's state and answers the requests of the
 * device protocol (shared/PROTOCOL.md section 1, also at the top of src/Model/SeldeNexSDK.cs)
 * from it. A set changes the state, a get reports it; after sip the device listens on its new
 * address and port (loopback only). Not part of the program.
 *
 *   <gver> <gstat> <gmode> <smode,M> <gres> <sres,11 values> <gin> <gout,ch> <sout,ch,12 values>
 *   <sframe,ch,l,t,r,b> <sdisp,mask> <swin,winId,srcId,full,hs,vs,he,ve,pixh,pixv,R1..R4>
 *   <cwin,winId> <gwin> <ssave,id> <scall,id> <gip> <sip,ip,gateway,mask,mac,port> <sedid,len,HEX>
 * Replies: <cmd,ok,...> or <cmd,err,code> (1 bad arguments, 2 unknown command, 3 out of range
 * or empty slot); a list repeats <cmd,ok,count,...> per row.
 *
 * Firmware loader (not bracketed): "upgrade:<size>" is answered "upgrade:ok", the link is closed
 * and every later connection is the loader (it sends 'C' at once and answers no request) until
 * it took the chip image of size bytes; "fpgaupgrade"
 * is answered "fpgaupgrade:ok" and the loader runs on the same link until it closes. The loader
 * sends 'C' about once a second while idle and answers each frame (0x02, seq, 0xFF-seq, length
 * big-endian, data, CRC-16/XMODEM big-endian) with ACK 0x06 or NAK 0x15. A complete image clears
 * its DEVICE_STATUS bit (chip 0x02, FPGA 0x04), which the start set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace SplicerStandIn
{
    public class SplicerDevice
    {
        public const int OUTPUT_COUNT = 4;
        public const int SCENE_SLOTS = 16;
        const int MODE_MAX = 4;

        class Output
        {
            public string[] Values = { "0", "0", "0", "0", "0", "0", "0", "1", "1", "0", "0" };   // valid .. rotation
            public string[] Frame = { "0", "0", "0", "0" };                                       // left top right bottom
            public Output Copy() { return new Output() { Values = (string[])Values.Clone(), Frame = (string[])Frame.Clone() }; }
        }

        class Scene
        {
            public string[] Resolution;
            public Output[] Outputs;
            public uint DisplayMask;
            public SortedDictionary<uint, string[]> Windows;
        }

        private readonly object m_lock = new object();
        public int Mode;
        public string[] Resolution = { "1920", "1080", "2200", "1125", "88", "4", "44", "5", "1", "1", "60" };
        public bool InputValid = true;
        public uint InputResH = 1920;
        public uint InputResV = 1080;
        public string InputType = "HDMI";
        private Output[] m_outputs = Enumerable.Range(0, OUTPUT_COUNT).Select(i => new Output()).ToArray();
        public uint DisplayMask;
        private SortedDictionary<uint, string[]> m_windows = new SortedDictionary<uint, string[]>();
        private Dictionary<int, Scene> m_scenes = new Dictionary<int, Scene>();
        public string Ip = "127.0.0.1", Gateway = "127.0.0.1", Mask = "255.0.0.0", Mac = "00-0C-50-A8-01-14", Port = "0";
        public string Version = "V1.0.0";
        /// <summary>
        /// Moves the device's listener to a new address and port after sip; false when it cannot.
        /// </summary>
        public Func<string, int, bool> Listen;
        public string Id = "";
        public int Status;
        public byte[] Edid = new byte[0];
        public byte[] ChipImage;
        public byte[] FpgaImage;
        private int m_chipSize = -1;

        public const int STATUS_CHIP = 0x02;
        public const int STATUS_FPGA = 0x04;
        const byte LOADER_READY = 0x43, STX = 0x02, ACK = 0x06, NAK = 0x15;

        public int WindowCount
        {
            get { lock (m_lock) { return m_windows.Count; } }
        }

        public string Reply(string cmd, params object[] fields)
        {
            StringBuilder text = new StringBuilder("<" + cmd + ",ok");
            foreach (object f in fields)
            {
                text.Append(',').Append(Convert.ToString(f, CultureInfo.InvariantCulture));
            }
            return text.Append('>').ToString();
        }

        static string Err(string cmd, int code)
        {
            return "<" + cmd + ",err," + code + ">";
        }

        static bool IsNumber(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Answers one request, given without its brackets.
        /// </summary>
        public string Handle(string request)
        {
            string[] f = request.Split(',');
            string cmd = f[0];
            string[] a = f.Skip(1).ToArray();
            lock (m_lock)
            {
                switch (cmd)
                {
                    case "gver": return Reply(cmd, Version);
                    case "gstat": return Reply(cmd, Status);
                    case "gmode": return Reply(cmd, Mode);
                    case "smode":
                        {
                            int mode;
                            if (a.Length != 1 || !int.TryParse(a[0], out mode) || mode < 0 || mode > MODE_MAX) return Err(cmd, 1);
                            Mode = mode;
                            return Reply(cmd, 0);
                        }
                    case "gres": return Reply(cmd, Resolution);
                    case "sres":
                        if (a.Length != 11 || !a.All(IsNumber)) return Err(cmd, 1);
                        Resolution = a;
                        return Reply(cmd, 0);
                    case "gin": return Reply(cmd, InputValid ? 1 : 0, InputResH, InputResV, InputType);
                    case "gout":
                        {
                            int ch = Channel(a, 1);
                            if (ch < 0) return Err(cmd, ch == -1 ? 1 : 3);
                            Output o = m_outputs[ch - 1];
                            List<object> values = new List<object>() { ch };
                            values.AddRange(o.Values);
                            values.Add((DisplayMask >> (ch - 1)) & 1);
                            values.AddRange(o.Frame);
                            return Reply(cmd, values.ToArray());
                        }
                    case "sout":
                        {
                            int ch = Channel(a, 12);
                            if (ch < 0 || !a.All(IsNumber)) return Err(cmd, ch == -2 ? 3 : 1);
                            m_outputs[ch - 1].Values = a.Skip(1).ToArray();
                            return Reply(cmd, 0);
                        }
                    case "sframe":
                        {
                            int ch = Channel(a, 5);
                            if (ch < 0 || !a.All(IsNumber)) return Err(cmd, ch == -2 ? 3 : 1);
                            m_outputs[ch - 1].Frame = a.Skip(1).ToArray();
                            return Reply(cmd, 0);
                        }
                    case "sdisp":
                        {
                            uint mask;
                            if (a.Length != 1 || !uint.TryParse(a[0], out mask)) return Err(cmd, 1);
                            DisplayMask = mask & 0xF;
                            return Reply(cmd, 0);
                        }
                    case "swin":
                        {
                            uint winId;
                            if (a.Length != 13 || !uint.TryParse(a[0], out winId) || winId == 0 || !a.Take(9).All(IsNumber)) return Err(cmd, 1);
                            m_windows[winId] = a;
                            return Reply(cmd, 0);
                        }
                    case "cwin":
                        {
                            uint winId;
                            if (a.Length != 1 || !uint.TryParse(a[0], out winId)) return Err(cmd, 1);
                            if (winId == 0) m_windows.Clear(); else m_windows.Remove(winId);
                            return Reply(cmd, 0);
                        }
                    case "gwin":
                        {
                            if (m_windows.Count == 0) return Reply(cmd, 0);
                            StringBuilder rows = new StringBuilder();
                            foreach (string[] w in m_windows.Values)
                            {
                                rows.Append(Reply(cmd, new object[] { m_windows.Count }.Concat(w.Take(9)).ToArray()));
                            }
                            return rows.ToString();
                        }
                    case "ssave":
                        {
                            int id = Slot(a);
                            if (id < 0) return Err(cmd, id == -1 ? 1 : 3);
                            m_scenes[id] = new Scene()
                            {
                                Resolution = (string[])Resolution.Clone(),
                                Outputs = m_outputs.Select(o => o.Copy()).ToArray(),
                                DisplayMask = DisplayMask,
                                Windows = new SortedDictionary<uint, string[]>(m_windows)
                            };
                            return Reply(cmd, 0);
                        }
                    case "scall":
                        {
                            int id = Slot(a);
                            if (id < 0 || !m_scenes.ContainsKey(id)) return Err(cmd, id == -1 ? 1 : 3);
                            Scene s = m_scenes[id];
                            Resolution = (string[])s.Resolution.Clone();
                            m_outputs = s.Outputs.Select(o => o.Copy()).ToArray();
                            DisplayMask = s.DisplayMask;
                            m_windows = new SortedDictionary<uint, string[]>(s.Windows);
                            return Reply(cmd, 0);
                        }
                    case "gip": return Reply(cmd, Ip, Gateway, Mask, Mac, Port);
                    case "sip":
                        {
                            int port;
                            if (a.Length != 5 || !int.TryParse(a[4], out port)) return Err(cmd, 1);
                            if (Listen != null && !Listen(a[0], port)) return Err(cmd, 1);
                            Ip = a[0]; Gateway = a[1]; Mask = a[2]; Mac = a[3]; Port = a[4];
                            return Reply(cmd, 0);
                        }
                    case "sedid":
                        {
                            int len;
                            if (a.Length != 2 || !int.TryParse(a[0], out len) || a[1].Length != 2 * len) return Err(cmd, 1);
                            try
                            {
                                Edid = Enumerable.Range(0, len).Select(i => Convert.ToByte(a[1].Substring(2 * i, 2), 16)).ToArray();
                            }
                            catch (FormatException)
                            {
                                return Err(cmd, 1);
                            }
                            return Reply(cmd, 0);
                        }
                    default:
                        return Err(cmd, 2);
                }
            }
        }

        /// <summary>
        /// The loader's start commands; true when the connection is done.
        /// </summary>
        public bool HandlePlain(TcpClient client, string text)
        {
            NetworkStream stream = client.GetStream();
            int size;
            if (text.StartsWith("upgrade:") && int.TryParse(text.Substring(8), out size) && size >= 0)
            {
                lock (m_lock)
                {
                    Status |= STATUS_CHIP;
                    m_chipSize = size;
                }
                Send(stream, "upgrade:ok");
                return true;
            }
            if (text == "fpgaupgrade")
            {
                lock (m_lock)
                {
                    Status |= STATUS_FPGA;
                }
                Send(stream, "fpgaupgrade:ok");
                byte[] image = RunLoader(client, -1, null);
                lock (m_lock)
                {
                    FpgaImage = image;
                    Status &= ~STATUS_FPGA;
                }
                Console.WriteLine("device {0}: FPGA image of {1} bytes", Id, image.Length);
                return true;
            }
            Send(stream, Err(text.Split(':')[0], 2));
            return false;
        }

        /// <summary>
        /// A new connection after "upgrade:": the loader takes the chip image on it. The device
        /// stays in its loader, answering no request, until a whole image arrived.
        /// </summary>
        public bool HandleConnection(TcpClient client)
        {
            int size;
            lock (m_lock)
            {
                size = m_chipSize;
            }
            if (size < 0)
            {
                return false;
            }
            client.GetStream().WriteByte(LOADER_READY);
            RunLoader(client, size, image =>
            {
                lock (m_lock)
                {
                    ChipImage = image;
                    Status &= ~STATUS_CHIP;
                    m_chipSize = -1;
                }
                Console.WriteLine("device {0}: chip image of {1} bytes", Id, image.Length);
            });
            return true;
        }

        static void Send(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        static ushort Crc16(List<byte> data, int offset, int len)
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
        /// Takes frames until size bytes arrived (size &lt; 0: until the link closes); whole gets
        /// the image of size bytes before its last frame is acknowledged.
        /// </summary>
        static byte[] RunLoader(TcpClient client, int size, Action<byte[]> whole)
        {
            NetworkStream stream = client.GetStream();
            List<byte> image = new List<byte>();
            List<byte> pending = new List<byte>();
            byte[] buf = new byte[8192];
            byte expect = 1;
            try
            {
                while (size < 0 || image.Count < size)
                {
                    if (!client.Client.Poll(1000000, SelectMode.SelectRead))
                    {
                        stream.WriteByte(LOADER_READY);
                        continue;
                    }
                    int count = stream.Read(buf, 0, buf.Length);
                    if (count <= 0)
                    {
                        break;
                    }
                    pending.AddRange(buf.Take(count));
                    while (pending.Count > 0 && pending[0] != STX)
                    {
                        pending.RemoveAt(0);
                    }
                    if (pending.Count < 5)
                    {
                        continue;
                    }
                    int len = (pending[3] << 8) | pending[4];
                    if (pending.Count < 7 + len)
                    {
                        continue;
                    }
                    byte seq = pending[1];
                    bool good = pending[2] == (byte)(0xFF - seq) && Crc16(pending, 5, len) == ((pending[5 + len] << 8) | pending[6 + len]);
                    if (good && seq == expect)
                    {
                        image.AddRange(pending.Skip(5).Take(len));
                        expect++;
                        if (image.Count == size)
                        {
                            whole(image.ToArray());
                        }
                    }
                    pending.RemoveRange(0, 7 + len);
                    stream.WriteByte(good && (seq == expect || seq == (byte)(expect - 1)) ? ACK : NAK);
                }
            }
            catch (Exception)
            {
                // link closed
            }
            return image.ToArray();
        }

        /// <summary>
        /// The channel of a request with count arguments: -1 malformed, -2 out of 1..4.
        /// </summary>
        static int Channel(string[] a, int count)
        {
            int ch;
            if (a.Length != count || !int.TryParse(a[0], out ch)) return -1;
            return (ch < 1 || ch > OUTPUT_COUNT) ? -2 : ch;
        }

        static int Slot(string[] a)
        {
            int id;
            if (a.Length != 1 || !int.TryParse(a[0], out id)) return -1;
            return (id < 1 || id > SCENE_SLOTS) ? -2 : id;
        }
    }
}
