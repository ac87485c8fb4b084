/*
 * Talks to a decoder card over one shared socket, using text commands framed as <name,args> and
 * replies such as <name,ok,...> or <name,err,code>. GetAllUSBList runs a scan: it connects, fills
 * m_UsbFiles from the card's file list, and sends a reset and retries when the card answers with
 * err code -1, -2 or -3. It then reads the play status and the card's playlist into
 * m_playerRunStatus and m_playingDecoderFile. Playlist ids are replaced by the ids of files with
 * the same name in m_UsbFiles, so the file list must be loaded first. The remaining methods each
 * send one command and test the reply for "ok".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using XSpliteS.Commun;

namespace XSpliteS.Model
{
    public class USBDecoderCardModel
    {
        /// <summary>
        /// Receive buffer size for list replies; one RecvData call reads at most this many bytes,
        /// and a longer reply is read in later receives.
        /// </summary>
        private const Int32 CONST_LENGTH = 1024*100;//(假设1024个文件, 每个文件名最大100)
        /// <summary>
        /// Smaller buffer used for each follow-up receive of the playlist.
        /// </summary>
        private const Int32 CONST_10K_LENGTH = 1024 * 10;
        private int m_errCode;  //0--- 没有错;    -1---管理员在进行播放配置
        /// <summary>
        /// Card files keyed by the card's file id, filled during a scan and emptied by ClearLists
        /// when the next one starts; a repeated id overwrites the earlier entry.
        /// </summary>
        public Dictionary<int, USBDecoderFile> m_UsbFiles;
        /// <summary>
        /// Gets progress reports from the retry loop in GetAllUSBList and can be replaced through
        /// SetBackgroundWorker. BackgroundWorker.ReportProgress throws unless WorkerReportsProgress
        /// is set on the worker.
        /// </summary>
        BackgroundWorker m_backgroundWorker = new BackgroundWorker();

        /// <summary>
        /// Created on the first GetInst call. The public constructor still allows separate
        /// instances, each with its own socket and lists.
        /// </summary>
        public static USBDecoderCardModel m_inst;
        public void SetBackgroundWorker(BackgroundWorker back)
        {
            m_backgroundWorker = back;
        }

        public  static USBDecoderCardModel GetInst()
        {
            if(m_inst == null)
            {
                m_inst = new USBDecoderCardModel();
            }
            return m_inst;
        }
        /// <summary>
        /// Endpoint used until SetIPAddr(string,string) replaces it. The port is kept as text and
        /// parsed only when a connection is made.
        /// </summary>
        string m_decoderCardIP = "172.21.102.137";  
        string m_decoderCardPort = "2000";  
        /// <summary>
        /// The one connection used by every command; each method sends on it and then reads the
        /// next reply from it.
        /// </summary>
        XCommAgent m_NetSocket = new XCommAgent();
        /// <summary>
        /// Local INI-style file that keeps the playlist ids between runs; SetPlayingFileList writes
        /// it and LoadUsbPlayingFileList reads it.
        /// </summary>
        string m_usbPlayingFilePath = Global.App_path + "\\Data\\UsbPlayingFileList.txt";

        /// <summary>
        /// Playlist as the client sees it, with ids translated to m_UsbFiles ids;
        /// SetPlayingFileResult replaces it on success.
        /// </summary>
        public List<USBDecoderFile> m_playingDecoderFile = new List<USBDecoderFile>();

        /// <summary>
        /// Last status read by QueryPlayerStatus; QueryUsbPlayingFileList then rewrites its
        /// playingFileId to a local id.
        /// </summary>
        private PlayerRunStatus m_playerRunStatus = new PlayerRunStatus();

        /// <summary>
        /// Starts with empty lists; nothing touches the network until GetAllUSBList or
        /// TryConnectUsb runs.
        /// </summary>
        public USBDecoderCardModel() 
        {
            // 初始化数据

            m_UsbFiles = new Dictionary<int, USBDecoderFile>();
            m_playingDecoderFile = new List<USBDecoderFile>();
            m_usbPlayingFilePath = Global.App_path + "\\Data\\UsbPlayingFileList.txt";
        }

        /// <summary>
        /// Only stores the values. GetAllUSBList and TryConnectUsb pass them to the socket when
        /// they connect.
        /// </summary>
        public void SetIPAddr(string ipAddr,string port)
        {
            m_decoderCardIP = ipAddr;
            m_decoderCardPort = port;
        }

        /// <summary>
        /// Returns true once the list has been read and the player state fetched. It returns false
        /// when no connection can be made, when the first query gives -4 or any code other than 0
        /// or -1 to -3, when the reset gets no reply, or when 50 retries pass without a 0 or -2.
        /// </summary>
        public bool GetAllUSBList()
        {
            // 获取USB上的所有文件名

            ClearLists();

            Int32 result = 0;
            bool ret = false;
            // int.Parse throws FormatException if the stored port is not a number.
            int port = int.Parse(m_decoderCardPort);
            m_NetSocket.SetAddr(1, m_decoderCardIP, port);
            // An open connection is reused; a new one is attempted only when the socket reports it
            // is down, with 10000 passed as the connect timeout.
            bool sockRet = m_NetSocket.IsConnected();
            if (!sockRet)
            {
                sockRet = m_NetSocket.MakeConnection(10000);
            }

            if (sockRet)
            {
                // 从设备获取数据
                result = QueryUSBFileList();
                if (result == -1 || result == -2 || result == -3)
                {
                    // The card is sent <refresh> first, and the retry loop runs only if the card
                    // replies to it.
                    ret = this.ResetUSBPlayerStatus();
                    if (ret)
                    {
                        int i;
                        // Up to 50 retries. Progress is reported as i*2+1 while the card keeps
                        // answering -3, so the 10th retry (i = 9) reports 19 and the 50th reports
                        // 99. A -1 or -4 answer neither reports progress nor ends the loop.
                        for (i = 0; i < 50; i++)
                        {
                            result = QueryUSBFileList();
                            if (result == -3)
                            {
                                m_backgroundWorker.ReportProgress(i * 2 + 1);
                                continue;
                            }
                            else if (result == 0)
                            {
                                // A 0 answer reads the player state and returns its result, which
                                // is true.
                                return ReadPlayerState();
                            }
                            else if (result == -2)
                            {
                                // After the reset, a -2 answer also ends the loop: progress jumps
                                // to 100 and the player state is read, keeping whatever records
                                // came before the err record.
                                m_backgroundWorker.ReportProgress(100);
                                return ReadPlayerState();
                            }
                        }
                        ret = false;
                    }
                    
                }
                else if (result == 0)
                {
                    // 成功
                    return ReadPlayerState();
                }
                // Reached when no 0 or -2 came within 50 tries, or the reset failed: the list
                // was not loaded.
                return ret;
            }

            return false;
        }


        /// <summary>
        /// Receives further "&lt;cmd,ok,count,id,name&gt;" records until totalFileCount reaches
        /// zero, recursing once per receive. It stops early when a receive returns nothing within 3
        /// s, and still returns true. Callers can only detect a shortfall from the map size.
        /// </summary>
        private bool QueryUsbFileByOne(ref int totalFileCount, ref Dictionary<int, USBDecoderFile> mapList)
        {
            Byte[] recvBuf = new Byte[CONST_LENGTH];
            int recvLen = CONST_LENGTH;

            if (totalFileCount > 0)
            {
                // The return value overwrites recvLen and is used as the number of bytes received;
                // a value of 0 or less ends the recursion and leaves totalFileCount above zero.
                recvLen = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                if (recvLen > 0)
                {
                    string log = "";
                    // Only whole records are converted: the bytes after the last '>' wait for the
                    // next receive.
                    Byte[] normalbytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, TakeWholeRecords(recvBuf, recvLen));
                     // UTF-8 bytes are turned into UTF-16 and then decoded, so file names with
                     // non-ASCII characters arrive intact.
                     log = Encoding.Unicode.GetString(normalbytes, 0, normalbytes.GetLength(0));

             
                    string[] sArray = log.Split(new char[] { '>' });
                    // The piece after the last '>' is empty.
                    int iStringSize = sArray.Length - 1;

                    for (int k = 0; k < iStringSize; k++)
                    {
                        string strInfor = sArray[k];
                        // Pieces of four characters or fewer are skipped. A longer ok record must
                        // carry five comma fields (command, ok, count, id, name), because fields 3
                        // and 4 are read by index.
                        if (strInfor.Length > 4)
                        {
                            Console.WriteLine(strInfor);
                            string strSub = strInfor;
                            // Removes the leading '<'; the '>' was already dropped by the Split.
                            strSub = strSub.Trim(new char[] { '<' });
                            strSub = strSub.Trim(new char[] { '>' });
                            string[] subArray = strSub.Split(new char[] { ',' });
                            string strStatus = subArray[1];
                            if (strStatus == "err")//解析到错误信息
                            {
                                // An err record leaves totalFileCount unchanged, so the receive
                                // continues waiting for the records that are still missing.
                                // int.Parse throws on a non-numeric code.
                                string strErrCode = subArray[2];
                                int errcode = int.Parse(strErrCode);
                            }
                            else if (strStatus == "ok")//正确状态
                            {
                                string strFileCount = subArray[2];
                                string strFileID = subArray[3];
                                string strTrueFileName = subArray[4];

                                USBDecoderFile file = new USBDecoderFile();
                                file.Id = int.Parse(strFileID);
                                file.fileName = strTrueFileName;
                                // The indexer replaces an entry with a repeated id, yet the count
                                // still goes down, so the map can end up smaller than the
                                // advertised total.
                                mapList[file.Id] = file;
                                totalFileCount = totalFileCount - 1;

                            }
                        }

                    }

                    // Each receive that still leaves records missing recurses once and allocates a
                    // fresh buffer; the carry-over in m_recvTail links the receives.
                    if (totalFileCount > 0)
                    {
                        return QueryUsbFileByOne(ref totalFileCount, ref mapList);
                    }
                }

            }

            return true;
        }


        /// <summary>
        /// Same receive-and-parse loop as QueryUsbFileByOne, used for the follow-up records of the
        /// playlist with a 10 KB buffer per receive. The records go into the caller's map, keyed by
        /// the card's playlist id.
        /// </summary>
        private bool QueryUsbPlayingFileByOne(ref int totalFileCount, ref Dictionary<int, USBDecoderFile> mapList)
        {
            Byte[] recvBuf = new Byte[CONST_10K_LENGTH];
            int recvLen = CONST_10K_LENGTH;

             
            if (totalFileCount > 0)
            {
                System.Console.WriteLine("QueryUsbPlayingFileByOne = {0}",totalFileCount);
                recvLen = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                if (recvLen > 0)
                {
                    string log = "";
                    // Bytes after the last '>' carry over through m_recvTail, which
                    // QueryUsbPlayingFileList clears before its first receive.
                    Byte[] normalbytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, TakeWholeRecords(recvBuf, recvLen));
                    log = Encoding.Unicode.GetString(normalbytes, 0, normalbytes.GetLength(0));



                    string[] sArray = log.Split(new char[] { '>' });
                    int iStringSize = sArray.Length - 1;

                    for (int k = 0; k < iStringSize; k++)
                    {
                        string strInfor = sArray[k];
                        if (strInfor.Length > 4)
                        {
                            Console.WriteLine(strInfor);
                            string strSub = strInfor;
                            strSub = strSub.Trim(new char[] { '<' });
                            strSub = strSub.Trim(new char[] { '>' });
                            string[] subArray = strSub.Split(new char[] { ',' });
                            string strStatus = subArray[1];
                            if (strStatus == "err")//解析到错误信息
                            {
                                string strErrCode = subArray[2];
                                int errcode = int.Parse(strErrCode);
                            }
                            else if (strStatus == "ok")//正确状态
                            {
                                string strFileCount = subArray[2];
                                string strFileID = subArray[3];
                                string strTrueFileName = subArray[4];

                                USBDecoderFile file = new USBDecoderFile();
                                file.Id = int.Parse(strFileID);
                                file.fileName = strTrueFileName;

                                // Keyed by id, so two playlist records with the same id leave a
                                // single entry, although both count down totalFileCount.
                                mapList[file.Id] = file;
                                totalFileCount = totalFileCount - 1;

                            }
                        }

                    }

                    if (totalFileCount > 0)
                    {
                        return QueryUsbPlayingFileByOne(ref totalFileCount, ref mapList);
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// A list reply may arrive over several receives. This gives the received bytes up to the
        /// last '>' (whole records), after the bytes kept from the receive before; the bytes after
        /// it are kept for the next receive.
        /// </summary>
        private Byte[] m_recvTail = new Byte[0];
        private Byte[] TakeWholeRecords(Byte[] recvBuf, int recvLen)
        {
            // Example: a tail of "<gfi" plus new bytes "le,ok,3,7,a.mp4><gf" gives
            // "<gfile,ok,3,7,a.mp4><gf". The method returns everything up to the '>' and keeps
            // "<gf" as the new tail.
            Byte[] data = m_recvTail.Concat(recvBuf.Take(recvLen)).ToArray();
            // With no '>' present, LastIndexOf gives -1 and end is 0, so nothing is returned and
            // all the bytes wait in the tail. Cutting just after a '>' byte never splits a UTF-8
            // character, because that byte value never occurs inside a multibyte sequence.
            int end = Array.LastIndexOf(data, (Byte)'>') + 1;
            m_recvTail = data.Skip(end).ToArray();
            return data.Take(end).ToArray();
        }

        /// <summary>
        /// Called when a scan starts, so a failed scan leaves both lists empty instead of holding
        /// results from an earlier scan.
        /// </summary>
        private void ClearLists()
        {
            m_UsbFiles.Clear();
            m_playingDecoderFile.Clear();
        }
      

        /// <summary>
        /// Sends "&lt;gfile&gt;" and fills m_UsbFiles from the "&lt;gfile,ok,TOTAL,ID,NAME&gt;"
        /// records, fetching the rest with QueryUsbFileByOne when fewer than TOTAL arrived. Returns
        /// 0 on success, the card's code (-1, -2, -3) on err and -4 when the card does not answer.
        /// </summary>
        private Int32 QueryUSBFileList()
        {
            Byte[] recvBuf = new Byte[CONST_LENGTH];
            int recvLen = CONST_LENGTH;
            // The command text is plain ASCII, so it encodes to the same bytes under any default
            // code page.
            Byte[] sendBuf = Encoding.Default.GetBytes("<gfile>");
            // A send or first receive that returns 0 or less counts as no answer. GetAllUSBList
            // then gives up without sending the reset.
            if (m_NetSocket.SendData(sendBuf, sendBuf.Length) <= 0 || m_NetSocket.RecvData(recvBuf, ref recvLen, 3000) <= 0)
            {
                return -4;
            }
            // Each new reply starts with an empty carry-over, so bytes left from an earlier
            // command are not put in front of it.
            m_recvTail = new Byte[0];
            string log = Encoding.UTF8.GetString(TakeWholeRecords(recvBuf, recvLen));
            int total = 0;
            int received = 0;
            string[] sArray = log.Split(new char[] { '>' });
            // Example: "<gfile,ok,2,5,a.mp4><gfile,ok,2,9,b.mp4>" splits into two records and an
            // empty last piece, which gives total 2 and files 5 and 9.
            for (int k = 0; k < sArray.Length - 1; k++)
            {
                // Trim drops whitespace such as line breaks between records, and TrimStart removes
                // the '<', so the status is in field 1 and the number in field 2.
                string[] subArray = sArray[k].Trim().TrimStart(new char[] { '<' }).Split(new char[] { ',' });
                int value = 0;
                // Records without a numeric third field are skipped, so they do not fail the whole
                // list.
                if (subArray.Length < 3 || !int.TryParse(subArray[2], out value))
                {
                    continue;
                }
                // An err record ends parsing at once and its code becomes the return value; files
                // parsed before it stay in m_UsbFiles.
                if (subArray[1] == "err")
                {
                    return value;
                }
                // The total is taken from the last record that has a number, whatever its status.
                total = value;
                if (subArray[1] == "ok" && subArray.Length >= 5)
                {
                    USBDecoderFile file = new USBDecoderFile();
                    // int.Parse throws if the id field is not a number.
                    file.Id = int.Parse(subArray[3]);
                    file.fileName = subArray[4];
                    m_UsbFiles[file.Id] = file;
                    received++;
                }
            }
            // Example: a total of 10 with 4 records in the first reply leaves rest = 6 for
            // QueryUsbFileByOne. A rest of 0 or less makes it return without receiving.
            int rest = total - received;
            QueryUsbFileByOne(ref rest, ref m_UsbFiles);
            return 0;
        }

        /// <summary>
        /// After a scan: the card's play status, then its playlist (which maps the status's file
        /// id to the local one).
        /// </summary>
        private bool ReadPlayerState()
        {
            // Order matters: QueryUsbPlayingFileList matches the status's playingFileId against
            // playlist ids, so the status has to be read first. Neither call's result affects the
            // return value.
            QueryPlayerStatus();
            LoadUsbPlayingFileListFromDevice();
            return true;
        }

        // 获取USB上其它文件
        public List<USBDecoderFile> GetUSBFileList()
        {
            // Returns copies, so callers can change the entries without touching the model; the
            // order follows the dictionary's enumeration.
            List<USBDecoderFile> fileList = new List<USBDecoderFile>();
            foreach (KeyValuePair<int, USBDecoderFile> pair in m_UsbFiles)
            {
                USBDecoderFile info = pair.Value.GetCopy();
                fileList.Add(info);
            }
            return fileList;
        }

        // 获取USB上播放列表中的文件
        public List<USBDecoderFile> GetUSBPlayingFileList()
        {
            // Copies in playlist order, so callers cannot change the model's entries through the
            // returned list.
            List<USBDecoderFile> fileList = new List<USBDecoderFile>();
            for (int i = 0; i < m_playingDecoderFile.Count; i++)
            {
                USBDecoderFile info = m_playingDecoderFile[i].GetCopy();

                fileList.Add(info);
            }
            return fileList;
        }

        //获取已经正在播放的列表
        public bool QueryUsbPlayingFileList()
        {
            // Cleared first, so a failed send or an empty reply leaves an empty playlist; both of
            // those paths still return true.
            m_playingDecoderFile.Clear();
            Int32 sendlen = 0;
            int recvLen = 0;
            Byte[] recvBuf = new Byte[CONST_LENGTH];

            string sLog = "<gplayfile>";
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;

            if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
            {
                Console.WriteLine("\n<<<<<<<<<<<<<<<<<<<<<<<<<<<<<Playing files  begin***************************");

                List<USBDecoderFile> usbfileList =  new List<USBDecoderFile>();

                // Waits so that more of the reply has arrived before the read; the receive itself
                // still times out after 3000.
                System.Threading.Thread.Sleep(500);// 休眠
                recvLen = CONST_LENGTH;// (文件个数1024,每个文件最大长度100)
                // Only a result greater than 0 is tested here; the file count comes from the
                // records themselves.
                int total_FileCount = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                if (total_FileCount > 0)
                {
                    string log = "";
                    // Starts the carry-over fresh for this reply; QueryUsbPlayingFileByOne
                    // continues from the tail this call leaves.
                    m_recvTail = new Byte[0];
                    Byte[] normalbytes = Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, TakeWholeRecords(recvBuf, recvLen));
                    log = Encoding.Unicode.GetString(normalbytes, 0, normalbytes.GetLength(0));

                   
                    string[] sArray = log.Split(new char[] { '>' });
                    int iStringSize = sArray.Length - 1;

                    int playingFileCount = 0;
                    for (int k = 0; k < iStringSize; k++)
                    {
                        string strInfor = sArray[k];
                            // Unlike the file list, the record is split without trimming, so field
                            // 0 keeps the leading '<'.
                            string[] subArray = strInfor.Split(new char[] { ',' });
                            // Any piece with three or more fields is parsed. A positive count also
                            // needs fields 3 and 4, while a count of 0 adds nothing and stands for
                            // an empty playlist.
                            if (subArray.Length >= 3)
                            {
                                // playingFileCount ends up holding the count from the last such
                                // record.
                                playingFileCount = int.Parse(subArray[2]);
                                if (playingFileCount > 0)
                                {
                                    string strFileID = subArray[3];
                                    string strTrueFileName = subArray[4];
                                    USBDecoderFile file = new USBDecoderFile();
                                    file.Id = int.Parse(strFileID);
                                    file.fileName = strTrueFileName;
                                    usbfileList.Add(file); 
                                }
                            }
                    }
                    

                    // A first reply with more records than the advertised total skips the rebuild,
                    // which leaves m_playingDecoderFile empty.
                    if(playingFileCount >= usbfileList.Count)
                    {
                        // Example: total 12 with 8 records in the first reply gives rest = 4 still
                        // to fetch.
                        int rest = playingFileCount - usbfileList.Count;
                        if (rest >= 1)
                        {
                            // Follow-up records are collected by id and added, as copies, after
                            // the first reply's records in the dictionary's enumeration order.
                            Dictionary<int, USBDecoderFile> mapList = new Dictionary<int, USBDecoderFile>();
                            QueryUsbPlayingFileByOne(ref rest, ref mapList);
                            if (mapList.Count > 0)
                            {
                                foreach (KeyValuePair<int, USBDecoderFile> pair in mapList)
                                {
                                    usbfileList.Add(pair.Value.GetCopy());
                                }
                            }
                        }

                        m_playingDecoderFile.Clear();
                         
                        {
                            // Only the first playlist entry whose card id equals the status's
                            // playingFileId rewrites that id, so it is translated once.
                            bool usbPlayingFileIdValid = false;
                            for (int i = 0; i < usbfileList.Count; i++ )
                            {
                                USBDecoderFile tmp = new USBDecoderFile();
                                int playerDeviceUSBPlayingFileID = usbfileList[i].Id;
                                string playerDeviceUSBPlayingFileName = usbfileList[i].fileName;

                                
                                //******:从本地的USB列表里获取准确的ID****
                                foreach (KeyValuePair<int, USBDecoderFile> pair in m_UsbFiles)
                                {
                                    string localusbFileName = pair.Value.fileName;
                                    if (localusbFileName == playerDeviceUSBPlayingFileName)
                                    {
                                        tmp.Id = pair.Key;
                                        break;
                                    }
                                }
                                //******:从本地的USB列表里获取准确的ID****

                                tmp.fileName = playerDeviceUSBPlayingFileName;
                                m_playingDecoderFile.Add(tmp);
                                // Example: status playingFileId 3 and a playlist entry with card
                                // id 3 named a.mp4, stored locally under id 7, set playingFileId
                                // to 7.
                                if ((!usbPlayingFileIdValid) && (usbfileList[i].Id == (int)m_playerRunStatus.playingFileId))
                                {
                                    m_playerRunStatus.playingFileId = (uint)tmp.Id;
                                    usbPlayingFileIdValid = true;
                                }
                            }
                            {
                                for (int i = 0; i < m_playingDecoderFile.Count; i++)
                                {
                                    USBDecoderFile file = m_playingDecoderFile[i];
                                    Console.WriteLine("\n   {0},{1}", file.Id, file.fileName);
                                }
                                Console.WriteLine("\n*************************Playing files  ends>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                            }
                        }
                    }
                    return true;
                    
                }
            }
            return true;
        }

     

        // 从设备端同步Playing列表
        public bool LoadUsbPlayingFileListFromDevice()
        {
            // 从设备端读取上次保存的文件
            QueryUsbPlayingFileList();
            // Returns true whatever the query did.
            return true;
        }

        // 从本地地取上次播放列表
        public bool LoadUsbPlayingFileList()
        {
            // Rebuilds the playlist from the ids saved by SetPlayingFileList, so m_UsbFiles must
            // already be loaded; ids missing from the map are dropped. If the key is absent, the
            // default "1" makes file 1 the playlist when that file exists. The method returns
            // false in every case.
            m_playingDecoderFile.Clear();

            // 读取上次保存的文件列表

            string playingFileIds = UtilityDll.ReadIniData("setting", "playingfileId", "1", m_usbPlayingFilePath);
            // RemoveEmptyEntries ignores stray commas, so "4,,9" gives ids 4 and 9. int.Parse
            // throws on a non-numeric id.
            string[] idArray = playingFileIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (idArray.Length >= 1)
            {
                int id = 0;
                for (int i = 0; i < idArray.Length; i++)
                {
                    id = int.Parse(idArray[i]);
                    USBDecoderFile info;
                    m_UsbFiles.TryGetValue(id, out info);
                    if (info != null)
                    {
                        // Adds the map's own object, not a copy, so the playlist and m_UsbFiles
                        // share entries.
                        m_playingDecoderFile.Add(info);
                    }
                }
            }
            return false;
        }
         
        // 设置Playing列表
        public bool SetPlayingFileList()
        {
            
            // Sends the current list to the card first; the ids are saved locally only when the
            // card answers ok.
            bool ret = SetPlayingFileResult(m_playingDecoderFile);
            if(ret == true)
            {
                // 保存到本地文件里获取播放列表

                // 填充idlist
                string idArray = "";
                // Example: ids 4, 9 and 12 build "4,9,12,", and TrimEnd leaves "4,9,12". An empty
                // playlist writes an empty value.
                int count = m_playingDecoderFile.Count();
                
                for (int i = 0; i < count; i++)
                {
                    int id = m_playingDecoderFile[i].Id;
                    string strId = string.Format("{0},", id);
                    idArray += strId;
                }
                
                // 保存设置
                idArray = idArray.TrimEnd(new char[] { ',' });
                UtilityDll.WriteStringData("setting", "playingfileId", idArray, m_usbPlayingFilePath);
            }
            
            return ret;
        }

        // 重新连接
        public bool TryConnectUsb()
        {
            // Drops any existing connection and reconnects to the stored endpoint; the result is
            // whether MakeConnection succeeded.
            m_NetSocket.Close();

            // int.Parse throws FormatException if the stored port is not numeric.
            int port = int.Parse(m_decoderCardPort);
            m_NetSocket.SetAddr(1, m_decoderCardIP, port);
            bool sockRet = m_NetSocket.MakeConnection(10000);
            if (sockRet)
            {
                return true;
            }
            return false;
        }

        // 设置具体列表
        public bool SetPlayingFileResult(List<USBDecoderFile> xFileList)
        {
            // Sends <sfile,COUNT,ID-ID-...> and treats the list as accepted when the reply
            // contains "ok" after its first character. No reconnect is attempted, so a closed
            // socket returns false without sending.
            bool ret = false;
            Int32 sendlen = 0;
            int recvLen = 0;   
            Byte[] recvBuf = new Byte[1024];
           
            // Example: ids 4 and 9 give "<sfile,2,4-9>", and an empty list gives "<sfile,0,>".
            string sLog = string.Format("<sfile,{0},", xFileList.Count);
            string idArray = "";
            for (int i = 0; i < xFileList.Count; i++)
            {
                int id = xFileList[i].Id;
                string strId = string.Format("{0}-", id);
                idArray += strId;
            }
            
            idArray = idArray.TrimEnd(new char[] { '-' });
            sLog +=  idArray+">";
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;
            if (m_NetSocket.IsConnected())
            {
                if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
                {
                    // Waits a second before reading, which is longer than the other single
                    // commands wait.
                    System.Threading.Thread.Sleep(1000);// 休眠
                    recvLen = 1024;
                    int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                    if (recvRet > 0)
                    {
                         string log = System.Text.Encoding.ASCII.GetString(recvBuf, 0, recvLen);


                        string[] sArray = log.Split(new char[] { '\n' });

                        // IndexOf greater than 0 means "ok" appears after the first character; for
                        // "<sfile,ok>" it gives 7, while "ok" at position 0 or missing counts as
                        // failure.
                        int iResult = log.IndexOf("ok");
                        if(iResult > 0)
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
                // On success the caller's list object itself becomes the model's playlist, so
                // later changes to that list show up in the model.
                if(ret == true)
                {
                    // 保存为本地的Playing List
                    m_playingDecoderFile = xFileList;
                }
            }
            return ret;

        }

        // 设置PlayPoll模式
        public bool SetPlayPollMode(_PLAY_MODE mode)
        {
            // Sends <stype,N> with the enum value, so the forever-loop mode gives "<stype,1>".
            // Success uses the same "ok" position test as SetPlayingFileResult.
            bool ret = false;
            Int32 sendlen = 0;
            int recvLen = 0;
            Byte[] recvBuf = new Byte[1024];

            string sLog = string.Format("<stype,{0}>", (int)mode);
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;
            if (m_NetSocket.IsConnected())
            {
                if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
                {
                    System.Threading.Thread.Sleep(100);// 休眠
                    recvLen = 1024;
                    int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                    if (recvRet > 0)
                    {
                        string log = System.Text.Encoding.ASCII.GetString(recvBuf, 0, recvLen);

                        int iResult = log.IndexOf("ok");
                        if (iResult > 0)
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// A card file entry. Id is the key in m_UsbFiles and the id sent in &lt;sfile&gt;. The
        /// parsing here sets only Id and fileName. GetCopy copies all four properties, so changes
        /// to a copy do not reach the model's lists.
        /// </summary>
        public class USBDecoderFile
        {
            public int Id { get; set; }
            public string fileName { get; set; }

            public bool bChecked { get; set; }

            public string filePath { get; set; }

            public USBDecoderFile GetCopy()
            {
                USBDecoderFile copy = new USBDecoderFile();
                copy.Id = this.Id;
                copy.fileName = this.fileName;
                copy.bChecked = this.bChecked;
                copy.filePath = this.filePath;
                return copy;
            }
        }

        /// <summary>
        /// The values are sent as integers in the &lt;stype&gt; command.
        /// </summary>
        public enum _PLAY_MODE
        {
            _play_mode_single_loop = 0,
            _play_mode_forever_loop = 1,
        }

        /// <summary>
        /// Sends &lt;gip&gt; and, on an ok reply, fills ip from comma fields 2 to 6 (ip, gateway,
        /// mask, mac, port), trimming the closing '&gt;' from the port. An ok reply therefore needs
        /// at least seven fields, and a reply of two or fewer fields returns false with ip
        /// unchanged.
        /// </summary>
        public bool GetIPAddr(ref SeldeNexIP ip)
        {
            bool ret = false;
            Int32 sendlen = 0;
            int recvLen = 0;
            Byte[] recvBuf = new Byte[1024];

            string sLog = "<gip>";
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;
            if (m_NetSocket.IsConnected())
            {
                if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
                {
                    System.Threading.Thread.Sleep(200);// 休眠
                    recvLen = 1024;
                    int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                    if (recvRet > 0)
                    {
                        string log = System.Text.Encoding.ASCII.GetString(recvBuf, 0, recvLen);

                        string[] subterms = log.Split(new char[] { ','});
                        if (subterms.Length > 2)
                        {
                            if (subterms[1] == "ok")
                            {
                                ip.ip = subterms[2];
                                ip.gateway = subterms[3];
                                ip.mask = subterms[4];
                                ip.mac = subterms[5];
                                ip.port = subterms[6].Trim(new char[]{'>'});
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                    }
                }
               
            }
            return ret;
        }

        /// <summary>
        /// Sends &lt;sip,ip,gateway,mask,mac,port&gt; in that field order and returns true only
        /// when field 1 of the reply is "ok"; a reply of two or fewer fields counts as failure.
        /// </summary>
        public bool SetIPAddr(SeldeNexIP ip)
        {
            bool ret = false;
            Int32 sendlen = 0;  
            int recvLen = 0;
            Byte[] recvBuf = new Byte[1024];

           

            string sLog = string.Format("<sip,{0},{1},{2},{3},{4}>", ip.ip,ip.gateway,ip.mask,ip.mac,ip.port);
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;
            if (m_NetSocket.IsConnected())
            {
                if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
                {
                    System.Threading.Thread.Sleep(200);// 休眠
                    recvLen = 1024;
                    int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                    if (recvRet > 0)
                    {
                        string log = System.Text.Encoding.ASCII.GetString(recvBuf, 0, recvLen);

                        string[] subterms = log.Split(new char[] { ',' });
                        if (subterms.Length > 2)
                        {
                            if (subterms[1] == "ok")
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                    }
                }
                
            }
             
            return ret;
        }

        /// <summary>
        /// Shared by PlayerStop (0), PlayerStartPlay (1) and PlayerPause (2); it sends
        /// &lt;splayen,N&gt; and succeeds when field 1 of the reply is "ok".
        /// </summary>
        private bool SetPlayParam(int enable)
        {
            bool ret = false;
            Int32 sendlen = 0;  
            int recvLen = 0;
            Byte[] recvBuf = new Byte[1024];

            
            
            string sLog = string.Format("<splayen,{0}>", enable);
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;
            if (m_NetSocket.IsConnected())
            {
                if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
                {
                    System.Threading.Thread.Sleep(200);// 休眠
                    recvLen = 1024;
                    int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                    if (recvRet > 0)
                    {
                        string log = System.Text.Encoding.ASCII.GetString(recvBuf, 0, recvLen);

                        string[] subterms = log.Split(new char[] { ',' });
                        if (subterms.Length > 2)
                        {
                            if (subterms[1] == "ok")
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                    }
                }
                
            }
             
            

            return ret;
        }

        public bool PlayerStop()
        {
            return SetPlayParam(0);
        }

        /// <summary>
        /// Sends &lt;splaynum,ID&gt; with the id exactly as given; no translation between local and
        /// card ids happens here.
        /// </summary>
        public bool PlayerSetPlayfileId(int fileId)
        {
            bool ret = false;
            Int32 sendlen = 0;
            int recvLen = 0;
            Byte[] recvBuf = new Byte[1024];

            string sLog = string.Format("<splaynum,{0}>", fileId);
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;
            if (m_NetSocket.IsConnected())
            {

                if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
                {
                    System.Threading.Thread.Sleep(200);// 休眠
                    recvLen = 1024;
                    int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                    if (recvRet > 0)
                    {
                        string log = System.Text.Encoding.ASCII.GetString(recvBuf, 0, recvLen);

                        string[] subterms = log.Split(new char[] { ',' });
                        if (subterms.Length > 2)
                        {
                            if (subterms[1] == "ok")
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        public bool PlayerStartPlay()
        {
            return SetPlayParam(1);
        }

        public bool PlayerPause()
        {
            return SetPlayParam(2);
        }

        public bool PlayPrevious()
        {
            return PlaySwitch(0);
        }

        public bool PlayNext()
        {
            return PlaySwitch(1);
        }

        /// <summary>
        /// Sends &lt;schg,N&gt;; PlayPrevious passes 0 and PlayNext passes 1. Success is field 1 of
        /// the reply being "ok".
        /// </summary>
        private bool PlaySwitch(int Mode)
        {
            bool ret = false;
            Int32 sendlen = 0;  
            int recvLen = 0;
            Byte[] recvBuf = new Byte[1024];

             
            string sLog = string.Format("<schg,{0}>", Mode);
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;

            if (m_NetSocket.IsConnected())
            {
                if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
                {
                    System.Threading.Thread.Sleep(200);// 休眠
                    recvLen = 1024;
                    int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                    if (recvRet > 0)
                    {
                        string log = System.Text.Encoding.ASCII.GetString(recvBuf, 0, recvLen);

                        string[] subterms = log.Split(new char[] { ',' });
                        if (subterms.Length > 2)
                        {
                            if (subterms[1] == "ok")
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                    }
                }

            }

            return ret;
        }

        private bool Play()
        {
            return false;    
        }

        /// <summary>
        /// Returns the live status object rather than a copy, so callers see later updates made by
        /// QueryPlayerStatus and QueryUsbPlayingFileList.
        /// </summary>
        public PlayerRunStatus GetPlayerStatus()
        {
            return m_playerRunStatus;
        }

        /// <summary>
        /// Sends &lt;gplaystate&gt; and parses only the first record: field 2 is the status, field
        /// 3 the loop flag (non-zero means on), field 4 the playlist count and field 5 the current
        /// file's card playlist id. On any failure the stored status keeps its old values.
        /// </summary>
        public bool QueryPlayerStatus()
        {
            Int32 sendlen = 0;
            int recvLen = 0;
            Byte[] recvBuf = new Byte[512];

          
            string sLog = "<gplaystate>";
            Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
            sendlen = sendBuf.Length;
            Console.WriteLine("\n************************<gplaystate  begin >***********************");
            if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
            {
                System.Threading.Thread.Sleep(500);// 休眠
                recvLen = 512;
                int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
               if ( recvRet > 0)
               {
                   string log = "";
                   // Converts the whole 512-byte buffer rather than just the received bytes. The
                   // trailing zero bytes end up after the last '>' and are dropped, because only
                   // the first piece is used.
                   Byte[] normalbytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, recvBuf);
                    log = System.Text.Encoding.Unicode.GetString(normalbytes, 0, normalbytes.GetLength(0));

                    string[] sArray = log.Split(new char[] { '>' });//"<gplaystate,ok,2,1,13,25>"
                    Int32 iSize = sArray.Length - 1;
                    if(iSize >= 1)
                    {
                        string strItem = sArray[0]; //一个Format 里面
                        string[] subArray = strItem.Split(new char[] { ',' });
                        Console.WriteLine("\n QueryPlayerStatus LENTH ={0}", strItem);
                        if (subArray.Length >= 6)
                        {
                            if ("ok" == subArray[1])
                            {
                                Console.WriteLine("\n************************<gplaystate ends >***********************");
                                // With the example reply above, this gives status 2, loop on, 13
                                // files and file id 25. Convert.ToUInt32 throws on text that is
                                // negative or not a number.
                                uint tmp = Convert.ToUInt32(subArray[2]);
                                m_playerRunStatus.status = (PlayStatus)tmp;

                                tmp = Convert.ToUInt32(subArray[3]);
                                if (tmp == 0)
                                {
                                    m_playerRunStatus.loopStatus = false;
                                }
                                else
                                {
                                    m_playerRunStatus.loopStatus = true;
                                }

                                tmp = Convert.ToUInt32(subArray[4]);
                                m_playerRunStatus.playingFileCount = tmp;

                                tmp = Convert.ToUInt32(subArray[5]);
                                m_playerRunStatus.playingFileId = tmp;

                                return true;

                            }
                        }
                    }
                    else
                    {
                        // A reply without any '>' returns false; a record that is too short or not
                        // ok falls through to the same false.
                        return false;
                    }
               }
               
            }
            return false;
        }

        // 复位USB固件状态到初始状态
        public bool ResetUSBPlayerStatus()
        {
            {
                Int32 sendlen = 0;
                int recvLen = 0;
                Byte[] recvBuf = new Byte[512];

                // Sends <refresh> once and returns true on the first receive that yields any
                // bytes, without reading their content.
                string sLog = "<refresh>";
                Byte[] sendBuf = Encoding.Default.GetBytes(sLog);
                sendlen = sendBuf.Length;


                try
                {
                     
                    // Each receive that returns nothing decrements the counter, and the loop runs
                    // while it is 0 or more. That allows 31 such receives, each with a 3000
                    // timeout and a 300 ms pause, before the method returns false.
                    int timeoutCount = 30;
                    recvLen = 512;

                    {
                        if (m_NetSocket.IsConnected())
                        {
                            if (m_NetSocket.SendData(sendBuf, sendlen) > 0)
                            {
                                 
                                // A one-second pause before the first read gives the card time to
                                // act on the command.
                                System.Threading.Thread.Sleep(1000);// 休眠
                                do
                                {
                                    try
                                    {
                                        // 直接读取
                                        int recvRet = m_NetSocket.RecvData(recvBuf, ref recvLen, 3000);
                                        if (recvRet > 0)
                                        {
                                            return true;
                                        }
                                        timeoutCount--;

                                    }
                                    catch (Exception e)
                                    {
                                      System.Console.WriteLine(e.Message);
                                    }

                                    System.Threading.Thread.Sleep(300);
                                } while (timeoutCount >= 0);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
          System.Console.WriteLine(e.Message);
                }
            }
            return false;
        }
    }

}
