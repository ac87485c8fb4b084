/*
 * Models an input-channel tree node, either a device root or a child, with its own observable list
 * of children. The icon is worked out in the ChannelId setter from bValid and the node type, so
 * both must be set before ChannelId or the icon reflects their older values. NodeType and Type
 * read and write the same field. Description gives device nodes a label carrying their channel id
 * and gives an empty string for every other type, and only Name raises PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace XSpliteS.Model
{
    public class InputChannel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true in the constructor, and changing it alone does not update Icon; only a later
        /// ChannelId assignment recomputes it.
        /// </summary>
        public bool bValid;

        public string Icon { get; set; }

        ObservableCollection<InputChannel> children = new ObservableCollection<InputChannel>();

        public InputChannel()
        {
            bValid = true;
            channelId = 0;
            name = "信号源";
            name = "Local-Channel";
            Icon = "";
            DeviceId = 0;
        }

        public uint DeviceId;
        /// <summary>
        /// 类型
        /// </summary>
        public NODETYPE NodeType
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// The setter swaps in a whole new collection, so anything holding the old one no longer
        /// sees this node's children.
        /// </summary>
        public ObservableCollection<InputChannel> Childs
        {
            get
            {
                return children;
            }
            set
            {
                this.children = value;
            }
        }
        private uint channelId;
        private string name;
        private NODETYPE type;

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Name"));
            }
        }
        /// <summary>
        /// 类型
        /// </summary>
        public NODETYPE Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
        /// <summary>
        /// 节点描述
        /// </summary>
        public string Description
        {
            get
            {
                string description = "";
                // Example: a device node whose ChannelId is 7 gets the device label ending in "7",
                // while a child node gets "".
                switch (this.type)
                {
                    case NODETYPE.NODETYPE_DEVICE:
                        {
                            description = "设备 ID: " + this.ChannelId.ToString();
                        }
                        break;
                    default:
                        break;
                }

                return description;

            }
        }
        /// <summary>
        /// 通道ID
        /// </summary>
        public uint ChannelId
        {
            get
            {
                return channelId;
            }
            set
            {
                this.channelId = value;
                // The icon is recomputed on every assignment, even when the same id is assigned
                // again.
                if (channelId >= 0)
                {
                    // 根节点
                    if (type == NODETYPE.NODETYPE_DEVICE)
                    {
                        // Device nodes get the normal or disabled favicon path, and other node
                        // types get the green or gray stone path.
                        if (bValid == true)
                        {
                            Icon = Global.App_path + "/Images/favicon.png";
                        }
                        else
                        {
                            Icon = Global.App_path + "/Images/favicon_disenble.png";
                        }
                    }
                    else    // 子节点
                    {
                        if (bValid == true) { Icon = Global.App_path + "/Images/greenStone.png"; }
                        else { Icon = Global.App_path + "/Images/grayStone.png"; }
                    }

                }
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
    }
}
