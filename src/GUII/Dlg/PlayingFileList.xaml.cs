/*
 * Implements a dialog for building an ordered play list from the files on a USB decoder card. The
 * constructor fills the left list from GetUSBFileList and the right list from
 * GetUSBPlayingFileList, and keeps the right list in m_playingUSBList, which every button handler
 * then edits in place. Add, Delete, Move up, Move down and Reset change only that local list and
 * redraw it. Nothing reaches the card until OK calls SetPlayingFileResult, and the dialog closes
 * with a true result only when that call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// PlayingFileList.xaml 的交互逻辑
    /// </summary>
    public partial class PlayingFileList : Window
    {
        public PlayingFileList()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because it writes into the named buttons
            // that InitializeComponent creates.
            switch_language(Global.languageId);
            List<USBDecoderCardModel.USBDecoderFile> usbAllDirs = USBDecoderCardModel.GetInst().GetUSBFileList();
            UsbAllFileList.ItemsSource = usbAllDirs;
            // This replaces the empty list from the field initializer, so from here on the
            // handlers edit whatever list the model returned.
            m_playingUSBList = USBDecoderCardModel.GetInst().GetUSBPlayingFileList();
            xPlayingFileList.ItemsSource = m_playingUSBList;
        }
        private void buttonOK_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            USBDecoderCardModel usbDecoder = USBDecoderCardModel.GetInst();
            // This is the first attempt. If it fails, the method reconnects and tries exactly once
            // more.
            bool result = usbDecoder.SetPlayingFileResult(m_playingUSBList);
            if (result)
            {
                this.DialogResult = true;
            }
            else
            {
                // If the reconnect fails, or the second send fails, DialogResult is never set and
                // the dialog stays open so the user can try again.
                if (usbDecoder.TryConnectUsb())
                {
                    result = usbDecoder.SetPlayingFileResult(m_playingUSBList);
                    if (result)
                    {
                        this.DialogResult = true;
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// For each checked entry in the all-files list, the method scans the playing list for the
        /// same Id and skips the entry if it is already there. Otherwise it appends the object
        /// returned by GetCopy. For example, with A and C checked and a playing list of [C], only A
        /// is added, giving [C, A].
        /// </summary>
        private void buttonAdd_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            List<USBDecoderCardModel.USBDecoderFile> usbAllDirs = UsbAllFileList.ItemsSource as List<USBDecoderCardModel.USBDecoderFile>;
            for (int i = 0; i < usbAllDirs.Count; i++)
            {
                bool bHaveFLag = false;
                USBDecoderCardModel.USBDecoderFile usbDir = usbAllDirs[i];
                if (usbDir.bChecked)
                {
                    for (int j = 0; j < m_playingUSBList.Count; j++)
                    {
                        USBDecoderCardModel.USBDecoderFile usbFile = m_playingUSBList[j];
                        if (usbFile.Id == usbDir.Id)
                        {
                            bHaveFLag = true;
                            break;
                        }
                    }
                    if (bHaveFLag)
                    {
                        continue;
                    }
                    USBDecoderCardModel.USBDecoderFile usbFile1 = new USBDecoderCardModel.USBDecoderFile();
                    usbFile1 = (USBDecoderCardModel.USBDecoderFile)usbDir.GetCopy();
                    m_playingUSBList.Add(usbFile1);
                }
            }
            // A plain List raises no change events, so the list view redraws only when ItemsSource
            // changes. Assigning the same reference again would not redraw it, so the property is
            // cleared first.
            xPlayingFileList.ItemsSource = null;
            xPlayingFileList.ItemsSource = m_playingUSBList;
            // Add can only make the list larger, so it enables OK when there are entries but never
            // disables it.
            if (m_playingUSBList.Count > 0)
            {
                buttonOK.IsEnabled = true;
            }
            System.Console.WriteLine("xxx{0}", usbAllDirs.Count);
        }
        /// <summary>
        /// The loop runs backwards over ItemsSource, which is the same list object as
        /// m_playingUSBList, so a removal never shifts an entry that has not been visited yet. For
        /// example, with [A, B, C] and only B checked, C is skipped, B is removed at index 1, and
        /// then A is checked.
        /// </summary>
        private void buttonDelete_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            List<USBDecoderCardModel.USBDecoderFile> usbPlayingDirs = xPlayingFileList.ItemsSource as List<USBDecoderCardModel.USBDecoderFile>;
            for (int i = (usbPlayingDirs.Count - 1); i >= 0; i--)
            {
                USBDecoderCardModel.USBDecoderFile usbDir = usbPlayingDirs[i];
                if (usbDir.bChecked)
                {
                    for (int j = 0; j < m_playingUSBList.Count; j++ )
                    {
                        if (usbDir.Id == m_playingUSBList[j].Id)
                        {
                            m_playingUSBList.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
            xPlayingFileList.ItemsSource = null;
            xPlayingFileList.ItemsSource = m_playingUSBList;
            // OK is enabled exactly when at least one entry is left.
            if (0 == m_playingUSBList.Count)
            {
                buttonOK.IsEnabled = false;
            }
            else
            {
                buttonOK.IsEnabled = true;
            }
        }
        private void buttonCancel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// Swaps the selected row with the row above it and then reselects the moved item. For
        /// example, a selected index of 2 becomes 1. When nothing is selected, the index is -1 and
        /// the first check fails, so nothing happens.
        /// </summary>
        private void buttonMoveUP_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            List<USBDecoderCardModel.USBDecoderFile> usbPlayingDirs = xPlayingFileList.ItemsSource as List<USBDecoderCardModel.USBDecoderFile>;
            int index = xPlayingFileList.SelectedIndex;
            int index1 = index - 1;
            if (index >= 1 && index1 >= 0)
            {
                USBDecoderCardModel.USBDecoderFile uf = xPlayingFileList.SelectedItem as USBDecoderCardModel.USBDecoderFile;
                if (uf != null)//被选中
                {
                    USBDecoderCardModel.USBDecoderFile usbDir = m_playingUSBList[index];
                    USBDecoderCardModel.USBDecoderFile usbDir1 = m_playingUSBList[index1];
                    m_playingUSBList[index1] = usbDir;
                    m_playingUSBList[index] = usbDir1;
                }
                xPlayingFileList.ItemsSource = null;
                xPlayingFileList.ItemsSource = m_playingUSBList;
                xPlayingFileList.SelectedIndex = index1;//        将选定的项设置为上次选择的项
            }
        }

        /// <summary>
        /// Swaps the selected row with the row below it. On the last row, index1 equals Count and
        /// nothing happens. With no selection, index is -1 and index1 is 0, so the check passes.
        /// The swap is then skipped because SelectedItem is null, and the first row ends up
        /// selected.
        /// </summary>
        private void buttonMoveDown_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            List<USBDecoderCardModel.USBDecoderFile> usbPlayingDirs = xPlayingFileList.ItemsSource as List<USBDecoderCardModel.USBDecoderFile>;
            int index = xPlayingFileList.SelectedIndex;
            int index1 = index +1;
            if (index < m_playingUSBList.Count && index1 < m_playingUSBList.Count)
            {
                USBDecoderCardModel.USBDecoderFile uf = xPlayingFileList.SelectedItem as USBDecoderCardModel.USBDecoderFile;
                if (uf != null)//被选中
                {
                    USBDecoderCardModel.USBDecoderFile usbDir = m_playingUSBList[index];
                    USBDecoderCardModel.USBDecoderFile usbDir1 = m_playingUSBList[index1];
                    m_playingUSBList[index1] = usbDir;
                    m_playingUSBList[index] = usbDir1;
                }
                xPlayingFileList.ItemsSource = null;
                xPlayingFileList.ItemsSource = m_playingUSBList;
                xPlayingFileList.SelectedIndex = index1;//        将选定的项设置为上次选择的项
            }
        }

        /// <summary>
        /// Clears only the local list and disables OK. The card keeps its old play list until OK
        /// sends a new one.
        /// </summary>
        private void buttonReset_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            m_playingUSBList.Clear();
            xPlayingFileList.ItemsSource = null;
            xPlayingFileList.ItemsSource = m_playingUSBList;
            buttonOK.IsEnabled = false;
        }

        /// <summary>
        /// Reads the button captions and the window title from the PlayingFileList section of
        /// Data/Language/&lt;lang&gt;.txt under App_path. Each read passes an empty default, so a
        /// missing key leaves the caption blank.
        /// </summary>
        private void switch_language(string lang)
        {
            string language;
            string filepath = Global.App_path + "/Data/Language/" + lang + ".txt";
            language = UtilityDll.ReadIniData("PlayingFileList", "btn_apply", "", filepath);
            this.buttonOK.Content = language;
            language = UtilityDll.ReadIniData("PlayingFileList", "btn_cancel", "", filepath);
            this.buttonCancel.Content = language;
            language = UtilityDll.ReadIniData("PlayingFileList", "btn_rest", "", filepath);
            this.buttonReset.Content = language;
            language = UtilityDll.ReadIniData("PlayingFileList", "Title", "", filepath);
            this.Title = language;

            // The icon is assigned only when SetWindowIcon returns a value. SetWindowIcon is
            // called a second time to get the value it assigns.
            if (null != Global.SetWindowIcon())
            {
                this.Icon = Global.SetWindowIcon();
            }
        }
        private List<USBDecoderCardModel.USBDecoderFile> m_playingUSBList = new List<USBDecoderCardModel.USBDecoderFile>();

    }
}
