/*
 * Feeds frames to a shown MainForm and checks the labels, log, progress bar, picture box and
 * receive buffer that result. It covers basic, snapshot, settings and extension frames, split and
 * corrupted input, stray bytes before a start byte, and clearing the log. One test instead runs
 * the program's own entry point on a second thread and checks the window it opens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MDSM22_Monitor.Tests
{
    public class MainFormTests : FormTest
    {
        [Fact]
        public void ProgramMainOpensTheMainWindowWithPortsAndBaudRates()
        {
            MainForm shown = null;
            // The entry point runs its own message loop, so it needs a thread apart from the
            // fixture's form. The polling loop waits up to 10 s for that window.
            var thread = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null));
            thread.Start();
            for (int i = 0; i < 100 && shown == null; i++)
            {
                Thread.Sleep(100);
                shown = Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f != form);
            }
            Assert.NotNull(shown);
            Assert.Equal("MDSM-22 Monitor - Contoso Fleet", shown.Text);
            // The new window's controls belong to the other thread, so they are read there.
            // Closing the window ends that thread's loop, which lets Join return.
            shown.Invoke(new Action(() =>
            {
                Assert.Equal(System.IO.Ports.SerialPort.GetPortNames(), Get<ComboBox>(shown, "cmbPort").Items.Cast<string>());
                ComboBox baud = Get<ComboBox>(shown, "cmbBaudRate");
                Assert.Equal(new[] { "9600", "19200", "115200" }, baud.Items.Cast<string>());
                Assert.Equal("115200", baud.SelectedItem);
                shown.Close();
            }));
            Assert.True(thread.Join(10000));
        }

        [Fact]
        public void BasicFrameSetsTheStatusEventAndErrorLabels()
        {
            Feed(Basic(72, "Dana"));

            Assert.Equal("72 km/h", Text("lblSpeed"));
            Assert.Equal("Dana", Text("lblDriverName"));
            Assert.Equal("מקליט (עם מיקרופון)", Text("lblRecordStatus"));
            Assert.Equal("מחובר - נתונים תקינים", Text("lblGPSStatus"));
            Assert.Equal("Lat: 32.1234, Lon: -34.8765", Text("lblGPS"));
            Assert.Equal("2026/12/14 09:05:07", Text("lblDateTime"));
            Assert.Equal(new[] { "פעיל", "לא פעיל", "פעיל", "לא פעיל", "לא פעיל", "לא פעיל", "לא פעיל", "לא חגור" },
                new[] { "lblDrowsiness", "lblDistraction", "lblYawning", "lblPhone", "lblSmoking", "lblDriverAbsence", "lblMask", "lblSeatBelt" }.Select(Text));
            Assert.Equal(new[] { "תקין", "תקין", "תקין", "חסום" },
                new[] { "lblCameraError", "lblGPSError", "lblCANError", "lblCameraBlocked" }.Select(Text));
            // 0x4E is the length byte: 0x30 plus the 30 data bytes that Basic builds.
            Assert.Contains(": 5B 79 41 4E 48 02 02 10 85", Log);
        }

        [Fact]
        public void SnapshotPartsAreSavedUnderTheDriverAndShown()
        {
            byte[] jpeg;
            using (var bitmap = new Bitmap(64, 48))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // Adding 1 lets three parts cover the whole image. For example, 1000 bytes gives parts
            // of 334, 334 and 332.
            int partSize = jpeg.Length / 3 + 1;
            // Supplies the driver name that the snapshot parts inherit, so the saved file name
            // ends in _Dana.
            Feed(Basic(0, "Dana"));
            // An interrupted transfer: its part 1 must not stay before the next snapshot's bytes.
            Feed(Part(1, 3, jpeg.Length, jpeg.Take(partSize).ToArray()));

            for (int i = 0; i < 3; i++)
            {
                Feed(Part(i + 1, 3, jpeg.Length, jpeg.Skip(i * partSize).Take(partSize).ToArray()));
                // After the last part the label returns to its ready text, which is checked below,
                // so only the first two parts are checked here.
                if (i < 2)
                {
                    Assert.Equal(i + 1, Get<ProgressBar>(form, "progressSnapshot").Value);
                    Assert.Equal($"מקבל תמונה: {i + 1}/3", Text("lblSnapshotProgress"));
                }
            }

            Assert.NotNull(Get<PictureBox>(form, "pictureBox").Image);
            Assert.Equal("מוכן", Text("lblSnapshotProgress"));
            // Earlier runs can leave files in the same folder, so the newest matching file is
            // taken.
            string saved = Directory.GetFiles(Path.Combine(Application.StartupPath, "Snapshots"), "Snapshot_*_Dana.jpg")
                .OrderBy(File.GetLastWriteTimeUtc).Last();
            Assert.Equal(jpeg, File.ReadAllBytes(saved));
            Assert.Contains("תמונה נשמרה: " + Path.GetFileName(saved), Log);
        }

        [Fact]
        public void SettingsReportAndExtensionFramesAreLogged()
        {
            // Both frames arrive in one read. The extension frame is 2 data bytes plus 6 framing
            // bytes, the 8 the log reports, and both frames leave the buffer.
            Feed(Frame(0x53, new byte[26]).Concat(Frame(0x45, 0x01, 0x02)).ToArray());

            Assert.Contains("הגדרות התקבלו מהמכשיר", Log);
            Assert.Contains("חבילת הרחבה התקבלה - גודל: 8 bytes", Log);
            Assert.Empty(Get<List<byte>>(form, "receiveBuffer"));
        }

        [Fact]
        public void ClearLogEmptiesTheLog()
        {
            // A lone byte is fed only to put some text in the log.
            Feed(0x00);
            Assert.NotEmpty(Log);

            Call("btnClearLog_Click", null, EventArgs.Empty);

            Assert.Empty(Log);
        }

        [Fact]
        public void FrameSplitOverTwoReadsWaitsForItsRest()
        {
            byte[] frame = Basic(55, "Noa");
            // 20 of the frame's 36 bytes are too few to frame it, so nothing is shown and the
            // bytes stay buffered until the rest arrives.
            Feed(frame.Take(20).ToArray());
            Assert.Equal("-", Text("lblSpeed"));
            Assert.Equal(20, Get<List<byte>>(form, "receiveBuffer").Count);

            Feed(frame.Skip(20).ToArray());

            Assert.Equal("55 km/h", Text("lblSpeed"));
            Assert.Empty(Get<List<byte>>(form, "receiveBuffer"));
        }

        [Fact]
        public void BytesBeforeAStartByteAreDroppedOneByOne()
        {
            // Each of the two bytes before the start byte gets its own log line.
            Feed(new byte[] { 0xAA, 0x01 }.Concat(Basic(55, "Noa")).ToArray());

            Assert.Contains("הסרתי בייט לא תקין: 0xAA", Log);
            Assert.Contains("הסרתי בייט לא תקין: 0x01", Log);
            Assert.Equal("55 km/h", Text("lblSpeed"));
        }

        [Theory]
        [InlineData(34)]
        [InlineData(35)]
        public void FrameWithABadChecksumOrEndByteIsRemovedAndIgnored(int corrupted)
        {
            byte[] frame = Basic(55, "Noa");
            // Index 34 is the checksum and 35 is the end byte, so flipping either one fails the
            // frame's check.
            frame[corrupted] ^= 0xFF;

            // Only the first 7 bytes of a 14-byte 'Z' frame follow. Once the 36-byte bad frame is
            // removed whole, those 7 bytes wait for the rest.
            Feed(frame.Concat(Part(1, 1, 1, new byte[] { 0xFF })).Take(frame.Length + 7).ToArray());

            Assert.Equal("-", Text("lblSpeed"));
            Assert.Equal(7, Get<List<byte>>(form, "receiveBuffer").Count);
        }

        [Fact]
        public void BasicFrameTooShortForItsFieldsIsRemovedAndIgnored()
        {
            // One data byte makes a 7-byte frame with fewer than the 30 data bytes a basic frame
            // needs, so the frame is removed without changing the labels.
            Feed(Frame(0x41, 72));

            Assert.Equal("-", Text("lblSpeed"));
            Assert.Empty(Get<List<byte>>(form, "receiveBuffer"));
        }
    }
}
