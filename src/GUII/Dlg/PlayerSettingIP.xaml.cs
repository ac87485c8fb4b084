/*
 * Dialog for viewing and changing the network settings of one device's USB card. The fields are
 * filled first from the decoder card and, if that read fails, from the stored model data for
 * m_devId. Apply only stores IP and port in the model and database. Modify sends all five values
 * to the card, and stores IP and port only when the card accepts them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using XSpliteS.Model;
using Microsoft.Win32;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// Interaction logic for PlayerSettingIP.xaml
    /// </summary>
    public partial class PlayerSettingIP : Window
    {
        /// <summary>
        /// Device id used for the stored fallback and for saving; it starts at 1.
        /// </summary>
        int m_devId = 1;
        public PlayerSettingIP()
        {
            InitializeComponent();

            switch_language(Global.languageId);
            // Runs inside the constructor, so the fallback read uses m_devId as it is here;
            // SetDeviceId reloads the fields for another device.
            GetNetworkProp();
        }

        public void SetDeviceId(int DevId)
        {
            if (m_devId != DevId)
            {
                m_devId = DevId;
                GetNetworkProp();
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {

            //write seldenex modle property
            SeldeNexIP ip = new SeldeNexIP();
            ip.ip = textBox_IP.Text.Trim();
            ip.port = textBoxPORT.Text.Trim();
            SeldeNexModel.GetInst().setUsbCardIpandPort(m_devId, ip.ip, ip.port);
            // The database save follows the model update so the new address persists; nothing is
            // sent to the device here.
            SeldeNexModel.GetInst().saveDB();

            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void GetNetworkProp()
        {
            //first read from device
            SeldeNexIP ip = new SeldeNexIP();
            // The card query takes no device id, so a success fills all five fields whatever
            // m_devId is.
            bool bSucc = USBDecoderCardModel.GetInst().GetIPAddr(ref ip);
            if ( bSucc == true )
            {
                textBox_IP.Text = ip.ip;
                textBoxPORT.Text = ip.port;

                textBoxGateway.Text = ip.gateway;
                textBoxMASK.Text = ip.mask;
                textBoxMAC.Text = ip.mac;
            }
            else //read from internal data
            {
                // The fallback carries only IP and port; gateway, mask and MAC keep whatever text
                // they already had.
                RENTAREN_DEVICE_IP DevInfo = new RENTAREN_DEVICE_IP();
                if (SeldeNexModel.GetInst().GetDevIPAddr((uint)m_devId, ref DevInfo))
                {
                    textBox_IP.Text = DevInfo.UsbCardIP;
                    textBoxPORT.Text = DevInfo.UsbCardPort;
                }
            }
        }

        private void switch_language(string lang)
        {
            string content;

            string filePath;
            filePath = Global.App_path + "/Data/Language/" + lang + ".txt";


            content = UtilityDll.ReadIniData("PlayerSettingIP", "btn_apply", "", filePath);
            this.buttonOK.Content = content;

            content = UtilityDll.ReadIniData("PlayerSettingIP", "btn_cancel", "", filePath);
            this.buttonCancel.Content = content;

            content = UtilityDll.ReadIniData("PlayerSettingIP", "btn_modify", "", filePath);
            this.button1Modify.Content = content;




            content = UtilityDll.ReadIniData("PlayerSettingIP", "Title", "", filePath);
            this.Title = content;

            if (Global.SetWindowIcon() != null)
            {
                this.Icon = Global.SetWindowIcon();
            }


        }

        private void button1Modify_Click(object sender, RoutedEventArgs e)
        {
            //devices send ip to seldenex device
            SeldeNexIP ip = new SeldeNexIP();
            string msg = "";
            ip.ip = textBox_IP.Text.Trim();
            ip.port = textBoxPORT.Text.Trim();
            ip.gateway = textBoxGateway.Text.Trim();
            ip.mask = textBoxMASK.Text.Trim();
            ip.mac = textBoxMAC.Text.Trim();


            // All five trimmed fields are sent together, with no format check before the call.
            bool bSucc = USBDecoderCardModel.GetInst().SetIPAddr(ip);
            if (bSucc == true)
            {
                msg = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Device_IP_OK);
                this.Title = msg;

                SeldeNexModel.GetInst().setUsbCardIpandPort(m_devId, ip.ip, ip.port);
                SeldeNexModel.GetInst().saveDB();

                // The user is told the device must restart before the new address takes effect,
                // and the dialog then closes with success.
                MessageBox.Show("设备重启，新IP地址参数，才会生效");

                DialogResult = true;
            }
            else
            {
                // On failure only the title changes, and the dialog stays open for another try.
                msg = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Device_IP_Failed);
                this.Title = msg;
            }
        }

    }
}
