/*
 * Runs USBDecoderCardModel against a DecoderCard answered by a StandInServer on 127.0.0.1. Connect
 * seeds three files by id and starts the server on a free port. It then points the shared model at
 * that port, gives it a BackgroundWorker and connects. One test checks that scans fill the file
 * table, the playlist and the player state, including lists too long for one receive. The other
 * sends playlist, player and address commands and reads them back, then saves and loads a playlist
 * file. Both use the model singleton, so the order of calls within a test matters.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using SplicerStandIn;
using XSpliteS.Model;
using Xunit;

namespace XSpliteS.Tests
{
    /// <summary>
    /// Classes in the same collection run one at a time, because they share singletons and Global
    /// settings.
    /// </summary>
    [Collection("Global state")]
    public class DecoderCardTests
    {
        /// <summary>
        /// A card stand-in with three files, and the model pointed at it.
        /// </summary>
        static USBDecoderCardModel Connect(DecoderCard card, StandInServer server)
        {
            // Ids 1, 2 and 7 are sparse, so the asserts can tell a file's id from its position.
            card.Files[1] = "clip1.mp4";
            card.Files[2] = "clip2.mp4";
            card.Files[7] = "picture.jpg";
            // Port 0 lets the system pick a free port; server.Port then holds the real one.
            server.Start("127.0.0.1", 0);
            USBDecoderCardModel model = USBDecoderCardModel.GetInst();
            model.SetIPAddr("127.0.0.1", server.Port.ToString());
            model.SetBackgroundWorker(new BackgroundWorker() { WorkerReportsProgress = true });
            Assert.True(model.TryConnectUsb());
            return model;
        }

        [Fact]
        public void ScanFillsTheFileTableAndReadsThePlayer()
        {
            DecoderCard card = new DecoderCard();
            StandInServer server = new StandInServer(card.Handle);
            try
            {
                USBDecoderCardModel model = Connect(card, server);
                // One scan is pending on the card; after GetAllUSBList it is 0, so the model used
                // up exactly that scan.
                card.ScanLeft = 1;
                Assert.True(model.GetAllUSBList());
                Assert.Equal(new[] { "clip1.mp4", "clip2.mp4", "picture.jpg" }, model.GetUSBFileList().OrderBy(f => f.Id).Select(f => f.fileName));
                Assert.Equal(0, card.ScanLeft);

                // With the playlist [7, 1] and Position 1, the reported playingFileId is 1, so
                // Position counts from zero. Status 2 reads as Pause, and Loop 1 reads as
                // loopStatus true.
                card.Playlist.AddRange(new[] { 7, 1 });
                card.Position = 1;
                card.Status = 2;
                card.Loop = 1;
                Assert.True(model.GetAllUSBList());
                Assert.Equal(new[] { 7, 1 }, model.GetUSBPlayingFileList().Select(f => f.Id));
                PlayerRunStatus status = model.GetPlayerStatus();
                Assert.Equal(PlayStatus.PlayStatus_Pause, status.status);
                Assert.True(status.loopStatus);
                Assert.Equal(2u, status.playingFileCount);
                Assert.Equal(1u, status.playingFileId);

                // lists longer than one receive: records cut between two receives are kept
                for (int id = 100; id < 3100; id++)
                {
                    card.Files[id] = "clip-" + id + "-of-a-long-recording.mp4";
                    card.Playlist.Add(id);
                }
                Assert.True(model.GetAllUSBList());
                // The 3 seeded files plus ids 100 to 3099 make 3003. The playlist [7, 1] plus 3000
                // makes 3002, and its last index, 3001, holds id 3099.
                Assert.Equal(3003, model.GetUSBFileList().Count);
                Assert.Equal(3002, model.GetUSBPlayingFileList().Count);
                Assert.Equal("clip-3099-of-a-long-recording.mp4", model.GetUSBPlayingFileList()[3001].fileName);

                // With the card emptied, a rescan must replace the table rather than keep the old
                // entries.
                card.Files.Clear();
                card.Playlist.Clear();
                Assert.True(model.GetAllUSBList());
                Assert.Empty(model.GetUSBFileList());
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void PlaylistAndPlayerCommandsReachTheCard()
        {
            // A fresh folder, so the Data\UsbPlayingFileList.txt written below does not touch
            // other tests' files.
            Global.App_path = TestData.TempDir();
            DecoderCard card = new DecoderCard();
            StandInServer server = new StandInServer(card.Handle);
            try
            {
                USBDecoderCardModel model = Connect(card, server);
                Assert.True(model.GetAllUSBList());
                var files = model.GetUSBFileList().OrderBy(f => f.Id).ToList();
                // files is ordered by id [1, 2, 7], so this order is 7, 1, 2, and the card's
                // playlist takes that order.
                Assert.True(model.SetPlayingFileResult(new[] { files[2], files[0], files[1] }.ToList()));
                Assert.Equal(new[] { 7, 1, 2 }, card.Playlist);

                // With the playlist [7, 1, 2], 2 leads to playingFileId 1, the second entry; 9,
                // past the three entries, is refused further down.
                Assert.True(model.PlayerSetPlayfileId(2));
                Assert.True(model.PlayerStartPlay());
                Assert.True(model.SetPlayPollMode(USBDecoderCardModel._PLAY_MODE._play_mode_forever_loop));
                Assert.True(model.QueryPlayerStatus());
                Assert.True(model.QueryUsbPlayingFileList());
                PlayerRunStatus status = model.GetPlayerStatus();
                Assert.Equal(PlayStatus.PlayStatus_Playing, status.status);
                Assert.True(status.loopStatus);
                Assert.Equal(1u, status.playingFileId);
                Assert.Equal(new[] { "picture.jpg", "clip1.mp4", "clip2.mp4" }, model.GetUSBPlayingFileList().Select(f => f.fileName));

                // From id 1, Next goes to 2, and two Previous steps go back through 1 to 7.
                Assert.True(model.PlayNext());
                Assert.True(model.QueryPlayerStatus());
                Assert.Equal(2u, model.GetPlayerStatus().playingFileId);
                Assert.True(model.PlayPrevious());
                Assert.True(model.PlayPrevious());
                Assert.True(model.QueryPlayerStatus());
                Assert.Equal(7u, model.GetPlayerStatus().playingFileId);

                Assert.True(model.PlayerPause());
                Assert.True(model.QueryPlayerStatus());
                Assert.Equal(PlayStatus.PlayStatus_Pause, model.GetPlayerStatus().status);
                // After Stop and single loop, the status is NotPlay and loopStatus is false, so
                // only the forever loop reports as looping.
                Assert.True(model.PlayerStop());
                Assert.True(model.SetPlayPollMode(USBDecoderCardModel._PLAY_MODE._play_mode_single_loop));
                Assert.True(model.QueryPlayerStatus());
                Assert.Equal(PlayStatus.PlayStatus_NotPlay, model.GetPlayerStatus().status);
                Assert.False(model.GetPlayerStatus().loopStatus);
                Assert.False(model.PlayerSetPlayfileId(9));

                SeldeNexIP ip = new SeldeNexIP();
                Assert.True(model.GetIPAddr(ref ip));
                // The MAC comes back as six two-digit hex parts joined by hyphens.
                Assert.Equal("00-0C-50-A8-02-01", ip.mac);
                ip.ip = "127.0.0.5";
                ip.port = "2001";
                // The new address and port are read back from the card.
                Assert.True(model.SetIPAddr(ip));
                SeldeNexIP back = new SeldeNexIP();
                Assert.True(model.GetIPAddr(ref back));
                Assert.Equal("127.0.0.5", back.ip);
                Assert.Equal("2001", back.port);

                // an empty playlist saved, then loaded
                Directory.CreateDirectory(Path.Combine(Global.App_path, "Data"));
                File.Copy(Path.Combine(TestData.ShippedDir, "UsbPlayingFileList.txt"), Path.Combine(Global.App_path, "Data", "UsbPlayingFileList.txt"));
                // A new instance rather than GetInst, so the shared model's lists from above do
                // not carry over.
                USBDecoderCardModel saved = new USBDecoderCardModel();
                saved.SetIPAddr("127.0.0.1", server.Port.ToString());
                Assert.True(saved.TryConnectUsb());
                Assert.True(saved.SetPlayingFileList());
                saved.LoadUsbPlayingFileList();
                // Saving and loading the copied file leaves this instance with an empty playlist.
                Assert.Empty(saved.GetUSBPlayingFileList());
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
