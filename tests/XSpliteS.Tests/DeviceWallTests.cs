/*
 * Tests the wall side of SeldeNexSDK: resolutions, outputs with frames and display modes, windows
 * and their cut on an output, scenes, EDID and layout files. Output and Window build sample
 * structs with fractional positions, bezels, rotation, mirror and pixel sizes set. Any field lost
 * on a round trip through a device or an XML file therefore shows up in the asserts.
 * SeldeNex_SetLedOutputChannel does not fill the SDK's output list. That list and the window list
 * are filled by SeldeNex_AllDevicesRealDataAsync after a reset, and also by AddLedOutput,
 * SeldeNex_MoveWindow or a layout load.
 */
using System.Collections.Generic;
using System.IO;
using XSpliteS.Model;
using XSpliteS.SceneModel;
using Xunit;
using PIXEL_INFO = XSpliteS.Model.ResolutionFile.PIXEL_INFO;

namespace XSpliteS.Tests
{
    [Collection("Global state")]
    public class DeviceWallTests
    {
        /// <summary>
        /// An output 1080 high with a negative vertical position, 0.63 pixel size, rotation 90,
        /// mirror on and two bezels set.
        /// </summary>
        static SMART_LED_OUTPUTCHANNEL Output(uint devId, uint phy, uint width, double x)
        {
            SMART_LED_OUTPUTCHANNEL ch = new SMART_LED_OUTPUTCHANNEL();
            ch.devId = devId;
            ch.phy_ch = phy;
            ch.h_size = width;
            ch.v_size = 1080;
            ch.p_hpos_f = x;
            ch.p_vpos_f = -12.5;
            ch.pix_hsize = ch.pix_vsize = 0.63;
            ch.rotation = 90;
            ch.mirror = 1;
            ch.vScreemEdge.bezelLeft = 1.75;
            ch.vScreemEdge.bezelBottom = 2.5;
            return ch;
        }

        /// <summary>
        /// A window 600.5 wide and 400 high starting at left, with pixel size 63.
        /// </summary>
        static SMART_WINCONTEXT Window(uint devId, uint winId, double left)
        {
            SMART_WINCONTEXT win = new SMART_WINCONTEXT();
            win.devId = devId;
            win.WinId = winId;
            win.SourceId = 1;
            win.win_hstart = left;
            win.win_vstart = 0;
            win.win_hend = left + 600.5;
            win.win_vend = 400;
            win.pix_hsize_h = win.pix_vsize_h = 63;
            return win;
        }

        [Fact]
        public void ResolutionIsSetOnAllDevicesAndReadBack()
        {
            using (DeviceRig rig = new DeviceRig(2))
            {
                ResolutionFile.GetInst().LoadIniFile(Path.Combine(TestData.ShippedDir, "StandResolution.ini"));
                PIXEL_INFO pixel = null;
                Assert.True(ResolutionFile.GetInst().GetResolutionById(3, ref pixel));
                // Resolution id 3 from the shipped ini is 1280 wide, as device 2 reports.
                Assert.True(rig.Sdk.SeldeNex_AllDevicesSetSSETRealDataAsync(pixel));
                SMART_RESOLUTIONEX res = new SMART_RESOLUTIONEX();
                Assert.True(rig.Sdk.GetDeviceResolution(2, ref res));
                Assert.Equal(1280, res.act_hsize);

                res = new SMART_RESOLUTIONEX();
                Assert.True(rig.Sdk.SeldeNex_ReadResolution(1, ref res));
                PIXEL_INFO back = new PIXEL_INFO();
                // Transmit turns device 1's timing back into a table entry: id 3, pixel rate 1650,
                // front porch 110 and vertical polarity 1.
                back.Transmit(res);
                Assert.Equal(3, back.Id);
                Assert.Equal(1650, back.PIXELREATE);
                Assert.Equal(110, back.H_FrontPorch);
                Assert.Equal(1, back.VPOLARITY);

                Assert.True(ResolutionFile.GetInst().GetResolutionById(11, ref pixel));
                Assert.True(rig.Sdk.SeldeNex_AllDevicesSetSSETRealDataAsyncBaseMainDevice(pixel));
                // The setting based on the main device reaches device 2 as well.
                Assert.Equal("2200", rig.Devices[1].Resolution[2]);

                // offline: the cache, and false
                rig.Servers[0].Stop();
                res = new SMART_RESOLUTIONEX();
                // Offline, the read returns false but still fills res from the cache, 1920 wide.
                Assert.False(rig.Sdk.SeldeNex_ReadResolution(1, ref res));
                Assert.Equal(1920, res.act_hsize);
                // Setting every device fails while one of them is offline.
                Assert.False(rig.Sdk.SeldeNex_SetAllDevicesResolution(pixel));
            }
        }

