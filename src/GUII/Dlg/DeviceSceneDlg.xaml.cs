/*
 * Dialog for listing and managing the device scenes of panel 0. The list is bound at construction
 * to SceneManager's scene list. Context-menu actions save the current device state as a scene, or
 * rename, delete or call the selected scene, and double-clicking a row also calls it. Calling a
 * scene pauses the heartbeat, loads the scene into the devices, reads their state back and
 * rebuilds every view. Labels and result messages come from the language file chosen by
 * Global.languageId. Closing only hides the window, so the same instance can be shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using System.ComponentModel;
using Microsoft.Win32;


using XSpliteS.Model;
using XSpliteS.Commun;
using XSpliteS.GUII.Dlg;
using XSpliteS.SceneModel;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// Interaction logic for DeviceSceneDlg.xaml
    /// </summary>
    public partial class DeviceSceneDlg : Window
    {
        /// <summary>
        /// Prompt and result texts that switch_language fills; the constructor runs it before any
        /// handler can use them.
        /// </summary>
        string m_delete_scene_question = "";
        string m_save_scene_OK = "";
        string m_save_scene_Error = "";
        string m_call_scene_OK = "";
        string m_call_scene_Error = "";

        public DeviceSceneDlg()
        {
            InitializeComponent();

            switch_language(Global.languageId);

            // Panel 0 is the only panel this dialog uses; every call below passes 0.
            sceneList.ItemsSource = SceneManager.GetInst().GetSceneListByPanel(0);
        }


        public void switch_language(string lang)
        {
            string content;

            string filePath;
            // Each label is read from the "dev" section of the per-language text file, with an
            // empty string passed as the default.
            filePath = Global.App_path + "/Data/Language/" + lang + ".txt";

            content = UtilityDll.ReadIniData("dev", "sceneMenuAdd", "", filePath);
            this.sceneMenuAdd.Header = content;

            content = UtilityDll.ReadIniData("dev", "sceneMenuCall", "", filePath);
            this.sceneMenuCall.Header = content;

            content = UtilityDll.ReadIniData("dev", "sceneMenuModify", "", filePath);
            this.sceneMenuModify.Header = content;

            content = UtilityDll.ReadIniData("dev", "sceneMenuDel", "", filePath);
            this.sceneMenuDel.Header = content;

            content = UtilityDll.ReadIniData("dev", "sceneListId", "", filePath);
            this.devSceneId.Header = content;

            content = UtilityDll.ReadIniData("dev", "sceneListName", "", filePath);
            this.devSceneName.Header = content;

            content = UtilityDll.ReadIniData("dev", "sceneDeleteQuestion", "", filePath);
            this.m_delete_scene_question = content;

            m_save_scene_OK = UtilityDll.ReadIniData("dev", "save_scene_OK", "", filePath);
            m_save_scene_Error = UtilityDll.ReadIniData("dev", "save_scene_Error", "", filePath);

            m_call_scene_OK = UtilityDll.ReadIniData("dev", "call_scene_OK", "", filePath);
            m_call_scene_Error = UtilityDll.ReadIniData("dev", "call_scene_Error", "", filePath);

            
            Title = "";

            // The icon is replaced only when the global helper returns one; otherwise the window
            // keeps its current icon.
            if (Global.SetWindowIcon() != null)
            {
                this.Icon = Global.SetWindowIcon();
            }


        }

        private void HandelMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Handled is set first, so the double-click stops here even when no scene is found
            // below.
            e.Handled = true;

            object source = e.Source;
            if ( source == null )
            {
                return;
            }
            // Only a double-click whose source is a list row carrying a DeviceScene calls a scene;
            // clicks elsewhere end here.
            ListViewItem item = source as ListViewItem;
            if ( item == null)
            {
                return;
            }

            SceneManager.DeviceScene scene = item.Content as SceneManager.DeviceScene;
            if ( scene == null )
            {
                return;
            }

            int Id = scene.Id;
            CallSceneUpdateLayout(0, Id);

        }




        private void MenuItem_Click_SaveScene(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            int index = sceneList.SelectedIndex;
            if (-1 == index) //no item selected return
            {
                return;
            }

            SceneManager.DeviceScene scene = sceneList.SelectedValue as SceneManager.DeviceScene;
            if (scene == null)
            {
                return;
            }

            int Id = scene.Id;
            
            SaveSceneDlg saveDlg = new SaveSceneDlg();
            // True here contrasts with the false that ModifySceneName passes when renaming.
            saveDlg.setType(true);
            saveDlg.setSceneId(Id);
            // When the id already has a stored scene, its name is pre-filled, so saving over it
            // keeps that name unless the user edits it.
            if (true == SceneManager.GetInst().IsExistSceneId(0, Id))
            {
                SceneManager.DeviceScene myscene = new SceneManager.DeviceScene();
                SceneManager.GetInst().GetSceneById(0, Id, ref myscene);
                saveDlg.setSceneName(myscene.Name);
            }
            else
            {
                saveDlg.setSceneName("");
            }

            if (saveDlg.ShowDialog() == true )
            {//save cur state
                // The scene is written to the devices first, and its layout is stored under the
                // entered name only if that write succeeds.
                SaveAllDevicesScene(Id, saveDlg.GetSceneName());
             }
        }

        private void MenuItem_Click_ModifySceneName(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            int index = sceneList.SelectedIndex;
            if (-1 == index) //no item selected return
            {
                return;
            }

            SceneManager.DeviceScene scene = sceneList.SelectedValue as SceneManager.DeviceScene;
            if (scene == null)
            {
                return;
            }

            int Id = scene.Id;
            string name = scene.Name;

            ModifySceneName(0, Id, name);

        }

        private void MenuItem_Click_DeleteScene(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            int Id = 0;
            int index = sceneList.SelectedIndex;
            if (-1 == index) //no item selected return
            {
                return;
            }

            SceneManager.DeviceScene scene = sceneList.SelectedValue as SceneManager.DeviceScene;
            if (scene == null)
            {
                return;
            }

            Id = scene.Id;
            
            // Deletion asks for confirmation with the localised question and only goes ahead for
            // an id that SceneManager still has.
            if (true == SceneManager.GetInst().IsExistSceneId(0, Id))
            {
                TipDlg dlg = new TipDlg();
                dlg.SetInfor(this.m_delete_scene_question);
                if (dlg.ShowDialog() == true)
                {
                    //delete scene 
                    SceneManager.GetInst().DeleteSceneById(0, scene.Id);
                }
            }
        }

        private void sceneList_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("*********");
        }

        private void CallSceneUpdateLayout(int Panel, int sceneId)
        {
            // An unknown scene id does nothing at all, leaving the heartbeat and flags untouched.
            if( true == SceneManager.GetInst().IsExistSceneId(Panel, sceneId) )
            {
                //this value is set true in Global Constructor.Every device onchaged resolution call init.We will decide to call FPGAinit,then set false
                Global.bInit_ChangeResOK = false;

                // EnableHeartbeat returns the previous state, which is kept so it can be restored;
                // the keep-alive stays off while the devices reload.
                bool bOldHeartbeat = DevicesKeepAliveTool.GetInst().EnableHeartbeat(false);

                // gui.applying stays true across the whole reload and is cleared afterwards,
                // whether or not reading the data succeeds.
                gui.applying = true;

                //load res
                SeldeNexModel.GetInst().DevicesCallSceneId(Panel, sceneId);
                //load layout
                SeldeNexSDK sk = SeldeNexSDK.GetInst();
                sk.SeldeNex_ResetAllDevices();
                // Views are rebuilt only after the devices' data has been read back; if that read
                // fails, the views keep their old content.
                if ( sk.SeldeNex_AllDevicesRealDataAsync() )
                {
                    // Device modes are updated first, then the input tree, monitor, wall and open
                    // windows are recreated from the new data; both views are centred and the
                    // canvas is redrawn once at the end.
                    SeldeNexModel.GetInst().updateAllDevMode();

                    gui.gui_.InputSourcePanel.updateInputChannelTree();
                    gui.Monitor_.UpdateMonitorPanel();
                    gui.Monitor_.createWallFromSmartData();
                    gui.gui_.InputSourcePanel.createNewOpenWindowFromSmartDevice();
                    gui.DevicesView_.centreCamera();
                    gui.DevicesView_.moveDevicesToCenter();
                    gui.DevicesView_.centreDevicesDisplayPanel();
                    gui.WallView_.centreCamera();
                    gui.WallView_.moveDevicesToCenter();
                    
                    gui.redrawCanvas();
                }

                gui.applying = false;

                // The heartbeat and the resolution flag are restored only if the heartbeat was on
                // before; otherwise both stay off.
                if (bOldHeartbeat)
                {
                    DevicesKeepAliveTool.GetInst().EnableHeartbeat(true);
                    Global.bInit_ChangeResOK = true;
                }
            }
        }

        private void SaveAllDevicesScene(int sceneId, string sceneName)
        {
            // No layout is stored when the devices fail to save; either way the user sees a tip
            // with the matching message.
            if (SeldeNexModel.GetInst().DevicesSaveSceneId(sceneId))
            {
                SceneManager.GetInst().SaveSceneLayout(sceneId, sceneName);

                TipDlg dlg = new TipDlg();
                dlg.SetInfor(this.m_save_scene_OK);
                dlg.ShowDialog();
            }
            else
            {
                TipDlg dlg = new TipDlg();
                dlg.SetInfor(this.m_save_scene_Error);
                dlg.ShowDialog();

            }


        }

        private void ModifySceneName(int Panel,int sceneId,string sceneName)
        {
            if (true == SceneManager.GetInst().IsExistSceneId(Panel, sceneId))
            {
                SaveSceneDlg saveDlg = new SaveSceneDlg();
                saveDlg.setType(false);
                saveDlg.setSceneId(sceneId);
                saveDlg.setSceneName(sceneName);

                if (saveDlg.ShowDialog() == true)
                {//save new scene name

                    sceneName = saveDlg.GetSceneName();
                    // The entered name replaces the old one in SceneManager; the device state
                    // itself is not touched.
                    SceneManager.GetInst().UpdateSceneNameById(0, sceneId, sceneName);
                }
            }
        }

        private void MenuItem_Click_CallScene(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            int index = sceneList.SelectedIndex;
            if (-1 == index) //no item selected return
            {
                return;
            }

            SceneManager.DeviceScene scene = sceneList.SelectedValue as SceneManager.DeviceScene;
            if (scene == null)
            {
                return;
            }

            int Id = scene.Id;

            CallSceneUpdateLayout(0,Id);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled and the window hidden, so the dialog keeps its list binding and
            // can be shown again.
            e.Cancel = true;
            this.Hide();
        }
    }
}
