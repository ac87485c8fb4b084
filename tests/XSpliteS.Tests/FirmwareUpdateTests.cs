using System;
using System.Linq;
using XSpliteS.Model;
using Xunit;

namespace XSpliteS.Tests
{
    [Collection("Global state")]
    public class FirmwareUpdateTests
    {
        static byte[] Image(int size, int seed)
        {
            byte[] image = new byte[size];
            new Random(seed).NextBytes(image);
            return image;
        }

        static DEVICE_STATUS StatusAfterReconnect(DeviceRig rig)
        {
            rig.Sdk.SeldeNex_Connection();
            DEVICE_STATUS status = DEVICE_STATUS.DEVICE_STATUS_CHIP_FPGA_UPDATING;
            Assert.True(rig.Sdk.SeldeNex_QueryDeviceStatus(1, ref status));
            return status;
        }

        [Fact]
        public void ChipAndFpgaImagesArriveWhole()
        {
            using (DeviceRig rig = new DeviceRig(1))
            {
                rig.Servers[0].PlainHandler = rig.Devices[0].HandlePlain;
                rig.Servers[0].ConnectionHandler = rig.Devices[0].HandleConnection;
                RENTAREN_DEVICE_IP dev = SeldeNexModel.GetDevIPList()[0];
                UpdateFirmwareProxy proxy = UpdateFirmwareProxy.GetInst();

                byte[] chip = Image(5000, 1);
                Assert.True(proxy.TryToConnectDevice(dev));
                Assert.True(proxy.UpdateDeviceStartFlag(UpdateDeviceType._e_device_update_chip, chip.Length));
                Assert.True(proxy.UpdateDeviceFirmwareData(UpdateDeviceType._e_device_update_chip, dev.Id, chip));
                proxy.UpdateDeviceEndFlag();
                Assert.Equal(chip, rig.Devices[0].ChipImage);
                Assert.Equal(DEVICE_STATUS.DEVICE_STATUS_NORMAL, StatusAfterReconnect(rig));

                byte[] fpga = Image(3000, 2);
                Assert.True(proxy.TryToConnectDevice(dev));
                Assert.True(proxy.UpdateDeviceStartFlag(UpdateDeviceType._e_device_update_fpga, fpga.Length));
                Assert.Equal(SplicerStandIn.SplicerDevice.STATUS_FPGA, rig.Devices[0].Status);
                Assert.True(proxy.UpdateDeviceFirmwareData(UpdateDeviceType._e_device_update_fpga, dev.Id, fpga));
                proxy.UpdateDeviceEndFlag();
                DEVICE_STATUS status = StatusAfterReconnect(rig);
                for (int i = 0; i < 20 && status != DEVICE_STATUS.DEVICE_STATUS_NORMAL; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    status = StatusAfterReconnect(rig);
                }
                Assert.Equal(DEVICE_STATUS.DEVICE_STATUS_NORMAL, status);
                Assert.Equal(fpga, rig.Devices[0].FpgaImage);
            }
        }
    }
}
