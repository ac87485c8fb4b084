/*
 * Plain data types for a device model: LED output channels with their bezel frame, output timings,
 * input channels, per-window placement, network settings, temperature and voltage readings, and
 * fixed master/slave role descriptions. The channel class and the window struct carry their own
 * copy and compare helpers. The network settings type raises change notification for its address
 * and MAC. The remaining types only hold values.
 */
using System.Windows;

namespace XSpliteS.Model
{
    /// <summary>
    /// One output channel's placement and geometry, with the bezel frame around it held by value in
    /// vScreemEdge.
    /// </summary>
    public class SMART_LED_OUTPUTCHANNEL
    {
        public uint devId;
        public uint screenId;
        public bool valid;
        public uint phy_ch;
        public double pix_hsize;
        public double pix_vsize;
        public double p_hpos_f;
        public double p_vpos_f;
        public uint p_hpos;
        public uint p_vpos;
        public uint h_start;
        public uint v_start;
        public uint h_size;
        public uint v_size;
        public uint mirror;
        public uint rotation;
        public uint displayMode;
        public SMART_LED_OUTPUTCHANNEL_FRAME vScreemEdge ;

        /// <summary>
        /// A fresh channel uses device 1, physical channel 1, a pixel scale of 1 on both axes and
        /// is marked valid. Every position, start, size, mirror, rotation and display mode starts
        /// at 0.
        /// </summary>
        public SMART_LED_OUTPUTCHANNEL()
        {
            vScreemEdge = new SMART_LED_OUTPUTCHANNEL_FRAME();
            devId = 1;
            screenId = 0;
            valid = true;
            phy_ch = 1;
            pix_hsize = 1;
            pix_vsize = 1;
            p_hpos_f = 0;
            p_vpos_f = 0;
            p_hpos = 0;
            p_vpos = 0;
            h_start = 0;
            v_start = 0;
            h_size = 0;
            v_size = 0;
            mirror = 0;
            rotation = 0;
            displayMode = 0;

        }
        /// <summary>
        /// Writes devId, phy_ch, pix_hsize and the h_size by v_size pair as one line through
        /// UtilityDll.OutputDebugStringW. For example, it writes "v_size=1920X1080".
        /// </summary>
        public void Dump()
        {
            string str = string.Format("SMART_LED_OUTPUTCHANNEL:devId={0},phy={1},pix={2},v_size={3}X{4}", devId, phy_ch, pix_hsize, h_size, v_size);
            UtilityDll.OutputDebugStringW(str);
        }
        /// <summary>
        /// Builds a default channel, then overwrites every field, so changing the returned object
        /// leaves this one unchanged.
        /// </summary>
        public SMART_LED_OUTPUTCHANNEL Copy()
        {
            SMART_LED_OUTPUTCHANNEL chn = new SMART_LED_OUTPUTCHANNEL();
            chn.devId = this.devId;
            chn.screenId = this.screenId ;
            chn.valid = this.valid;
            chn.phy_ch = this.phy_ch;
            chn.pix_hsize = this.pix_hsize;
            chn.pix_vsize = this.pix_vsize;
            chn.p_hpos_f = this.p_hpos_f ;
            chn.p_vpos_f = this.p_vpos_f;
            chn.p_hpos = this.p_hpos;
            chn.p_vpos = this.p_vpos;
            chn.h_start = this.h_start;
            chn.v_start = this.v_start;
            chn.h_size = this.h_size;
            chn.v_size = this.v_size;
            chn.mirror = this.mirror;
            chn.rotation = this.rotation;
            chn.displayMode = this.displayMode;
            // The frame is a struct, so assigning it already copies it. Calling Copy gives the
            // same result.
            chn.vScreemEdge = this.vScreemEdge.Copy();
            return chn;
        }
    }
    /// <summary>
    /// Bezel widths on the four sides of a screen, as doubles.
    /// </summary>
    public struct SMART_LED_OUTPUTCHANNEL_FRAME
    {
        public double bezelTop;
        public double bezelBottom;
        public double bezelLeft;
        public double bezelRight;

        /// <summary>
        /// Returns a field-by-field duplicate, which matches a plain assignment of this struct.
        /// </summary>
        public SMART_LED_OUTPUTCHANNEL_FRAME Copy()
        {
            SMART_LED_OUTPUTCHANNEL_FRAME chn = new SMART_LED_OUTPUTCHANNEL_FRAME();
            chn.bezelLeft = this.bezelLeft;
            chn.bezelRight = this.bezelRight;
            chn.bezelTop = this.bezelTop;
            chn.bezelBottom = this.bezelBottom;

            return chn;
        }
    }

    /// <summary>
    /// 输出分辨率与时序: active size, totals, front porches, sync widths, polarities (0 negative,
    /// 1 positive) and refresh rate, as the device's resolution command carries them.
    /// </summary>
    public struct SMART_RESOLUTIONEX
    {
        public int act_hsize;
        public int act_vsize;
        public int total_hsize;
        public int total_vsize;
        public int h_frontporch;
        public int v_frontporch;
        public int hsync_width;
        public int vsync_width;
        public int h_polarity;
        public int v_polarity;
        public int refresh_rate;
    }

