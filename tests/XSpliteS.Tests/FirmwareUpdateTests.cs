using System;
using System.Linq;
using XSpliteS.Model;
using Xunit;

namespace XSpliteS.Tests
{
    [Collection("Global state")]
    public class FirmwareUpdateTests
    {
        /// <summary>
        /// The same seed gives the same bytes on every run, and different seeds keep the chip and
        /// FPGA images apart.
        /// </summary>
        static byte[] Image(int size, int seed)
        {
            byte[] image = new byte[size];
            new Random(seed).NextBytes(image);
            return image;
        }

        static DEVICE_STATUS StatusAfterReconnect(DeviceRig rig)
        {
            rig.Sdk.SeldeNex_Connection();
            // The status starts as a non-normal value, so a normal result can only come from the
            // query itself.
            DEVICE_STATUS status = DEVICE_STATUS.DEVICE_STATUS_CHIP_FPGA_UPDATING;
            Assert.True(rig.Sdk.SeldeNex_QueryDeviceStatus(1, ref status));
            return status;
        }

        /// <summary>
        /// UpdateDeviceHardware's steps: the device's SDK link closed, the proxy's link, the start
        /// flag, then the image in 1 KB calls as transmit_DoWork makes them (at most packets of
        /// them), then the end flag.
        /// </summary>
        static bool UpdateAsTheDialog(uint devId, UpdateDeviceType type, byte[] image, int packets = int.MaxValue)
        {
            SeldeNexSDK.GetInst().SeldeNex_CloseConnection(devId);
            RENTAREN_DEVICE_IP dev = new RENTAREN_DEVICE_IP();
            SeldeNexModel.GetInst().GetDevIPAddr(devId, ref dev);
            UpdateFirmwareProxy proxy = UpdateFirmwareProxy.GetInst();
            bool ok = proxy.TryToConnectDevice(dev) && proxy.UpdateDeviceStartFlag(type, image.Length);
            // The image is sent in 1024-byte slices. For example, 2500 bytes take counts 0, 1 and
            // 2 (1024, 1024 and 452 bytes), and packets = 1 stops after the first slice.
            for (int count = 0; ok && count * 1024 < image.Length && count < packets; count++)
            {
                ok = proxy.UpdateDeviceFirmwareData(type, devId, image.Skip(count * 1024).Take(1024).ToArray());
            }
            // The end flag is sent even after a failed step, so the proxy's link is always
            // finished.
            proxy.UpdateDeviceEndFlag();
            return ok;
        }

        static DeviceRig LoaderRig()
        {
            DeviceRig rig = new DeviceRig(1);
            // Without these two handlers the server ignores plain text such as "upgrade:" and
            // never switches a new connection into the loader.
            rig.Servers[0].PlainHandler = rig.Devices[0].HandlePlain;
            rig.Servers[0].ConnectionHandler = rig.Devices[0].HandleConnection;
            return rig;
        }

        [Fact]
        public void ChipAndFpgaImagesArriveWholeIn1KbCalls()
        {
            using (DeviceRig rig = LoaderRig())
            {
                byte[] chip = Image(2500, 1);
                Assert.True(UpdateAsTheDialog(1, UpdateDeviceType._e_device_update_chip, chip));
                Assert.Equal(chip, rig.Devices[0].ChipImage);
                // The chip status is read at once, because the loader clears STATUS_CHIP before it
                // acknowledges the last frame.
                Assert.Equal(DEVICE_STATUS.DEVICE_STATUS_NORMAL, StatusAfterReconnect(rig));

                byte[] fpga = Image(3000, 2);
                Assert.True(UpdateAsTheDialog(1, UpdateDeviceType._e_device_update_fpga, fpga));
                DEVICE_STATUS status = StatusAfterReconnect(rig);
                // The FPGA image is stored and its bit cleared only after the loader's link
                // closes, so the status is polled for up to about 2 s (20 × 100 ms).
                for (int i = 0; i < 20 && status != DEVICE_STATUS.DEVICE_STATUS_NORMAL; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    status = StatusAfterReconnect(rig);
                }
                Assert.Equal(DEVICE_STATUS.DEVICE_STATUS_NORMAL, status);
                Assert.Equal(fpga, rig.Devices[0].FpgaImage);
            }
        }

        [Fact]
        public void DeviceLeftInItsLoaderReadsAsChipUpdateAndCompletes()
        {
            using (DeviceRig rig = LoaderRig())
            {
                byte[] chip = Image(2500, 3);
                // the transfer is cut after its first packet: the device stays in its loader
                Assert.True(UpdateAsTheDialog(1, UpdateDeviceType._e_device_update_chip, chip, 1));
                Assert.Null(rig.Devices[0].ChipImage);

                // This connection is also served by the loader, which sends 'C' and answers no
                // bracketed request.
                rig.Sdk.SeldeNex_Connection();
                Assert.False(Global.devsStatus_isNormal);
                DEVICE_STATUS status = DEVICE_STATUS.DEVICE_STATUS_NORMAL;
                Assert.True(SeldeNexModel.GetInst().GetDeviceStatusById(1, ref status));
                Assert.Equal(DEVICE_STATUS.DEVICE_STATUS_CHIP_UPDATING, status);

                // The new loader connection starts from sequence 1 with an empty buffer, so the
                // whole image is sent again.
                Assert.True(UpdateAsTheDialog(1, UpdateDeviceType._e_device_update_chip, chip));
                Assert.Equal(chip, rig.Devices[0].ChipImage);
                Assert.Equal(DEVICE_STATUS.DEVICE_STATUS_NORMAL, StatusAfterReconnect(rig));
            }
        }
    }
}
