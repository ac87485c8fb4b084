/*
 * Enumerations shared by the device model, the layout file and the controls: cascade modes, status
 * bits, output display modes, play states, media kinds, tree node kinds, alignment and hit-test
 * regions.
 */
namespace XSpliteS.Model
{
    /// <summary>
    /// 设备工作模式; the order is that of DeviceRealProperty's list, SetModeDlg's combo and
    /// SeldeNexMasterSlaver.
    /// </summary>
    public enum EnumDeviceMode
    {
        DeviceMode_MainDevice = 0,
        DeviceMode_Slave_GetLocal_TransferLocal = 1,
        DeviceMode_Slave_GetCascade_TransferLocal = 2,
        DeviceMode_Slave_GetLocal_TransferCascade = 3,
        DeviceMode_Slave_GetCascade_TransferCascade = 4,
        /// <summary>
        /// Lies outside the 0 to 4 run that the mode lists follow; the tests show
        /// SeldeNex_SetDeviceMode refusing it, like DeviceMode_Unknown, and the device keeps its
        /// old mode.
        /// </summary>
        DeviceMode_NoCascade = 0x10,
        /// <summary>
        /// GetDeviceMode gives this for an id that has no device, such as 0.
        /// </summary>
        DeviceMode_Unknown = 0xFF
    }

    /// <summary>
    /// 设备状态, bit flags
    /// </summary>
    public enum DEVICE_STATUS
    {
        DEVICE_STATUS_NORMAL = 0,
        DEVICE_STATUS_CHIP_UPDATING = 0x02,
        DEVICE_STATUS_FPGA_UPDATING = 0x04,
        /// <summary>
        /// The OR of CHIP_UPDATING 0x02 and FPGA_UPDATING 0x04, so a device busy with both reports
        /// 0x06; NORMAL is the absence of every bit.
        /// </summary>
        DEVICE_STATUS_CHIP_FPGA_UPDATING = 0x06
    }

    public enum DisplayMode
    {
        DisplayMode_DVI = 0,
        DisplayMode_HDMI = 1,
        DisplayMode_None = 2
    }

    public enum NODETYPE
    {
        NODETYPE_DEVICE = 0,
        NODETYPE_CHANNEL
    }

    public enum FlipMode
    {
        NoFlip = 0,
        Horizontal,
        Vertical
    }

    public enum HorizontalAlign { Left = 0, Center, Right }

    public enum VerticalAlign { Top = 0, Middle, Bottom }

    public enum PlayStatus
    {
        PlayStatus_NotPlay = 0,
        PlayStatus_Playing = 1,
        PlayStatus_Pause = 2
    }

    public enum SMK_MediaType
    {
        MediaType_None = 0,
        MediaType_PIC,
        MediaType_Video
    }

    public enum State { None, ConfigureDevices, ConfigMonitors, OpenWindowPanel }

    public enum Units { Millimetres, Inches }

    public enum HitResult { Outside, Inside, North, NorthEast, East, SouthEast, South, SouthWest, West, NorthWest }

    public enum UpdateDeviceType { _e_device_update_chip, _e_device_update_fpga }

    public enum DeviceTestPattern { None }

    public enum SourceType { None, Image, Video, Pattern }

    public enum TourStep { None }
}