    /// <summary>
    /// 设备输入通道; type "NET" is the USB decoder card.
    /// </summary>
    public struct SMART_INPUT_CHANNEL
    {
        public uint devId;
        public bool bValid;
        public uint resH;
        public uint resV;
        public string type;
    }

    /// <summary>
    /// 窗口在一路输出上的参数: the window's box in that output's pixels (win_*), the part of it
    /// on the output (out_*, valid 0 when none), and the output's rotation and mirror.
    /// </summary>
    public struct SMART_ROTE_PARAMETERS
    {
        public uint phy_ch;
        public uint valid;
        public int win_x;
        public int win_y;
        public int win_w;
        public int win_h;
        public int out_x;
        public int out_y;
        public int out_w;
        public int out_h;
        public uint rotation;
        public uint mirror;
    }

    /// <summary>
    /// Links a window on a device to a source, and holds the window's start and end edges on screen
    /// as doubles.
    /// </summary>
    public struct SMART_WINCONTEXT
    {
        public uint devId;
        public uint WinId;
        /// <summary>
        /// 窗口关联的源ID
        /// </summary>
        public int SourceId;

        /// <summary>
        /// 原始大小信息
        /// </summary>
        public int pix_hsize_h;
        public int pix_hsize_l;
        public int pix_vsize_h;
        public int pix_vsize_l;

        /// <summary>
        /// 窗口上屏的物理信息
        /// </summary>
        public double win_hstart;
        public double win_vstart;
        public double win_hend;
        public double win_vend;
        public int win_full; //窗口全屏开窗标志

        /// <summary>
        /// Compares only the four edge values, and uses exact double equality. A tiny rounding
        /// difference therefore counts as a moved window. The device, window and source IDs, the
        /// sizes and win_full are ignored.
        /// </summary>
        public bool isSamePhysicalPos(SMART_WINCONTEXT win)
        {
            if (win_hstart != win.win_hstart)
                return false;

            if (win_hend != win.win_hend)
                return false;
            if (win_vstart != win.win_vstart)
                return false;

            if (win_vend != win.win_vend)
                return false;

            return true;
        }

        /// <summary>
        /// Copies the same four edges that isSamePhysicalPos compares, and leaves every other field
        /// as it is. Because this mutates a struct, calling it on a copy, such as one returned by a
        /// List indexer, changes only that copy.
        /// </summary>
        public void setNewPos(SMART_WINCONTEXT win)
        {
            win_hstart = win.win_hstart;
            win_hend = win.win_hend;
            win_vstart = win.win_vstart;
            win_vend = win.win_vend;
        }

    };

    /// <summary>
    /// Network settings for a device. Only IP and MAC raise OnPropertyChanged. Writing the public
    /// fields directly, or setting mask, gateway or port, sends no notification.
    /// </summary>
    public class SeldeNexIP:ModelBase
    {
        public string ip;
        public string mac;
        public string mask;
        public string gateway;
        public string port;

        public string IP
        { get { return ip; }  set { ip = value; OnPropertyChanged("IP"); } }

        public string MAC 
        { get { return mac; } set { mac = value; OnPropertyChanged("MAC"); } }

    }
    /// <summary>
    /// One device's temperature and three supply voltages, each paired with a maximum value.
    /// </summary>
    public class SmartkateTemprature
    {
        public int devId;
        public double temprature;
        public double VccInt;
        public double VccAUX;
        public double VccBRAM;

        public double MaxTemp;
        public double MaxVccInt;
        public double MaxVccAUX;
        public double MaxVccBRAM;


        /// <summary>
        /// Declared with new, so it hides object.ToString. It runs only when called through a
        /// variable of this type. Each value is formatted with at least two integer digits and two
        /// decimals, so 5.126 prints as "05.13".
        /// </summary>
        public new string ToString()
        {
            string str="";

            str = string.Format("temp:{0:00.00},VccInt:{1:00.00},VccAUX:{2:00.00},VccBRAM:{3:00.00},MaxTemp:{4:00.00},MaxVccInt:{5:00.00},MaxVccAUX:{6:00.00},MaxVccBRAM:{7:00.00}",temprature,VccInt,VccAUX,VccBRAM, MaxTemp, MaxVccInt, MaxVccAUX, MaxVccBRAM);

            return str;
        }
    }
    /// <summary>
    /// Five fixed descriptions of a device's role. Each one gives master or slave, whether the
    /// source is taken locally or from the cascade, and whether it is sent locally or to the
    /// cascade.
    /// </summary>
    class SeldeNexMasterSlaver
    {
        public static string master_local = "主设备,取本地源,发本地源";
        public static string slave_l_l = "从设备,取本地源,发本地源";
        public static string slave_r_l = "从设备,取级联源,发本地源";
        public static string slave_l_r = "从设备,取本地源,发级联源";
        public static string slave_r_r = "从设备,取级联源,发级联源";

        public static string getDescription(int Id)
        {
            return master_local;
        }
    }
}
