/*
 * A WPF dialog that shows and changes a device's network settings (IP, MAC, mask, gateway, port)
 * and can scan the local /24 subnets for hosts. setDevId loads the current values through the
 * SeldeNexSDK singleton. buttonOK_Click validates the text boxes, stops the device's keep-alive
 * task and sends the new settings. On success it keeps the IP and port for getDevIpandPort and
 * closes the dialog with DialogResult true. Typing an IP rebuilds the MAC box from a fixed prefix.
 * buttonSearch_Click starts one thread per candidate host, and those threads pass their results
 * back to the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using XSpliteS.Model;
using XSpliteS.Commun;
using XSpliteS;
using System.Threading;
using System.Windows.Threading;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// ModifyDeviceIP.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyDeviceIP : Window
    {
        private double m_const_height=0.0;           //窗体高度初始大小
        private bool m_bNormalMode;
        private int SearchCount = 0;
        private int StartCount = 0;
        public bool modifyIPSuccess = false;

        private const string g_triColorMacPrefix = "00-0C-50-";                     // 三色灯的MAC地址起始字段

        public void setDevId(uint devId)
        {
            m_devId = devId;

            SeldeNexSDK obj = SeldeNexSDK.GetInst();
            SeldeNexIP param = new SeldeNexIP();
            // The boxes are filled only when the SDK read succeeds; otherwise they keep their
            // earlier text. The MAC is written after the IP, so it replaces any MAC that
            // textBoxIP_TextChanged derives from the new IP.
            if (obj.SeldeNex_getIPAddr(m_devId, ref param) == true)
            {
                textBoxIP.Text = param.ip;
                textBoxMAC.Text = param.mac;
                textMask.Text = param.mask;
                textGateway.Text = param.gateway;
                textBoxPORT.Text = param.port;
            }
        }
       
        public void getDevIpandPort(ref string ip, ref int port)
        {
            // m_ip stays null until an apply succeeds. m_port is also set by the port parse in
            // buttonOK_Click, even when a later check fails.
            ip = m_ip;
            port = m_port;
        }

        private List<string> list_baudrate = new List<string>();
        private List<string> list_coms = new List<string>();

        /// <summary>
        /// Filled only on the UI thread, through Dispatcher.BeginInvoke from the search threads. It
        /// is bound to the grid when the search ends.
        /// </summary>
        ObservableCollection<SeldeNexIP> DeviceIPList = new ObservableCollection<SeldeNexIP>();
        List<Thread> SearchDeviceThreadList = new List<Thread>();

        List<string> LocalIPList = new List<string>();
        /// <summary>
        /// Holds the "a.b.c." prefix of each local address, in the same order as LocalIPList, so
        /// index SearchCount - 1 matches the address being scanned.
        /// </summary>
        List<string> LocalIPFrontThreeList = new List<string>();

        private uint m_devId;
        private string m_ip;
        private int m_port;

        public ModifyDeviceIP()
        {
            InitializeComponent();
            switch_language(XSpliteS.Model.Global.languageId);

            ObservableCollection<DataGridColumn> collDataGridColumn = deviceList.Columns;
            // The first two column headers are replaced only when the grid has at least two
            // columns.
            if (collDataGridColumn.Count >= 2)
            {
                collDataGridColumn.ElementAt(0).Header = "IPAddress";
                collDataGridColumn.ElementAt(1).Header = "macAddress";
            }
        }

        /// <summary>
        /// Checks that each part parses in the given base (10 or 16) and falls within 0 to 255. For
        /// example, "256" or "x1" fails. On the first bad part it shows the localized message for
        /// key in the title and returns false.
        /// </summary>
        private bool checkAddress(string[] address, string key, int frombase)
        {
            string iniPath = XSpliteS.Model.Global.App_path + "/Data/Language/" + XSpliteS.Model.Global.languageId + ".txt";

            for (int i = 0; i < address.Length; i++)
            {
                try
                {
                    // A parse exception here, such as bad digits, is caught below and reported the
                    // same way as an out-of-range value.
                    int data = System.Convert.ToInt32(address[i], frombase);
                    if (data < 0 || data > 255)
                    {
                        this.Title = UtilityDll.ReadIniData("Information", key, "", iniPath);
                        return false;
                    }
                }
                catch (Exception)
                {
                    this.Title = UtilityDll.ReadIniData("Information", key, "", iniPath);
                    return false;
                }
            }
            return true;
        }
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            string iniPath = XSpliteS.Model.Global.App_path + "/Data/Language/" + XSpliteS.Model.Global.languageId + ".txt";
            string strerr;

            strerr = UtilityDll.ReadIniData("Information", "error_format", "", iniPath);
            string[] address = textBoxIP.Text.Split('.');
            string[] mac = textBoxMAC.Text.Split('-');
            string[] mask = textMask.Text.Split('.');
            string[] gateway = textGateway.Text.Split('.');
            string port = textBoxPORT.Text;
            // The part counts are checked first so that the fixed indexes used below (0 to 3, and
            // 0 to 5 for the MAC) always exist.
            if (4 != address.Length ||
                (6 != mac.Length) ||
                4 != mask.Length ||
                4 != gateway.Length)
            {
                this.Title = strerr;
                return;
            }
            if (true != checkAddress(address, "ip_error", 10))
                return;
            try
            {
                m_port = int.Parse(port);
            }
            catch (Exception)
            {
                this.Title = UtilityDll.ReadIniData("Information", "port_error", "", iniPath);
                return;
            }
            if (true != checkAddress(gateway, "gate_error", 10))
                return;
            if (true != checkAddress(mask, "mask_error", 10))
                return;
            if (true != checkAddress(mac, "mac_error", 16))
                return;

            SeldeNexIP param = new SeldeNexIP();
            param.ip = address[0] + "." + address[1] + "." + address[2] + "." + address[3];

            // Each hex MAC group is sent as a decimal string. For example, "00-0C-50-A8-01-14"
            // becomes "0-12-80-168-1-20".
            string[] macnumber = new string[6];
            for (int i = 0; i < 6; i++)
            {
                macnumber[i] = System.Convert.ToInt32(mac[i].Trim(), 16).ToString();
            }
            param.mac = macnumber[0] + "-" + macnumber[1] + "-" + macnumber[2] + "-" + macnumber[3] + "-" + macnumber[4] + "-" + macnumber[5];
            param.mask = mask[0] + "." + mask[1] + "." + mask[2] + "." + mask[3];
            param.gateway = gateway[0] + "." + gateway[1] + "." + gateway[2] + "." + gateway[3];
            param.port = port;

            //keepalive task stop
            DevicesKeepAliveTool.GetInst().removeActiveTaskById(m_devId);

            SeldeNexSDK obj = SeldeNexSDK.GetInst();
            if ( obj.SeldeNex_SetIPAddr(m_devId, param) == false)
            {
                string result = UtilityDll.ReadIniData("ModifyIP", "result_err", "", iniPath);
                this.Title = result;
                // The device keeps its old address and link, so it is watched again.
                obj.SENDKeepAlive();
                return;
            }
            else
            {
                // The port text has already parsed above, so this parse cannot fail here. These
                // values are what getDevIpandPort returns after the dialog closes.
                m_port = int.Parse(param.port);
                m_ip = param.ip;
                string result = UtilityDll.ReadIniData("ModifyIP", "result_ok", "", iniPath);
                this.Title = result;

                //close connection
                {
                    // The connection is closed, then there is a 500 ms pause before DialogResult
                    // true closes the dialog.
                    obj.SeldeNex_CloseConnectionById(m_devId);
                    Thread.Sleep(500);
                }

                this.DialogResult = true;
                return;
            }
            
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Reads the button captions and the title for the given language from
        /// Data/Language/&lt;lang&gt;.txt. A missing key yields an empty string.
        /// </summary>
        public void switch_language(string lang)
        {
            string text;
            string inipath = XSpliteS.Model.Global.App_path + "/Data/Language/" + lang + ".txt";

            text = UtilityDll.ReadIniData("ModifyIP", "apply", "", inipath);
            this.buttonOK.Content = text;
            text = UtilityDll.ReadIniData("ModifyIP", "cancel", "", inipath);
            this.buttonCancel.Content = text;

            text = UtilityDll.ReadIniData("ModifyIP", "Title", "", inipath);
            this.Title = text;

            // The icon is replaced only when SetWindowIcon returns a value. It is called a second
            // time to get the value it assigns.
            if (XSpliteS.Model.Global.SetWindowIcon() != null)
            {
                this.Icon = XSpliteS.Model.Global.SetWindowIcon();
            }
         
        }

        private void textBoxIP_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strIPAddr = textBoxIP.Text.Trim();
            string[] address = strIPAddr.Split('.');
            string strTriColor="";
            
            // Only text with exactly four dot-separated parts changes the MAC; other text leaves
            // it as it is.
            if (4 == address.Length)
            {
                List<byte> macList = new List<byte>();
                try
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        int value = 0;
                        // A part that fails TryParse becomes 0, and % 256 wraps larger numbers.
                        // For example, "300" becomes 44, shown as "2C".
                        int.TryParse(address[i].Trim(), out value);
                        macList.Add((byte)(value % 256));
                    }
                    if (4 == macList.Count)
                    {
                        strTriColor = string.Format("{0}{1:X2}-{2:X2}-{3:X2}",
                                            g_triColorMacPrefix, macList[1], macList[2], macList[3]);

                        textBoxMAC.Text = strTriColor;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }

        #region 搜索局域网内的UDP控制器

        /// <summary>
        /// Held while each search thread is created, recorded and started.
        /// </summary>
        private object StartCountLock = new object();

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchBtn.IsEnabled = false;
            SearchCount = 0;
            DeviceIPList.Clear();
            SearchDeviceThreadList.Clear();

           
            // Local addresses are read only once per dialog and reused on later searches.
            if (LocalIPList.Count == 0)
            {
                LocalIPList = NativeFunc.GetLocalIPAddress();
            }

            foreach (string ip in LocalIPList)
            {
                string LocalBeforeThree = ip.Split('.').ElementAt(0) + "."+ ip.Split('.').ElementAt(1)+ "." + ip.Split('.').ElementAt(2) + ".";
                LocalIPFrontThreeList.Add(LocalBeforeThree);
            }

            foreach(string ip in LocalIPList)
            {
                // SearchCount numbers the local addresses from 1, so SearchCount - 1 selects the
                // matching prefix.
                StartCount = 0;
                ++SearchCount;
                int MyLocalIP = int.Parse(ip.Split('.').ElementAt(3));
                string LocalIPBeforeThree = LocalIPFrontThreeList.ElementAt(SearchCount - 1);

                for (int SearchIP = 1; SearchIP < 255; ++SearchIP)
                {
                    if (SearchIP != MyLocalIP)
                    {
                        lock (StartCountLock)
                        {
                            Thread SearchThread = new Thread(SearchDevice);
                            string SearchIPStr = LocalIPBeforeThree + SearchIP.ToString();

                            SearchDeviceThreadList.Add(SearchThread);
                            SearchThread.Start(SearchIPStr);
                        }
                    }
                }


            }
        }


        private void SearchDevice(object o)
        {
            string SearchIP = o.ToString();
            string mac = NativeFunc.GetMacAddress(SearchIP);

            if (mac != "00:00:00:00:00:00")
            {
                     SeldeNexIP deviceIP = new SeldeNexIP();
                    deviceIP.ip = SearchIP;
                    deviceIP.mac = mac;
                    deviceIP.mask = "255.255.255.0";

                // The collection is bound to the grid, so it is changed only on the UI thread,
                // through BeginInvoke.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DeviceIPList.Add(deviceIP);
                    
                    Console.WriteLine(deviceIP.ip + deviceIP.mac);
                }));
             }

            int SearchEnd = 254;
            // The lookup for host .254 of the last local address's prefix ends the search. It
            // rebinds the grid and re-enables the Search button.
            if (SearchIP == LocalIPFrontThreeList.ElementAt(LocalIPList.Count - 1) + SearchEnd.ToString())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Setting ItemsSource to null first forces the grid to rebind to the same
                    // collection.
                    deviceList.ItemsSource = null;
                    deviceList.ItemsSource = DeviceIPList;
                    SearchBtn.IsEnabled = true;
                }));

            }
        }
        #endregion
    }
}
