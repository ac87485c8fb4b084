/*
 * Stand-in for the USB decoder card of a device: it keeps a file table, a playlist, the play
 * status, loop mode and position, network settings and a scan, and answers the requests that
 * src/Model/UsbDecoderCardModel.cs sends (shared/PROTOCOL.md section 2). Not part of the program.
 *
 *   <gfile>  one <gfile,ok,TOTAL,ID,NAME> per file (<gfile,ok,0> when empty); <gfile,err,-3>
 *            while a scan runs (a few queries after <refresh>), <gfile,err,-2> without a disk
 *   <gplayfile>  one <gplayfile,ok,N,ID,NAME> per playlist entry (<gplayfile,ok,0> when empty)
 *   <gplaystate> <gplaystate,ok,status,loop,count,playing file id>
 *   <sfile,N,id1-id2-...> <stype,0|1> <splayen,0|1|2> <splaynum,N> (1-based) <schg,0|1> (back,
 *   on) <gip> <sip,ip,gateway,mask,mac,port> (then it listens there, loopback only) <refresh>
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SplicerStandIn
{
    public class DecoderCard
    {
        public const int SCAN_QUERIES = 3;

        private readonly object m_lock = new object();
        public SortedDictionary<int, string> Files = new SortedDictionary<int, string>();
        public List<int> Playlist = new List<int>();
        public int Status;          // 0 stopped, 1 playing, 2 paused
        public int Loop;            // 0 single, 1 forever
        public int Position;        // index into Playlist
        public bool NoDisk;
        public int ScanLeft;        // queries still answered with -3
        public string Ip = "127.0.0.1", Gateway = "127.0.0.1", Mask = "255.0.0.0", Mac = "00-0C-50-A8-02-01", Port = "0";
        /// <summary>
        /// Moves the card's listener to a new address and port after sip; false when it cannot.
        /// </summary>
        public Func<string, int, bool> Listen;

        static string Ok(string cmd, params object[] fields)
        {
            return "<" + cmd + ",ok," + string.Join(",", fields) + ">";
        }

        static string Err(string cmd, int code)
        {
            return "<" + cmd + ",err," + code + ">";
        }

        string List(string cmd, IList<int> ids)
        {
            if (ids.Count == 0)
            {
                return Ok(cmd, 0);
            }
            StringBuilder rows = new StringBuilder();
            foreach (int id in ids)
            {
                rows.Append(Ok(cmd, ids.Count, id, Files[id]));
            }
            return rows.ToString();
        }

        static bool Number(string[] a, int index, out int value)
        {
            value = 0;
            return a.Length > index && int.TryParse(a[index], out value);
        }

        /// <summary>
        /// Answers one request, given without its brackets.
        /// </summary>
        public string Handle(string request)
        {
            string[] f = request.Split(',');
            string cmd = f[0];
            string[] a = f.Skip(1).ToArray();
            int n;
            lock (m_lock)
            {
                switch (cmd)
                {
                    case "gfile":
                        if (ScanLeft > 0)
                        {
                            ScanLeft--;
                            return Err(cmd, -3);
                        }
                        return NoDisk ? Err(cmd, -2) : List(cmd, Files.Keys.ToList());
                    case "gplayfile": return List(cmd, Playlist);
                    case "gplaystate":
                        return Ok(cmd, Status, Loop, Playlist.Count, Playlist.Count > 0 ? Playlist[Position] : 0);
                    case "sfile":
                        {
                            if (!Number(a, 0, out n) || a.Length != 2) return Err(cmd, 1);
                            List<int> ids = new List<int>();
                            foreach (string one in a[1].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                int id;
                                if (!int.TryParse(one, out id) || !Files.ContainsKey(id)) return Err(cmd, 1);
                                ids.Add(id);
                            }
                            if (ids.Count != n) return Err(cmd, 1);
                            Playlist = ids;
                            Position = 0;
                            return Ok(cmd, 0);
                        }
                    case "stype":
                        if (!Number(a, 0, out n) || n < 0 || n > 1) return Err(cmd, 1);
                        Loop = n;
                        return Ok(cmd, 0);
                    case "splayen":
                        if (!Number(a, 0, out n) || n < 0 || n > 2) return Err(cmd, 1);
                        if (n == 1 && Playlist.Count == 0) return Err(cmd, 3);
                        Status = n;
                        if (n == 0) Position = 0;
                        return Ok(cmd, Status);
                    case "splaynum":
                        if (!Number(a, 0, out n)) return Err(cmd, 1);
                        if (n < 1 || n > Playlist.Count) return Err(cmd, 3);
                        Position = n - 1;
                        return Ok(cmd, n);
                    case "schg":
                        if (!Number(a, 0, out n) || n < 0 || n > 1) return Err(cmd, 1);
                        if (Playlist.Count == 0) return Err(cmd, 3);
                        Position = (Position + (n == 1 ? 1 : Playlist.Count - 1)) % Playlist.Count;
                        return Ok(cmd, Position + 1);
                    case "gip": return Ok(cmd, Ip, Gateway, Mask, Mac, Port);
                    case "sip":
                        if (a.Length != 5 || !Number(a, 4, out n)) return Err(cmd, 1);
                        if (Listen != null && !Listen(a[0], n)) return Err(cmd, 1);
                        Ip = a[0]; Gateway = a[1]; Mask = a[2]; Mac = a[3]; Port = a[4];
                        return Ok(cmd, 0);
                    case "refresh":
                        ScanLeft = SCAN_QUERIES;
                        return Ok(cmd, 0);
                    default:
                        return Err(cmd, 2);
                }
            }
        }
    }
}
