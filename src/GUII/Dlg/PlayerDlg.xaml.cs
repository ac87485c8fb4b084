/*
 * Controls playback on a USB decoder card through the USBDecoderCardModel singleton from a modal
 * WPF window. The constructor reads the card's current player status and playing-file list. It
 * mirrors them into the loop checkbox, the play/pause/stop toggle buttons and the list selection.
 * Each button handler sends one player command to the same singleton and sets the three toggles by
 * hand so that at most one looks checked. Some handlers set DialogResult to true, which closes the
 * window and returns true to whoever showed it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation; 
using System.Windows.Threading;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// Interaction logic for PlayerDlg.xaml
    /// </summary>
    public partial class PlayerDlg : Window
    {
        /// <summary>
        /// Snapshot of the card's player state, read once in the constructor and never refreshed
        /// afterwards.
        /// </summary>
        private PlayerRunStatus m_RunStatus;
        private PlayStatus m_runningStatus;
        /// <summary>
        /// 1-based position last sent by the play button, stored only after the card accepted it.
        /// </summary>
        private int m_playfileId;
        /// <summary>
        /// Device id handed to the IP settings dialog; it stays 1 unless SetDeviceId is called
        /// before that dialog is opened.
        /// </summary>
        private uint m_devId = 1;
        public PlayerDlg()
        {
            // switch_language has to run after InitializeComponent because it writes to
            // checkBox_playLoopMode, which exists only once the XAML is loaded.
            InitializeComponent();
            this.switch_language(Global.languageId);
            USBDecoderCardModel decoder = USBDecoderCardModel.GetInst();
            m_RunStatus = decoder.GetPlayerStatus();
            m_runningStatus =m_RunStatus.status;
            if(m_RunStatus.loopStatus)
            {
                checkBox_playLoopMode.IsChecked = true;
            }
            else
            {
                checkBox_playLoopMode.IsChecked = false;
            }
            // Exactly one toggle is checked for each of the three known statuses; any other status
            // leaves all three at their XAML defaults.
            if(PlayStatus.PlayStatus_Playing == m_RunStatus.status)
            { 
                button_play.IsChecked = true;
                button_stop.IsChecked = false;
                buttonPause.IsChecked = false;
            }
            else if(PlayStatus.PlayStatus_Pause == m_RunStatus.status)
            {
                button_play.IsChecked = false ;
                button_stop.IsChecked = false;
                buttonPause.IsChecked = true;
            }
            else if (PlayStatus.PlayStatus_NotPlay == m_RunStatus.status)
            {
                button_play.IsChecked = false;
                button_stop.IsChecked = true;
                buttonPause.IsChecked = false;
            }
            List<USBDecoderCardModel.USBDecoderFile> playingFileList = decoder.GetUSBPlayingFileList();

            listBoxPlayList.ItemsSource = playingFileList;
            // Row 0 is selected first, then the selection moves to the row whose Id matches the
            // playing file id; for ids 7, 9, 12 and playingFileId 9 the result is index 1, and
            // with no match row 0 stays.
            if(playingFileList.Count >0)
            {
                listBoxPlayList.SelectedIndex = 0; 
                for(int ii=0;ii<playingFileList.Count;ii++)
                {
                    USBDecoderCardModel.USBDecoderFile fileObj = playingFileList[ii];
                    if(fileObj.Id == m_RunStatus.playingFileId)
                    {
                        listBoxPlayList.SelectedIndex = ii;
                        break;
                    }

                }
            }
        }

        public void SetDeviceId(uint devId)
        {
            this.m_devId = devId;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// When Click fires, IsChecked already holds the toggle's new state; with no row selected
        /// nothing is sent, although the toggle still changes its look.
        /// </summary>
        private void buttonPlay_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = 0;
            if(listBoxPlayList.SelectedItem!=null)
            {
                // The card is sent the list position plus one, so the third row (index 2) goes out
                // as 3.
                selectedIndex = listBoxPlayList.SelectedIndex + 1;

                if (button_play.IsChecked == true )
                {
                    // Coming out of pause resumes the current file instead of switching to the
                    // selected row.
                    if(  buttonPause.IsChecked ==true)
                    {
                        button_stop.IsChecked = false;
                        buttonPause.IsChecked = false;
                        Model.USBDecoderCardModel.GetInst().PlayerStartPlay();
                        
                    }
                    else
                    {
                        button_stop.IsChecked = false;
                        buttonPause.IsChecked = false;
                        if(listBoxPlayList.SelectedItem!=null)
                        {
                            USBDecoderCardModel.USBDecoderFile fileObj = listBoxPlayList.SelectedItem as USBDecoderCardModel.USBDecoderFile;
                            USBDecoderCardModel decoder = USBDecoderCardModel.GetInst();
                            // Start is requested only after the card accepts the file index; if it
                            // refuses, play stays checked and nothing starts.
                            if (decoder.PlayerSetPlayfileId(selectedIndex) == true)
                            {
                                decoder.PlayerStartPlay();
                                m_playfileId = selectedIndex;
                            }
                        }

                    }
                     
                }
                else
                {
                     // Unchecking play pauses rather than stops.
                     Model.USBDecoderCardModel.GetInst().PlayerPause();
                     button_stop.IsChecked = false;
                     buttonPause.IsChecked = true;
                }
            }
        }

        private void button_stop_Click(object sender, RoutedEventArgs e)
        {
            // PlayerStop is sent whether this click checked or unchecked the toggle; only the
            // checked case clears the other two.
            if (  button_stop.IsChecked == true)
            {
                buttonPause.IsChecked = false;
                button_play.IsChecked = false;
            }
            Model.USBDecoderCardModel.GetInst().PlayerStop();
            
        }

        private void buttonPause_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking pause resumes playback and shows play as checked.
            if (  buttonPause.IsChecked == true)
            {
                button_stop.IsChecked = false;
                button_play.IsChecked = false;
                Model.USBDecoderCardModel.GetInst().PlayerPause();
            }
            else
            {
                button_stop.IsChecked = false;
                button_play.IsChecked = true;
                Model.USBDecoderCardModel.GetInst().PlayerStartPlay();
            }
        }

        private void buttonSetIP_Click(object sender, RoutedEventArgs e)
        {
            // The uint device id is cast to int for this dialog.
            PlayerSettingIP dlg = new PlayerSettingIP();
            dlg.SetDeviceId((int)this.m_devId);
            bool? isOk = dlg.ShowDialog();
            //close playerdlg and re-run . this is new refresh way.
            if(isOk==true)
            {
                // Setting DialogResult on a window opened with ShowDialog closes it and makes
                // ShowDialog return true.
                this.DialogResult = true;
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #region ==switch language==
        //切换语言
        private void switch_language(String lang)
        {
            string str_String;
            // Texts come from a per-language file under Data/Language, read by section PlayerDlg
            // and a key; for example a language id of en reads Data/Language/en.txt.
            string StrPath = Global.App_path + "/Data/Language/" + lang + ".txt";
            str_String = UtilityDll.ReadIniData("PlayerDlg", "Title", "", StrPath);
            this.Title = str_String;
            str_String = UtilityDll.ReadIniData("PlayerDlg", "btn_check_title", "Loop", StrPath);
            checkBox_playLoopMode.Content = str_String;
            // SetWindowIcon is called twice, once for the null test and once for the assignment.
            if(Global.SetWindowIcon()!=null)
            {
                this.Icon = Global.SetWindowIcon();
            }
             
        }
        #endregion

        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            USBDecoderCardModel.GetInst().PlayNext();
        }

        private void buttonPre_Click(object sender, RoutedEventArgs e)
        {
            USBDecoderCardModel.GetInst().PlayPrevious();
        }

        private void checkBox_playLoopMode_Click(object sender, RoutedEventArgs e)
        {
            // Checked selects forever-loop mode; unchecked selects single-loop mode.
            ToggleButton toggleObj = sender as ToggleButton;
            if(toggleObj !=null)
            {
                USBDecoderCardModel._PLAY_MODE loopMode;
                if(toggleObj.IsChecked ==true)
                {
                    loopMode = USBDecoderCardModel._PLAY_MODE._play_mode_forever_loop;
                }
                else
                {
                    loopMode = USBDecoderCardModel._PLAY_MODE._play_mode_single_loop;
                }
                Model.USBDecoderCardModel.GetInst().SetPlayPollMode(loopMode);
            }
           
        }

        private void buttonSetting_Click(object sender, RoutedEventArgs e)
        {
            PlayingFileList dlg = new PlayingFileList();
            bool? isOk = dlg.ShowDialog();
            if (isOk == true)
            {
                // ItemsSource is cleared before it is reassigned so the ListBox rebuilds its rows
                // even if the model returns the same list instance.
                listBoxPlayList.ItemsSource = null;
                List<USBDecoderCardModel.USBDecoderFile> playingFileList = Model.USBDecoderCardModel.GetInst().GetUSBPlayingFileList();
                listBoxPlayList.ItemsSource = null;
                listBoxPlayList.ItemsSource = playingFileList ;
                if(playingFileList.Count>0)
                {
                    listBoxPlayList.SelectedIndex = 0;
                }

                // After the list is edited, the toggles show stopped, but no stop command is sent.
                button_play.IsChecked = false;
                button_stop.IsChecked = true;
                buttonPause.IsChecked = false;
            }
        }

        private void button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Forces single-loop mode on the card without unchecking the loop checkbox.
            USBDecoderCardModel._PLAY_MODE loopModeType =USBDecoderCardModel._PLAY_MODE._play_mode_single_loop;
            USBDecoderCardModel.GetInst().SetPlayPollMode(loopModeType);
        }

        private void ListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Uses the list's current selection, not the sender, to pick the file.
            USBDecoderCardModel.USBDecoderFile fileObj = listBoxPlayList.SelectedItem as USBDecoderCardModel.USBDecoderFile;
            if(fileObj!=null)
            {
                string fileName = fileObj.fileName;
                int id = fileObj.Id; //db id

                // Same plus-one position as the play button; the toggles then show playing or
                // stopped depending on whether PlayerStartPlay reported success.
                int selectedIndex = listBoxPlayList.SelectedIndex + 1;
                USBDecoderCardModel decoder = USBDecoderCardModel.GetInst();
                bool output = decoder.PlayerSetPlayfileId(selectedIndex);
                if(output)
                {
                    bool isok = decoder.PlayerStartPlay();
                    if(isok)
                    {
                        button_play.IsChecked = true;
                        button_stop.IsChecked = false;
                        buttonPause.IsChecked = false;
                    }
                    else
                    {
                        button_play.IsChecked = false;
                        button_stop.IsChecked = true ;
                        buttonPause.IsChecked = false;
                    }
                }
                else
                {
                    Console.WriteLine("");
                }
            }
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove lets the window be moved by dragging any part of it, and it must be called
            // while the left button is down, as it is here.
            this.DragMove();
        }

        public void CloseWindow(object sender, RoutedEventArgs args)
        {
            this.Close();

        }

        private void toggleButtonRefresh_Checked(object sender, RoutedEventArgs e)
        {
            // If the card's player status resets, the window closes with true; otherwise it stays
            // open with the toggle still checked.
            bool result = USBDecoderCardModel.GetInst().ResetUSBPlayerStatus();
            if(result)
            {
                this.DialogResult = true;
            }
        }
    }
}