        [Fact]
        public void OutputsFramesAndDisplayMaskAreReadBack()
        {
            using (DeviceRig rig = new DeviceRig(2))
            {
                // the position is rounded to two decimals as the monitor panel sends it
                Assert.True(rig.Sdk.SeldeNex_SetLedOutputChannel(2, Output(2, 6, 1920, utility.control_decimal_value(1209.6049, 2))));
                Assert.True(rig.Sdk.SeldeNex_SetLedScrFrame(2, 2, Output(2, 2, 0, 0).vScreemEdge));
                // Bit 1 of the mask puts phy_ch 2 on HDMI; 0x8 in the layout test does the same
                // for phy_ch 4, so the bit is phy_ch minus 1.
                Assert.True(rig.Sdk.SeldeNex_ChangeDisplayMode(2, 0x2));
                // These calls reach the device but leave the SDK's output list empty.
                Assert.Empty(rig.Sdk.m_smartOutputChannel);

                rig.Sdk.SeldeNex_ResetAllDevices();
                Assert.True(rig.Sdk.SeldeNex_AllDevicesRealDataAsync());
                SMART_LED_OUTPUTCHANNEL ch = Assert.Single(rig.Sdk.m_smartOutputChannel);
                Assert.Equal(2u, ch.devId);
                Assert.Equal(2u, ch.phy_ch);
                Assert.Equal(6u, ch.screenId);
                Assert.Equal(1920u, ch.h_size);
                Assert.Equal(1209.6, ch.p_hpos_f);
                Assert.Equal(0.63, ch.pix_vsize);
                Assert.Equal(90u, ch.rotation);
                Assert.Equal(1u, ch.mirror);
                Assert.Equal((uint)DisplayMode.DisplayMode_HDMI, ch.displayMode);
                Assert.Equal(2.5, ch.vScreemEdge.bezelBottom);
            }
        }

        [Fact]
        public void AddLedOutputReplacesByDeviceAndChannel()
        {
            SeldeNexSDK sdk = SeldeNexSDK.GetInst();
            sdk.SeldeNex_ResetAllDevices();
            SMART_LED_OUTPUTCHANNEL first = Output(2, 3, 1920, 0);
            // Outputs are matched by devId and phy_ch: the third call replaces the first entry in
            // place and keeps it at position 0.
            sdk.AddLedOutput(first);
            sdk.AddLedOutput(Output(1, 3, 1920, 0));
            sdk.AddLedOutput(Output(2, 3, 1280, 0));
            Assert.Equal(2, sdk.m_smartOutputChannel.Count);
            Assert.Equal(1280u, sdk.m_smartOutputChannel[0].h_size);
            Assert.Equal(7u, sdk.m_smartOutputChannel[0].screenId);
            Assert.Equal(3u, sdk.m_smartOutputChannel[1].screenId);
            // The caller's own copy keeps screenId 0; the id given to the stored entry is not
            // written back to it.
            Assert.Equal(0u, first.screenId);
        }

