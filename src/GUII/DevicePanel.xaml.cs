/*
 * Backs a WPF panel that edits the shared device list SeldeNexModel.m_devIpLists, shown in
 * DeviceDataGrid. The count box and apply button grow or shrink that list through saveToDb, which
 * refreshes the grid, saves the model and rebuilds the input channel tree. Cell edits check names,
 * IPs and ports, write them into the list entries and save the same way. IP or port changes set
 * m_bIPAddrDirty, so the next apply while connected first closes all devices. Texts come from a
 * per-language INI file, and double-clicking a scene item recalls it and redraws the wall view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using XSpliteS.Commun;
using XSpliteS.GUII.Dlg;
using XSpliteS.Model;
using XSpliteS.SceneModel;

namespace XSpliteS.GUII
{
    /// <summary>
    /// DevicePanel.xaml 的交互逻辑
    /// </summary>
    public partial class DevicePanel : UserControl
    {
        public DevicePanel()
        {
            InitializeComponent();

            // The grid is bound before the texts are set, so it shows the model's current list as
            // soon as the panel exists.
            this.UpdateDeviceGridData();

            // update ui
            this.switch_language(Global.languageId);
        }

        /// <summary>
        /// Sets the main window's connect button from the current language file. True shows the
        /// "connect" text in black, and false shows the "dis_connect" text in green.
        /// </summary>
        private void setInterfaceStatus(bool status)
        {
            String content;
            String lang_id = Global.languageId;
            // The language file path is App_path + "/Data/Language/" + language id + ".txt", and
            // the [dev] section holds this panel's texts.
            string lang_file = Global.App_path + "/Data/Language/" + lang_id + ".txt";
            if (status == true)
            {
                content = UtilityDll.ReadIniData("dev", "connect", "", lang_file);
                gui.gui_.buttonConnect2Device.Content = content;
                gui.gui_.buttonConnect2Device.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                content = UtilityDll.ReadIniData("dev", "dis_connect", "", lang_file);
                gui.gui_.buttonConnect2Device.Content = content;
                gui.gui_.buttonConnect2Device.Foreground = System.Windows.Media.Brushes.Green;
            }
        }

        /// <summary>
        /// Public way for other code to apply the count box and save, the same path the submit
        /// button takes.
        /// </summary>
        public void ConnectStatus()
        {
            saveToDb();
        }
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // Marking the routed event handled stops it bubbling on to parent elements.
            e.Handled = true;
            ConnectStatus();

        }

        /// <summary>
        /// Makes the device list length match the count box, refreshes the grid, saves the model
        /// and rebuilds the input channel tree. A count of zero or less shows an error and leaves
        /// the list as it was. Text that is not a number makes int.Parse throw; the exception is
        /// written to the console and shown.
        /// </summary>
        private void saveToDb()
        {
            string strCount;

            strCount = textDevListCount.Text;
            try
            { 
                // A value beyond the int range also throws, as an OverflowException, and lands in
                // the same catch block as non-numeric text.
                int devlistCount = int.Parse(strCount);
                if (devlistCount > 0)
                {

                    SeldeNexModel model = SeldeNexModel.GetInst();
                    SeldeNexSDK seldeNex = SeldeNexSDK.GetInst();
                    ObservableCollection<RENTAREN_DEVICE_IP> devConnectedLists = SeldeNexModel.m_devIpLists;
                    // When the count already matches, the list is left alone and only the grid is
                    // refreshed before saving.
                    if (devlistCount != devConnectedLists.Count)
                    {
                      
                        uint id;
                        if (devlistCount > devConnectedLists.Count)
                        {

                            // Grows the list from its end. For example, with 2 entries and a count
                            // of 4, i runs 2 and 3, adding "Device 3" and "Device 4". Each new
                            // entry gets a fixed default address, port "1024" and status "0", and
                            // the SDK registers it as a main device by id.
                            for (uint i = (uint)(devConnectedLists.Count);
                                i < devlistCount;
                                i++)
                            {
                                RENTAREN_DEVICE_IP devConnect = new RENTAREN_DEVICE_IP();

                                // Ids are the 1-based list position, and the cell-edit handler
                                // depends on this when it finds a row's entry by row index + 1.
                                id = i + 1;
                                devConnect.Id = id;
                                devConnect.Ip = "192.168.1.25";
                                devConnect.Port = "1024";
                                devConnect.Status = "0";
                                devConnect.dev_Name = "Device " + id.ToString();

                                SeldeNexModel.m_devIpLists.Add(devConnect);

                                seldeNex.UpdateDeviceMode(id, EnumDeviceMode.DeviceMode_MainDevice);
                            }
                        }
                        else
                        {
                            // Shrinks the list by removing from the end backwards, so the
                            // remaining indices stay valid. For example, going from 5 to 3 removes
                            // index 4 and then index 3, that is devices 5 and 4.
                            for (int i = (devConnectedLists.Count - 1);
                                i >= (int)(devlistCount);
                                i--)
                            {
                                id = (uint)(i + 1);
                                SeldeNexModel.m_devIpLists.RemoveAt(i);
                            }
                        }
                        
                        
                        UpdateDeviceGridData();

                    }
                    else 
                    {
                        UpdateDeviceGridData();
                    }

                    // The model is saved only after the list length matches the count. The input
                    // panel's channel tree is then rebuilt from the updated list.
                    model.saveDB();
                    gui.gui_.InputSourcePanel.updateInputChannelTree();
                }
                else
                {
                    TipDlg tipDlg = new TipDlg();
                    // The error text is looked up by code for the current language, so the dialog
                    // follows the language setting.
                    string message = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_DeviceCount);
                    tipDlg.SetInfor(message);
                    tipDlg.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                TipDlg tipDlg = new TipDlg();
                tipDlg.SetInfor(ex.Message);
                tipDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Apply button handler. When connected and an IP or port was changed since the last apply,
        /// it closes all devices before saving. Clearing the flag first means that close happens
        /// once per batch of changes.
        /// </summary>
        private void Count_Apply(object sender, RoutedEventArgs e)
        {
            if (Global.connectStatus && m_bIPAddrDirty)
            {
                m_bIPAddrDirty = false;
                gui.gui_.CloseAllDevice();
            }

            saveToDb();
            // The device link data is saved separately, after the main model save.
            SeldeNexModel.GetInst().SaveDB_DevLinkdb();
            // Recentring and redrawing happen only while a view is current. The camera and devices
            // are centred before the canvas is redrawn.
            if (gui.currentView != null)
            {
                // update window display
                gui.DevicesView_.centreCamera();
                gui.DevicesView_.moveDevicesToCenter();
                gui.DevicesView_.centreDevicesDisplayPanel();
                gui.redrawCanvas();
            }
        }

        /// <summary>
        /// Puts the current list length into the count box, so an apply with no edits keeps the
        /// list unchanged.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            SeldeNexModel model = SeldeNexModel.GetInst();

            if (model != null)
            {
                string strCount;
                ObservableCollection<RENTAREN_DEVICE_IP> devipLists = SeldeNexModel.m_devIpLists;
                int devipLists_count = devipLists.Count;
                strCount = devipLists_count.ToString();
                textDevListCount.Text = strCount;
                for (int devIndex = 0; devIndex < devipLists_count; devIndex++)
                {
                    RENTAREN_DEVICE_IP devip = devipLists[devIndex];
                }
            }
        }
        /// <summary>
        /// Rebinds the grid to the model's device list. Setting DataContext to null first forces
        /// WPF to rebind even when GetDevIPList returns the same collection, because assigning an
        /// unchanged value raises no change. Exceptions here are swallowed.
        /// </summary>
        public void UpdateDeviceGridData()
        {
            try
            {
                SeldeNexModel model = SeldeNexModel.GetInst();
                ObservableCollection<RENTAREN_DEVICE_IP> devipLists = SeldeNexModel.m_devIpLists;
                DeviceDataGrid.DataContext = null;
                DeviceDataGrid.DataContext = SeldeNexModel.GetDevIPList();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Runs before the grid commits an edit. The column is chosen by display index: 0 name, 1
        /// IP, 2 port, 3 status. The list entry is the one whose Id equals the row index + 1.
        /// </summary>
        private void DeviceDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // An edit cancelled with Escape changes nothing.
            if (e.EditAction == DataGridEditAction.Cancel)
            {
                return;
            }
            FrameworkElement editingEle = (FrameworkElement)e.EditingElement;
            // The typed text is read from the cell's TextBox editing element, not from the bound
            // item, because the item is not yet updated.
            string strValue = (editingEle as TextBox).Text;
            DataGridColumn column = e.Column;
            int column_num = column.DisplayIndex;
            DataGridRow row = e.Row;
            int row_num = row.GetIndex();
            int id = row_num + 1;
            SeldeNexModel model = SeldeNexModel.GetInst();
            int count = SeldeNexModel.m_devIpLists.Count;
            for (int i = 0; i < count; ++i)
            {
                if ((int)(SeldeNexModel.m_devIpLists[i].Id) == id)
                {
                    if (0 == column_num)//Name
                    {
                        SeldeNexModel.m_devIpLists[i].dev_Name = strValue;

                        // saveToDb also re-reads the count box, so a count typed there but not
                        // applied takes effect with this name edit.
                        saveToDb();
                    }
                    else if (1 == column_num)//IP
                    {
                        // The previous address is kept to restore on invalid input. A value of one
                        // character or less is replaced by the fixed default address.
                        string valueOld = SeldeNexModel.m_devIpLists[i].Ip;
                        if (valueOld.Length <= 1)
                        {
                            valueOld = "192.168.1.25";
                        }
                        string[] listValue = strValue.Split('.');

                        if (4 == listValue.Length)
                        {
                            bool bErr = true;
                            int val = 0;
                            for (int slice = 0; slice < 4; slice++)
                            {
                                bErr = false;
                                if (int.TryParse(listValue[slice], out val))
                                {
                                    if (val <= 255 && val >= 0)
                                    {
                                        if (0 == slice)
                                        {
                                            if (val >= 1)
                                            {
                                                bErr = true;
                                            }
                                        }
                                        else if (3 == slice)
                                        {
                                            if (val >= 1 && val <= 254)
                                            {
                                                bErr = true;
                                            }
                                        }
                                        else
                                        {
                                            bErr = true;
                                        }
                                    }
                                }
                                if (!bErr)
                                {
                                    break;
                                }
                            }
                            if (bErr)
                            {
                                // Only a real change marks the address dirty and saves, so
                                // re-entering the same address does nothing.
                                if (SeldeNexModel.m_devIpLists[i].Ip != strValue)
                                {
                                    m_bIPAddrDirty = true;
                                    SeldeNexModel.m_devIpLists[i].Ip = strValue;
                                    saveToDb();
                                }
                            }
                            else
                            {
                                // On failed validation the entry's previous address is put back.
                                SeldeNexModel.m_devIpLists[i].Ip = valueOld;
                            }
                        }
                        else
                        {
                            SeldeNexModel.m_devIpLists[i].Ip = valueOld;
                        }
                    }
                    else if (2 == column_num)//Port
                    {
                        int port = 0;
                        // Ports are normalised through int parsing. "0080" becomes "80", and any
                        // number outside 1–65535, such as "70000", becomes "1024". The port is
                        // marked dirty and saved only when the normalised text differs from the
                        // stored one.
                        if (int.TryParse(strValue, out port))
                        {
                            if (port < 1 || port > 65535)
                            {
                                port = 1024;
                            }

                            strValue = string.Format("{0}", port);
                            if (SeldeNexModel.m_devIpLists[i].Port != strValue)
                            {
                                m_bIPAddrDirty = true;
                                SeldeNexModel.m_devIpLists[i].Port = strValue;
                                saveToDb();
                            }
                        }
                        else
                        {
                            // Non-numeric text always resets the port to "1024", marks it dirty
                            // and saves, even if it was already "1024".
                            strValue = string.Format("{0}", 1024);
                            SeldeNexModel.m_devIpLists[i].Port = strValue;
                            m_bIPAddrDirty = true;
                            saveToDb();
                        }
                    }
                    else if (3 == column_num)//Status
                    {
                        // Status is stored as typed, with no check and no save.
                        SeldeNexModel.m_devIpLists[i].Status = strValue;
                    }
                    break;
                }
            }

        }
        /// <summary>
        /// Set by IP and port edits and by the modify dialog. It is read and cleared in Count_Apply
        /// to decide whether to close all devices.
        /// </summary>
        private bool m_bIPAddrDirty;
        /// <summary>
        /// Context-menu handler for the selected row. On OK it writes the new IP and port through
        /// the model, saves, rebinds the grid and marks the address dirty. It then stops the
        /// keep-alive task and closes the SDK connection. If the panel was connected, it also
        /// clears the wall's input windows and resets the connect button and connectStatus.
        /// Exceptions go only to the console.
        /// </summary>
        private void Menu_ModifyDevice(object sender, RoutedEventArgs e)
        {
            try
            {
                ModifyDeviceIP modifyDlg = new ModifyDeviceIP();
                DataGrid m_grid = this.DeviceDataGrid;
                if (m_grid != null)
                {
                    int index = m_grid.SelectedIndex;
                    if (-1 != index)
                    {
                        var dev = m_grid.SelectedItem;
                        RENTAREN_DEVICE_IP devInfo = (RENTAREN_DEVICE_IP)(dev);
                        uint devId = devInfo.Id;
                        modifyDlg.setDevId(devId);
                        if (modifyDlg.ShowDialog() == true)
                        {
                            string ipAddr = "";
                            // Port starts at 1024 and is then overwritten by reference from the
                            // dialog.
                            int port = 1024;
                            modifyDlg.getDevIpandPort(ref ipAddr, ref port);

                            SeldeNexModel model = SeldeNexModel.GetInst();
                            model.setIPandPort(devId, ipAddr, port);
                            model.saveDB();
                            DeviceDataGrid.DataContext = null;
                            DeviceDataGrid.DataContext = (SeldeNexModel.GetDevIPList());

                            m_bIPAddrDirty = true;

                            DevicesKeepAliveTool controller = DevicesKeepAliveTool.GetInst();
                            controller.StopTask();
                            SeldeNexSDK.GetInst().SeldeNex_CloseConnection();

                            // The canvas is redrawn only when removeAllInputWindow reports
                            // success. The flag is cleared after the button change, so the UI
                            // shows "connect" once the connection is closed.
                            if (Global.connectStatus)
                            {
                                if (gui.displayWall.removeAllInputWindow())
                                {
                                    gui.redrawCanvas();
                                }

                                setInterfaceStatus(true);
                                Global.connectStatus = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }


        /// <summary>
        /// Reloads every label, column header and menu text of the panel from the chosen language
        /// file. Each key is read from the [dev] or [Menu_Modify_IP] section.
        /// </summary>
        public void switch_language(string lang)
        {
            string content;
            string lang_file = Global.App_path + "/Data/Language/" + lang + ".txt";
            content = UtilityDll.ReadIniData("dev", "dev_count", "", lang_file);
            label_count.Content = content;
            content = UtilityDll.ReadIniData("dev", "apply", "", lang_file);
            btn_Count_Apply.Content = content;

            if (Global.connectStatus)
            {
                content = UtilityDll.ReadIniData("dev", "dis_connect", "", lang_file);
            }
            else
            {
                content = UtilityDll.ReadIniData("dev", "connect", "", lang_file);
            }
            content = UtilityDll.ReadIniData("dev", "dev_name", "", lang_file);
            devName.Header = content;
            content = UtilityDll.ReadIniData("dev", "dev_ip", "", lang_file);
            devIP.Header = content;
            content = UtilityDll.ReadIniData("dev", "dev_port", "", lang_file);
            devPort.Header= content;
            content = UtilityDll.ReadIniData("Menu_Modify_IP", "MenuItem_1", "", lang_file);
            contextMenu_ModifyDevice.Header = content;

            content = UtilityDll.ReadIniData("Menu_Modify_IP", "Tip", "", lang_file);
            contextMenu_Tip.Text = content;
            content = UtilityDll.ReadIniData("dev", "sceneDeleteQuestion", "", lang_file);
            // The scene-delete question is kept in a field rather than on a control, so it follows
            // the language switch as well.
            m_delete_scene_question = content;
        }

        string m_delete_scene_question = "";

        /// <summary>
        /// Only a double-click whose source is a ListViewItem holding a DeviceScene recalls
        /// anything. Other items are ignored, and the event is always marked handled.
        /// </summary>
        private void HandelMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (null != e.Source)
            {
                ListViewItem currentItem = e.Source as ListViewItem;
                if (null != currentItem)
                {
                    SceneManager.DeviceScene devScene = currentItem.Content as SceneManager.DeviceScene;
                    if (null != devScene)
                    {
                        int sceneId = devScene.Id;
                        // Scenes from this list are recalled on panel 0.
                        CallSceneUpdateLayout(0, sceneId);
                    }
                }
            }
        }

        /// <summary>
        /// Only writes a marker line to the console.
        /// </summary>
        private void sceneList_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("*********");
        }

        /// <summary>
        /// Does nothing unless the scene exists on the given panel. gui.applying stays true for the
        /// whole call, with 100 ms pauses on the calling thread before and after, and is cleared
        /// after either outcome. On success the monitor panel and wall are rebuilt from the model's
        /// data, and the wall view is recentred and redrawn. On failure a fixed message is shown in
        /// a dialog.
        /// </summary>
        private void CallSceneUpdateLayout(int Panel, int sceneId)
        {
            if (SceneManager.GetInst().IsExistSceneId(Panel, sceneId))
            {
                gui.applying = true;
                System.Threading.Thread.Sleep(100);

                if (SeldeNexModel.GetInst().DevicesCallSceneId(Panel, sceneId))
                {
                    gui.Monitor_.UpdateMonitorPanel();
                    gui.Monitor_.createWallFromSmartData();
                    gui.WallView_.centreCamera();
                    gui.WallView_.moveDevicesToCenter();
                    gui.redrawCanvas();
                }
                else
                {
                    TipDlg tip = new TipDlg();
                    tip.SetInfor("调用场景失败");
                    tip.ShowDialog();
                }
                System.Threading.Thread.Sleep(100);
                gui.applying = false;
            }
        }

        /// <summary>
        /// The devices store the scene first, and the layout is then saved under the same id with
        /// its name.
        /// </summary>
        private void SaveAllDevicesScene(int sceneId, string sceneName)
        {
            SeldeNexModel.GetInst().DevicesSaveSceneId(sceneId);
            SceneManager.GetInst().SaveSceneLayout(sceneId, sceneName);
        }

        /// <summary>
        /// Works only on an existing scene. It opens the save-scene dialog prefilled with the id
        /// and current name, and updates the stored name only if the dialog returns true.
        /// </summary>
        private void ModifySceneName(int Panel, int sceneId, string sceneName)
        {
            if (SceneManager.GetInst().IsExistSceneId(Panel, sceneId))
            {
                SaveSceneDlg modifyDlg = new SaveSceneDlg();
                modifyDlg.setType(false);
                modifyDlg.setSceneId(sceneId);
                modifyDlg.setSceneName(sceneName);
                if (modifyDlg.ShowDialog() == true)
                {
                    sceneName = modifyDlg.GetSceneName();
                    SceneManager.GetInst().UpdateSceneNameById(Panel, sceneId, sceneName);
                }
            }
        }

        /// <summary>
        /// Records the selected device's Id globally. A selection that is not a device row, such as
        /// a cleared selection, leaves the previous id in place.
        /// </summary>
        private void DeviceDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            if (null != grid)
            {
                RENTAREN_DEVICE_IP rowInfo = grid.SelectedItem as RENTAREN_DEVICE_IP;
                if (null != rowInfo)
                {
                    Global.selectedDeviceId = rowInfo.Id;
                }
            }
        }
    }
}
