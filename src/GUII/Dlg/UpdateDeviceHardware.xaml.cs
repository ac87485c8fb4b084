/*
 * Runs a dialog that sends a chip (.bin) or FPGA (.bit) firmware file to one selected device in
 * 1024-byte packets on a BackgroundWorker and shows progress and the result. A file comes from a
 * select button or a drop, and an update button closes the normal SDK connection, reconnects
 * through UpdateFirmwareProxy and starts the worker. The worker reads m_update_file, m_updateType
 * and m_devId, which the click handlers set on the UI thread before starting it. It leaves its
 * outcome in m_bUpdateResult for the completion handler. SetDevId is called from outside to pick
 * the device and show its status.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using Microsoft.Win32;
using XSpliteS.Commun;
using System.IO;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.ComponentModel;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// UpdateDeviceHardware.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateDeviceHardware : Window
    {

        /// <summary>
        /// Localized result messages loaded by switch_language and shown in a TipDlg when a
        /// transfer completes.
        /// </summary>
        private string m_updateResultChipOK;
        private string m_updateResultChipFail;
        private string m_updateResultFirmwareOK;
        private string m_updateResultFirmwareFail;

        /// <summary>
        /// Style index and system-menu bit used by removeBar to strip the title-bar menu and close
        /// button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Runs transmit_DoWork off the UI thread; its progress and completion events come back on
        /// the UI thread, where the controls are touched.
        /// </summary>
        BackgroundWorker bgwork_update_device = new BackgroundWorker();


        uint m_devId;
        DEVICE_STATUS m_devStatus;
        /// <summary>
        /// Set on the worker thread and read by backgroundWork_RunWorkCompleted; it is true only
        /// after every packet was accepted.
        /// </summary>
        bool m_bUpdateResult = false;
        UpdateDeviceType m_updateType;
        string m_update_file = "";

        /// <summary>
        /// Shown beside a part whose status is one of the updating values.
        /// </summary>
        string m_strNeedUpdateSoftTip = "Must Update Device Firmware";

        public UpdateDeviceHardware()
        {
            InitializeComponent();

            // Loads the texts and result messages before anything else is shown.
            switch_language(Global.languageId);

            // The update buttons stay disabled until a file is chosen or dropped.
            buttonUpdateChip.IsEnabled = false;
            buttonUpdateFPGAFirm.IsEnabled = false;

            progressBarUpdate.Maximum = 0;
            progressBarUpdate.Maximum = 100;

            bgwork_update_device.DoWork += new DoWorkEventHandler(transmit_DoWork);
            bgwork_update_device.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWork_RunWorkCompleted);
            bgwork_update_device.ProgressChanged += new ProgressChangedEventHandler(backgroundWork_ProgressChanged);
            bgwork_update_device.WorkerReportsProgress = true;
            bgwork_update_device.WorkerSupportsCancellation = true;

            // Binds to the shared device list that SetDevId indexes by position.
            comboBoxDevices.ItemsSource = SeldeNexModel.m_devIpLists;

            update_dev_chip_tip.Text = "";
            update_dev_fpga_tip.Text = "";
            update_dev_chip_tip.IsEnabled = false;
            update_dev_fpga_tip.IsEnabled = false;
        }

        /// <summary>
        /// Colours each part's label green or red and sets its tip text; a status outside the four
        /// listed values leaves the display unchanged.
        /// </summary>
        private void setDeviceStatus(DEVICE_STATUS status)
        {

            switch (status)
            {
                case DEVICE_STATUS.DEVICE_STATUS_NORMAL:
                    {
                        labelSingleChip.Background = Brushes.Green;
                        labelFpgaFirmware.Background = Brushes.Green;
                        update_dev_chip_tip.Text = "";
                        update_dev_fpga_tip.Text = "";
                        // Only the normal case disables the tips; the other cases leave IsEnabled
                        // as it was.
                        update_dev_chip_tip.IsEnabled = false;
                        update_dev_fpga_tip.IsEnabled = false;
                    }
                    break;
                case DEVICE_STATUS.DEVICE_STATUS_CHIP_UPDATING:
                    {
                        labelSingleChip.Background = Brushes.Red;
                        labelFpgaFirmware.Background = Brushes.Green;
                        update_dev_chip_tip.Text = m_strNeedUpdateSoftTip;
                        update_dev_fpga_tip.Text = "";
                    }
                    break;
                case DEVICE_STATUS.DEVICE_STATUS_FPGA_UPDATING:
                    {
                        labelSingleChip.Background = Brushes.Green;
                        labelFpgaFirmware.Background = Brushes.Red;
                        update_dev_chip_tip.Text = "";
                        update_dev_fpga_tip.Text = m_strNeedUpdateSoftTip;
                    }
                    break;
                case DEVICE_STATUS.DEVICE_STATUS_CHIP_FPGA_UPDATING:
                    {
                        labelSingleChip.Background = Brushes.Red;
                        labelFpgaFirmware.Background = Brushes.Red;
                        update_dev_chip_tip.Text = m_strNeedUpdateSoftTip;
                        update_dev_fpga_tip.Text = m_strNeedUpdateSoftTip;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Selects the combo entry whose Id equals devId, taking the last match and index 0 when
        /// none matches.
        /// </summary>
        public void SetDevId(uint devId, DEVICE_STATUS devStatus)
        {
            m_devId = devId;
            m_devStatus = devStatus;

            int idx = 0;
            int count = SeldeNexModel.GetInst().GetDeviceCount();
            for (int i = 0; i < count; ++i)
            {
                if (SeldeNexModel.m_devIpLists[i].Id == devId)
                {
                    idx = i;
                }
            }
            // Changing the index raises comboBoxDevices_SelectionChanged, which re-reads the
            // status from the model, so the status passed in is applied afterwards and wins.
            comboBoxDevices.SelectedIndex = idx;

            setDeviceStatus(m_devStatus);
        }

        /// <summary>
        /// Sends m_update_file to the device and keeps a copy of every accepted packet in a
        /// timestamped file under Config; failing to create that copy does not stop the transfer.
        /// </summary>
        private void transmit_DoWork(object sender, DoWorkEventArgs e)
        {
            m_bUpdateResult = false;
            // Get the BackgroundWorker that raised this event.
            BackgroundWorker worker = sender as BackgroundWorker;

            Console.WriteLine("transmit_DoWork");

            string currentTimeStr = "";
            string debug_file_str = "";
            string path_file = m_update_file;
            FileStream debugFile = null;
            BinaryWriter debug_data_stream_writer = null;
            System.IO.Stream fileStream = null;
            try
            {
                DateTime datetimeNow = DateTime.Now;
                DateTime dtlocal = datetimeNow.ToLocalTime();

                // Builds a suffix from the local year, month, day, hour, minute and second joined
                // by dashes, so each run writes a new copy.
                currentTimeStr = string.Format(".{0}-{1}-{2}_{3}-{4}-{5}", dtlocal.Year, dtlocal.Month, dtlocal.Day, dtlocal.Hour, dtlocal.Minute, dtlocal.Second);

                string[] lstrSplit = new string[] { @"\", "/" };
                string[] lpath = path_file.Split(lstrSplit, StringSplitOptions.RemoveEmptyEntries);
                // Takes the last path segment; an empty path gives no segments, the indexing
                // throws and the catch below leaves the copy unmade.
                string fileName = lpath[lpath.Length - 1];

                debug_file_str = Global.App_path + "\\Config\\"+ fileName+ currentTimeStr;

                debugFile = new FileStream(debug_file_str, FileMode.Create);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            if (debugFile != null)
            {
                debug_data_stream_writer = new BinaryWriter(debugFile);
            }
            try
            {
                if (worker.CancellationPending == false)
                {
                    // The whole file is read into memory; a missing file throws into the outer
                    // catch and the result stays false.
                    fileStream = System.IO.File.OpenRead(m_update_file);
                    byte[] bytes = new byte[fileStream.Length];

                    int readLen = 0;
                    int packetNums = 0;
                    int packPackLen = 0;
                    readLen = fileStream.Read(bytes, 0, (int)fileStream.Length);

                    if (readLen == fileStream.Length)
                    {
                        // Announces the type and total byte count first; if the device refuses, no
                        // packet is sent and the result stays false.
                        if (UpdateFirmwareProxy.GetInst().UpdateDeviceStartFlag(m_updateType, readLen) == true)
                        {
                            // Rounds up to whole packets, e.g. 2500 bytes gives 2 + 1 = 3 packets.
                            packetNums = (int)(fileStream.Length / 1024) + (fileStream.Length % 1024 > 0 ? 1 : 0);
                            int count = 0;
                            for (count = 0; count < packetNums; count++)
                            {
                                // Bytes still to send; for 2500 bytes and count 2 this is 2500 -
                                // 2048 = 452, which takes the shorter branch below.
                                packPackLen = readLen - 1024 * count;
                                if (packPackLen > 1024)
                                {
                                    byte[] data = bytes.Skip(count * 1024).Take(1024).ToArray();
                                    if (UpdateFirmwareProxy.GetInst().UpdateDeviceFirmwareData(m_updateType, m_devId, data))
                                    {
                                        // Integer percent held under 100 until the end; with 3
                                        // packets this reports 0, 33 and 66.
                                        worker.ReportProgress(99 * count / packetNums, count);
                                        if (debug_data_stream_writer != null)
                                        {
                                            debug_data_stream_writer.Write(data);
                                            debug_data_stream_writer.Flush();
                                        }

                                        // Invoke blocks until the label shows the one-based packet
                                        // number, so it always reads the current count.
                                        Dispatcher.Invoke(new Action(() => {
                                            labelTransmitId.Content = (count + 1).ToString();
                                        }));
                                    }
                                    else
                                    {
                                        // A refused packet stops the loop early, so count stays
                                        // below packetNums and the completion check fails.
                                        m_bUpdateResult = false;
                                        worker.CancelAsync();
                                        break;
                                    }
                                }
                                else
                                {
                                    // Sends the last packet, which is at most 1024 bytes; a
                                    // remainder of exactly 1024 also lands here.
                                    byte[] data = bytes.Skip(count * 1024).Take(packPackLen).ToArray();
                                    if (UpdateFirmwareProxy.GetInst().UpdateDeviceFirmwareData(m_updateType, m_devId, data))
                                    {
                                        worker.ReportProgress(99 * count / packetNums, count);
                                        if (debug_data_stream_writer != null)
                                        {
                                            debug_data_stream_writer.Write(data);
                                            debug_data_stream_writer.Flush();
                                        }

                                        Dispatcher.Invoke(new Action(() => {
                                            labelTransmitId.Content = (count + 1).ToString();
                                        }));
                                    }
                                    else
                                    {
                                        m_bUpdateResult = false;
                                        worker.CancelAsync();
                                        break;
                                    }
                                }
                            }

                            // Equal only when the loop ran to the end without a break.
                            if (count == packetNums)
                            {
                                m_bUpdateResult = true;
                                worker.ReportProgress(100);
                            }
                        }
                    }
                    // Closed on the normal path; the catch below closes them when an exception
                    // skips this.
                    fileStream.Close();
                    if (debug_data_stream_writer != null)
                    {
                        debug_data_stream_writer.Close();
                    }
                }
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.Message);
                worker.CancelAsync();
                // A missing file or a failed device call leaves neither file open.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (debug_data_stream_writer != null)
                {
                    debug_data_stream_writer.Close();
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after the worker, whatever its outcome: ends the update on the
        /// device, re-enables navigation and selection and reports success or failure.
        /// </summary>
        private void backgroundWork_RunWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Called on success, failure and exception paths alike.
            UpdateFirmwareProxy.GetInst().UpdateDeviceEndFlag();

            buttonQuit.IsEnabled = true;
            comboBoxDevices.IsEnabled = true;
            buttonSelectChip.IsEnabled = true;
            buttonSelectFirmware.IsEnabled = true;

            string updateResult = "";
            if (m_bUpdateResult == true)
            {
                if (UpdateDeviceType._e_device_update_chip == m_updateType)
                {
                    updateResult = m_updateResultChipOK;
                    labelSingleChip.Background = Brushes.Green;

                    // On success the same update button is enabled again, so the file can be sent
                    // once more; after a failure it stays disabled until a file is chosen again.
                    buttonUpdateChip.IsEnabled = true;

                    // Writes a new status for this device into the shared model.
                    SeldeNexModel.GetInst().UpdateDeviceStatusById(m_devId,DEVICE_STATUS.DEVICE_STATUS_CHIP_UPDATING);
                }
                else if (UpdateDeviceType._e_device_update_fpga == m_updateType)
                {
                    updateResult = m_updateResultFirmwareOK;
                    labelFpgaFirmware.Background = Brushes.Green;

                    SeldeNexModel.GetInst().UpdateDeviceStatusById(m_devId, DEVICE_STATUS.DEVICE_STATUS_FPGA_UPDATING);

                    buttonUpdateFPGAFirm.IsEnabled = true;
                }
            }
            else
            {
                if (UpdateDeviceType._e_device_update_chip == m_updateType)
                {
                    updateResult = m_updateResultChipFail;
                }
                else if (UpdateDeviceType._e_device_update_fpga == m_updateType)
                {
                    updateResult = m_updateResultFirmwareFail;
                }
            }

            TipDlg tip = new TipDlg();
            tip.Title = this.Title;
            tip.SetInfor(updateResult);
            tip.ShowDialog();
        }

        /// <summary>
        /// Each report also disables selection and both update buttons, so files cannot be changed
        /// mid-transfer; the completion handler enables selection again.
        /// </summary>
        private void backgroundWork_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int count = e.ProgressPercentage;
            progressBarUpdate.Value = count;
            buttonSelectChip.IsEnabled = false;
            buttonSelectFirmware.IsEnabled = false;
            buttonUpdateChip.IsEnabled = false;
            buttonUpdateFPGAFirm.IsEnabled = false;

        }


        /// <summary>
        /// Reads each text from the UpdateDeviceHardware section of Data/Language/&lt;lang&gt;.txt
        /// under the application path; a missing key gives an empty string.
        /// </summary>
        public void switch_language(string lang)
        {
            string lang_file, tmpValue;
            lang_file = Global.App_path + "/Data/Language/" + lang + ".txt";
            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "Title", "", lang_file);
            this.Title = tmpValue;
            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "labelSingleChip", "", lang_file);
            this.labelSingleChip.Content = tmpValue;
            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "labelFpgaFirmware", "", lang_file);
            this.labelFpgaFirmware.Content = tmpValue;
            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "buttonSelectChip", "", lang_file);
            this.buttonSelectChip.Content = tmpValue;
            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "buttonSelectFirmware", "", lang_file);
            this.buttonSelectFirmware.Content = tmpValue;
            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "buttonUpdateChip", "", lang_file);
            this.buttonUpdateChip.Content = tmpValue;
            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "buttonUpdateFPGAFirm", "", lang_file);
            this.buttonUpdateFPGAFirm.Content = tmpValue;
            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "buttonQuit", "", lang_file);
            this.buttonQuit.Content = tmpValue;
            m_updateResultChipOK = UtilityDll.ReadIniData("UpdateDeviceHardware", "updateResultChipOK", "", lang_file);
            m_updateResultChipFail = UtilityDll.ReadIniData("UpdateDeviceHardware", "updateResultChipFail", "", lang_file);
            m_updateResultFirmwareOK = UtilityDll.ReadIniData("UpdateDeviceHardware", "updateResultFirmwareOK", "", lang_file);
            m_updateResultFirmwareFail = UtilityDll.ReadIniData("UpdateDeviceHardware", "updateResultFirmwareFail", "", lang_file);

            tmpValue = UtilityDll.ReadIniData("UpdateDeviceHardware", "labelDevName", "", lang_file);
            labelDevice.Content = tmpValue;

            // The icon is set only when Global.SetWindowIcon returns one.
            if (Global.SetWindowIcon() != null)
                this.Icon = Global.SetWindowIcon();

        }

        /// <summary>
        /// Setting DialogResult closes the dialog when it was opened with ShowDialog.
        /// </summary>
        private void buttonQuit_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        /// <summary>
        /// Starts an FPGA update of the selected device with the path in textBox_firmware.
        /// </summary>
        private void buttonUpdateFPGAFirm_Click(object sender, RoutedEventArgs e)
        {
            // Stops the keep-alive task before the connection used by the update is changed.
            DevicesKeepAliveTool.GetInst().StopTask();

            string filePath = "";
            m_updateType = UpdateDeviceType._e_device_update_fpga;

            filePath = textBox_firmware.Text.Trim();
            RENTAREN_DEVICE_IP devId = new RENTAREN_DEVICE_IP();
            SeldeNexModel.GetInst().GetDevIPAddr(m_devId, ref devId);
            // Paths shorter than five characters, such as an empty box, start nothing.
            if (filePath.Length >= 5)
            {
                buttonUpdateFPGAFirm.IsEnabled = false;
                comboBoxDevices.IsEnabled = false;

                // Closes the normal SDK connection and waits one second on the UI thread before
                // the update connection is tried.
                SeldeNexSDK.GetInst().SeldeNex_CloseConnection(devId.Id);
                Thread.Sleep(1000);

                if (UpdateFirmwareProxy.GetInst().TryToConnectDevice(devId))
                {
                    m_bUpdateResult = false;
                    m_update_file = filePath;
                    buttonQuit.IsEnabled = false;
                    buttonUpdateChip.IsEnabled = false;
                    buttonUpdateFPGAFirm.IsEnabled = false;
                    // The file and type are set before the worker starts, as transmit_DoWork reads
                    // them from these fields.
                    bgwork_update_device.RunWorkerAsync();
                }
                else
                {
                    // When the reconnect fails, the button and device list are enabled again so
                    // the user can retry.
                    buttonUpdateFPGAFirm.IsEnabled = true;
                    comboBoxDevices.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Starts a chip update with the path in textBox_chip, in the same way as the FPGA handler
        /// but waiting only 100 ms after closing the connection.
        /// </summary>
        private void buttonUpdateChip_Click(object sender, RoutedEventArgs e)
        {
            DevicesKeepAliveTool.GetInst().StopTask();

            string filePath = "";
            m_updateType = UpdateDeviceType._e_device_update_chip;

            RENTAREN_DEVICE_IP devId = new RENTAREN_DEVICE_IP();
            SeldeNexModel.GetInst().GetDevIPAddr(m_devId, ref devId);

            filePath = textBox_chip.Text.Trim();
            Console.WriteLine("**********1");
            if (filePath.Length >= 5)
            {
                Console.WriteLine("**********2");
                buttonUpdateChip.IsEnabled = false;
                comboBoxDevices.IsEnabled = false;

                SeldeNexSDK.GetInst().SeldeNex_CloseConnection(devId.Id);
                Thread.Sleep(100);

                if (UpdateFirmwareProxy.GetInst().TryToConnectDevice(devId))
                {
                    Console.WriteLine("**********3");
                    m_bUpdateResult = false;
                    m_update_file = filePath;
                    buttonQuit.IsEnabled = false;
                    buttonUpdateChip.IsEnabled = false;
                    buttonUpdateFPGAFirm.IsEnabled = false;
                    bgwork_update_device.RunWorkerAsync();
                    Console.WriteLine("**********4");
                }
                else
                {
                    buttonUpdateChip.IsEnabled = true;
                    comboBoxDevices.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Lets the user pick a .bin file starting in the application folder; on OK it fills
        /// textBox_chip, enables the chip update button and clears the packet counter.
        /// </summary>
        private void buttonSelectChip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                SeldeNexSDK.GetInst();
                string path = Global.App_path;
                dlg.Title = "Chip Firmware";
                dlg.Filter = "Chip Firmware File(.bin)|*.bin";
                dlg.InitialDirectory = path;
                dlg.Multiselect = false;


                if (dlg.ShowDialog() == true)
                {
                    string name = dlg.FileName;
                    textBox_chip.Text = name.Trim();
                    buttonUpdateChip.IsEnabled = true;
                    labelTransmitId.Content = "";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Lets the user pick a .bit file for the FPGA; any exception from the dialog or the file
        /// is logged, leaving the text box as it was.
        /// </summary>
        private void buttonSelectFirmware_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Also sets the update type, though the update click handler sets it again before
                // the worker reads it.
                m_updateType = UpdateDeviceType._e_device_update_fpga;
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                SeldeNexSDK.GetInst();
                string path = Global.App_path;
                dlg.Title = "FPGA Firmware";
                dlg.Filter = "FPGA Firmware File(.bit)|*.bit";
                dlg.InitialDirectory = path;
                dlg.Multiselect = false;


                if (dlg.ShowDialog() == true)
                {
                    String name = dlg.FileName;
                    // Opening and closing the file makes an unreadable choice throw into the catch
                    // before the path is accepted.
                    dlg.OpenFile().Close();
                    textBox_firmware.Text = name.Trim();
                    buttonUpdateFPGAFirm.IsEnabled = true;
                    labelTransmitId.Content = "";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = false;
        }

        /// <summary>
        /// Removes the system menu bit from the window style, which hides the title-bar close
        /// button so the dialog is left through Quit.
        /// </summary>
        private void removeBar()
        {
            IntPtr windowHandle = new WindowInteropHelper(this).Handle;
            SetWindowLong(windowHandle,
            GWL_STYLE, GetWindowLong(windowHandle, GWL_STYLE) & ~WS_SYSMENU);
        }

        /// <summary>
        /// The window handle that removeBar needs exists once the window is loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            removeBar();
        }

        /// <summary>
        /// Tracks the chosen device and shows its status from the model; the status stays normal if
        /// the model does not change it.
        /// </summary>
        private void comboBoxDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                int idx = cb.SelectedIndex;
                RENTAREN_DEVICE_IP devId = cb.SelectedItem as RENTAREN_DEVICE_IP;
                m_devId = devId.Id;
                DEVICE_STATUS status = DEVICE_STATUS.DEVICE_STATUS_NORMAL;
                SeldeNexModel.GetInst().GetDeviceStatusById(m_devId, ref status);
                setDeviceStatus(status);
            }
        }

        /// <summary>
        /// Accepts dropped files and routes each by name: .bin goes to the chip box, .bit to the
        /// FPGA box.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            string curPath = "";

            // A file dropped while a transfer runs is ignored, as the select buttons are then.
            if (!bgwork_update_device.IsBusy && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                Array ar = (Array)e.Data.GetData(DataFormats.FileDrop);
                for (int i = 0; i < ar.Length; ++i)
                {
                    curPath = (string)ar.GetValue(i);
                    string[] lstrSplit = new string[] { @"\", "/" };
                    string[] lpath = curPath.Split(lstrSplit, StringSplitOptions.RemoveEmptyEntries);
                    string fileName = lpath[lpath.Length - 1];
                    // The test is a substring match with .bin checked first; with several files
                    // dropped, the last match of each kind stays in its box.
                    if (lpath[lpath.Length - 1].Contains(".bin"))
                    {
                        this.textBox_chip.Text = curPath;
                        buttonUpdateChip.IsEnabled = true;
                        labelTransmitId.Content = "";
                    }
                    else if (lpath[lpath.Length - 1].Contains(".bit"))
                    {
                        this.textBox_firmware.Text = curPath;
                        buttonUpdateFPGAFirm.IsEnabled = true;
                        labelTransmitId.Content = "";
                    }
                }
            }
        }

    }
}