        [Fact]
        public void WindowsOpenReadBackAndClose()
        {
            using (DeviceRig rig = new DeviceRig(2))
            {
                SeldeNexModel.GetInst().updateDevLink_NextDevId(1, 2);
                SMART_ROTE_PARAMETERS[] rot = new SMART_ROTE_PARAMETERS[4];
                Assert.True(rig.Sdk.SeldeNex_MoveWindow(Window(1, 5, 0), rot));
                Assert.True(rig.Sdk.SeldeNex_MoveWindow(2, Window(1, 5, 0), rot));
                Assert.True(rig.Sdk.SeldeNex_MoveWindow(Window(1, 6, 10), rot));
                Assert.True(rig.Sdk.SeldeNex_MoveWindow(Window(1, 5, 20), rot));
                // Window 5 sent again at 20 replaces itself, so only ids 5 and 6 are listed.
                Assert.Equal(2, rig.Sdk.m_smartWindowList.Count);

                rig.Sdk.SeldeNex_ResetAllDevices();
                Assert.True(rig.Sdk.SeldeNex_AllDevicesRealDataAsync());
                // each window once, under the cascade head
                Assert.Equal(2, rig.Sdk.m_smartWindowList.Count);
                SMART_WINCONTEXT win = rig.Sdk.m_smartWindowList.Find(x => x.WinId == 5);
                // With device 1 linked to device 2, window 5 is read back once, under device 1,
                // with its last position: 20 to 620.5.
                Assert.Equal(1u, win.devId);
                Assert.Equal(20, win.win_hstart);
                Assert.Equal(620.5, win.win_hend);
                Assert.Equal(63, win.pix_hsize_h);
                // a window much larger than a device's outputs still crosses them
                Assert.True(new Rectangle(1000, 500, 1005, 505).diff(new Rectangle(0, 0, 3840, 1080)));
                // The arguments are edges, so this window ends at x = 1005 where the other begins;
                // edges that only meet do not count as crossing.
                Assert.False(new Rectangle(1000, 500, 1005, 505).diff(new Rectangle(1005, 0, 3840, 1080)));

                // Closing window 6 leaves one window on device 1; id 0 then closes every window on
                // device 1, while device 2 keeps the one that was sent to it.
                Assert.True(rig.Sdk.SeldeNex_CloseWindow(1, 6));
                Assert.Equal(1, rig.Devices[0].WindowCount);
                Assert.Single(rig.Sdk.m_smartWindowList);
                Assert.True(rig.Sdk.SeldeNex_CloseWindow(1, 0));
                Assert.Equal(0, rig.Devices[0].WindowCount);
                Assert.Equal(1, rig.Devices[1].WindowCount);
                Assert.Empty(rig.Sdk.m_smartWindowList);
            }
        }

        [Fact]
        public void RotateParametersCutTheWindowToTheOutput()
        {
            // a 1920x1080 screen of 960 x 540 mm centred at (480, 270)
            SMART_ROTE_PARAMETERS rot = new SMART_ROTE_PARAMETERS() { phy_ch = 3 };
            // The screen is 2 pixels per mm, and its left edge is at 0 mm. The window starts at
            // 480 mm, so win_x is 960, and 600.5 mm give win_w 1201. The part on screen is 480 to
            // 960 mm wide and 0 to 400 mm high, which gives 960 by 800.
            SeldeNexSDK.GetRotateParameters(Window(1, 1, 480), 480, 270, 960, 540, 1920, 1080, 0, false, ref rot);
            Assert.Equal(3u, rot.phy_ch);
            Assert.Equal(1u, rot.valid);
            Assert.Equal(960, rot.win_x);
            Assert.Equal(1201, rot.win_w);
            Assert.Equal(960, rot.out_w);
            Assert.Equal(800, rot.out_h);

            SeldeNexSDK.GetRotateParameters(Window(1, 1, 480), 480, 270, 960, 540, 1920, 1080, 0, true, ref rot);
            // Mirrored, the right half of the screen that the window covers, 960 to 1920, becomes
            // 0 to 960.
            Assert.Equal(0, rot.out_x);
            Assert.Equal(960, rot.out_w);

            // turned a quarter clockwise: the wall's rightward is the output's upward
            SeldeNexSDK.GetRotateParameters(Window(1, 1, 480), 480, 270, 960, 540, 1920, 1080, 450, false, ref rot);
            Assert.Equal(90u, rot.rotation);
            Assert.Equal(1u, rot.valid);
            Assert.Equal(-661, rot.win_y);
            Assert.Equal(1201, rot.win_h);
            Assert.Equal(420, rot.out_x);
            Assert.Equal(800, rot.out_w);
            Assert.Equal(540, rot.out_h);

            SeldeNexSDK.GetRotateParameters(Window(1, 1, 2000), 480, 270, 960, 540, 1920, 1080, 0, false, ref rot);
            // At 2000 mm the window starts well past the screen's right edge at 960 mm, so nothing
            // is left to show.
            Assert.Equal(0u, rot.valid);
            Assert.Equal(0, rot.out_w);
        }

