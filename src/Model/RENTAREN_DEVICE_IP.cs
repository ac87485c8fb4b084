/*
 * Holds one device's connection details: its id, name, IP and port, link ids, status, mode and a
 * separate USB card address. Ip and Port clean their input before storing it and then raise
 * PropertyChanged, while the other properties are plain values with no notification. GetCopy
 * builds a new object that carries the same values.
 */
using System;
using System.ComponentModel;

namespace XSpliteS.Model
{
    /// <summary>
    /// 信号源信息存储类
    /// </summary>
    public class RENTAREN_DEVICE_IP : INotifyPropertyChanged
    {
        private string ip;
        private string port;
        /// <summary>
        /// A numeric link id, kept apart from the string nextDevId; GetCopy copies both of them.
        /// </summary>
        private uint devLinked_nextDevId;
        public uint Id { get; set; }
        public uint DevLink_NextDevId
        {
            get { return this.devLinked_nextDevId; }
            set { this.devLinked_nextDevId = value; }
        }

        public string dev_Name { get; set; }
        public string Ip
        {
            get
            {
                return this.ip;
            }
            set
            {
                this.ip = value;
                ip = ip.Trim();
                ip = ip.Replace(" ", "");
                this.OnPropertyChanged(new PropertyChangedEventArgs("Ip"));
            }
        }
        public string Port
        {
            get
            {
                return this.port;
            }
            set
            {
                // Gets the same cleanup as Ip: " 80 80 " becomes "8080", and a null value throws
                // before the event is raised.
                this.port = value;
                port = port.Trim();
                port = port.Replace(" ", "");
                this.OnPropertyChanged(new PropertyChangedEventArgs("Port"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
        /// <summary>
        /// 按我公司USBCard设备逻辑编号：0,1,2,3,4,5,6... 
        /// </summary>
        public string nextDevId { get; set; }
        public string Status { get; set; }
        public int deviceMode { get; set; }
        /// <summary>
        /// UsbCardIP and UsbCardPort are stored exactly as given, without the trimming that Ip and
        /// Port get.
        /// </summary>
        public string UsbCardIP { get; set; }
        public string UsbCardPort { get; set; }

        public RENTAREN_DEVICE_IP GetCopy()
        {
            // The copy starts with no listeners. Ip and Port are copied as stored, past their
            // setters, so a device whose address was never set copies too.
            RENTAREN_DEVICE_IP clone = new RENTAREN_DEVICE_IP
            {
                Id = this.Id,
                DevLink_NextDevId = this.DevLink_NextDevId,
                nextDevId = this.nextDevId,
                dev_Name = this.dev_Name,
                ip = this.ip,
                port = this.port,
                Status = this.Status,
                deviceMode = this.deviceMode,
                UsbCardIP = this.UsbCardIP,
                UsbCardPort = this.UsbCardPort,
            };

            return clone;
        }
    }
}