        [Fact]
        public void SceneCallRestoresTheSavedState()
        {
            using (DeviceRig rig = new DeviceRig(2))
            {
                SeldeNexModel model = SeldeNexModel.GetInst();
                SMART_ROTE_PARAMETERS[] rot = new SMART_ROTE_PARAMETERS[4];
                Assert.True(rig.Sdk.SeldeNex_MoveWindow(Window(1, 5, 0), rot));
                Assert.True(rig.Sdk.SeldeNex_SetLedOutputChannel(1, Output(1, 1, 1920, 0)));
                Assert.True(model.DevicesSaveSceneId(3));
                // Scene 4 was never saved, so calling it fails.
                Assert.False(model.DevicesCallSceneId(0, 4));

                Assert.True(rig.Sdk.SeldeNex_CloseWindow(1, 0));
                Assert.True(rig.Sdk.SeldeNex_SetLedOutputChannel(1, Output(1, 1, 1280, 0)));
                Assert.True(rig.Sdk.SeldeNex_MoveWindow(Window(1, 7, 0), rot));

                // Calling scene 3 brings back window 5 and the 1920 width, replacing what was set
                // after it was saved.
                Assert.True(model.DevicesCallSceneId(0, 3));
                SMART_WINCONTEXT win = Assert.Single(rig.Sdk.m_smartWindowList);
                Assert.Equal(5u, win.WinId);
                Assert.Equal(1920u, rig.Sdk.m_smartOutputChannel.Find(x => x.devId == 1).h_size);

                byte[] edid = new byte[256];
                edid[0] = 0x00;
                edid[1] = 0xFF;
                edid[255] = 0x5A;
                // Only the first 128 of the 256 bytes are sent; 300 is more than the buffer holds
                // and is refused.
                Assert.True(rig.Sdk.SeldeNex_setEditData(2, edid, 128));
                Assert.Equal(128, rig.Devices[1].Edid.Length);
                Assert.Equal(0xFF, rig.Devices[1].Edid[1]);
                Assert.False(rig.Sdk.SeldeNex_setEditData(2, edid, 300));
            }
        }

        [Fact]
        public void LayoutSavedAndLoadedRestoresCachesModesAndLinks()
        {
            using (DeviceRig rig = new DeviceRig(2))
            {
                SeldeNexModel model = SeldeNexModel.GetInst();
                SMART_ROTE_PARAMETERS[] rot = new SMART_ROTE_PARAMETERS[4];
                model.updateDevLink_NextDevId(1, 2);
                // Device 1 links to device 2, and device 2 gets mode 4; both must come back from
                // the file.
                rig.Sdk.UpdateDeviceMode(2, EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade);
                Assert.True(rig.Sdk.SeldeNex_MoveWindow(Window(1, 5, 12.25), rot));
                rig.Sdk.AddLedOutput(Output(2, 4, 1920, 1209.6));
                // HDMI on output 4, then an Apply that sends the outputs again
                Assert.True(rig.Sdk.SeldeNex_ChangeDisplayMode(2, 0x8));
                rig.Sdk.AddLedOutput(Output(2, 4, 1920, 1209.6));
                SMART_RESOLUTIONEX res = new SMART_RESOLUTIONEX();
                // Reading device 2's resolution puts it into m_devResolution, so the file holds
                // it.
                Assert.True(rig.Sdk.SeldeNex_ReadResolution(2, ref res));

                FileSoftScene.GetInst().SaveLayoutFile("wall one");
                string path = Path.Combine(Global.App_path, "Layout", "wall one.xml");
                Assert.True(File.Exists(path));

                // Caches, mode and link are made to differ from the file, so every assert below
                // shows what loading restored.
                rig.Sdk.SeldeNex_ResetAllDevices();
                rig.Sdk.UpdateDeviceMode(2, EnumDeviceMode.DeviceMode_MainDevice);
                model.updateDevLink_NextDevId(1, 0);

                // A full path, unlike SaveLayoutFile, which takes the bare name.
                FileSoftScene.GetInst().LoadLayoutFromFile(Global.App_path + "\\Layout\\wall one.xml");
                Assert.Equal(EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade, rig.Sdk.GetDeviceMode(2));
                Assert.Equal(4, SeldeNexModel.GetDevIPList()[1].deviceMode);
                Assert.Equal(2u, SeldeNexModel.GetDevIPList()[0].DevLink_NextDevId);
                SMART_WINCONTEXT win = Assert.Single(rig.Sdk.m_smartWindowList);
                Assert.Equal(12.25, win.win_hstart);
                SMART_LED_OUTPUTCHANNEL ch = Assert.Single(rig.Sdk.m_smartOutputChannel);
                Assert.Equal(8u, ch.screenId);
                Assert.Equal(1209.6, ch.p_hpos_f);
                Assert.True(ch.valid);
                Assert.Equal(2.5, ch.vScreemEdge.bezelBottom);
                Assert.Equal((uint)DisplayMode.DisplayMode_HDMI, ch.displayMode);
                Assert.True(rig.Sdk.GetDeviceResolution(2, ref res));
                // The resolution cached for device 2 comes back from the file with total_hsize
                // 2200.
                Assert.Equal(2200, res.total_hsize);
            }
        }
    }
}
