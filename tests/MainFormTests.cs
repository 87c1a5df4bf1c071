using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MDSM22_Monitor.Tests
{
    /// <summary>
    /// Drives MainForm as the program joins it: bytes go into its receive buffer and through
    /// ProcessBuffer, and what BeginInvoke queued runs on Application.DoEvents.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        protected readonly MainForm form = new MainForm();

        public MainFormTests()
        {
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
        }

        protected static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        protected void Call(string method, params object[] args)
        {
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
            Application.DoEvents();
        }

        protected string Text(string label) => Get<Control>(form, label).Text;

        protected string Log => Text("txtLog");

        protected void Feed(params byte[] bytes)
        {
            Get<List<byte>>(form, "receiveBuffer").AddRange(bytes);
            Call("ProcessBuffer");
        }

        private static byte[] Checked(byte[] frame)
        {
            frame[frame.Length - 2] = (byte)-frame.Take(frame.Length - 2).Sum(b => b);
            frame[frame.Length - 1] = 0x5D;
            return frame;
        }

        protected static byte[] Frame(byte type, params byte[] data)
        {
            return Checked(new byte[] { 0x5B, 0x79, type, (byte)(0x30 + data.Length) }.Concat(data).Concat(new byte[2]).ToArray());
        }

        protected static byte[] Basic(byte speed, string driver)
        {
            byte[] data = { speed, 2, 2, 0x10, 0x85, 0xEA, 0x07, 12, 14, 9, 5, 7,
                0x00, 0x04, 0xE6, 0xD2, 0xFF, 0xFA, 0xAD, 0xA3 };
            return Frame(0x41, data.Concat(Encoding.ASCII.GetBytes(driver.PadRight(10, '\0'))).ToArray());
        }

        protected static byte[] Part(int number, int total, int pictureSize, byte[] data)
        {
            byte[] head = { 0x5A, 0x79, 0x02, 0x01, 0x00, (byte)(data.Length >> 8), (byte)data.Length,
                (byte)number, (byte)(pictureSize >> 8), (byte)pictureSize, (byte)total };
            return Checked(head.Concat(data).Concat(new byte[2]).ToArray());
        }

        [Fact]
        public void ProgramMainOpensTheMainWindowWithPortsAndBaudRates()
        {
            MainForm shown = null;
            var thread = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null));
            thread.Start();
            for (int i = 0; i < 100 && shown == null; i++)
            {
                Thread.Sleep(100);
                shown = Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f != form);
            }
            Assert.NotNull(shown);
            Assert.Equal("MDSM-22 Monitor - Contoso Fleet", shown.Text);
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
            int partSize = jpeg.Length / 3 + 1;
            Feed(Basic(0, "Dana"));

            for (int i = 0; i < 3; i++)
            {
                Feed(Part(i + 1, 3, jpeg.Length, jpeg.Skip(i * partSize).Take(partSize).ToArray()));
                if (i < 2)
                {
                    Assert.Equal(i + 1, Get<ProgressBar>(form, "progressSnapshot").Value);
                    Assert.Equal($"מקבל תמונה: {i + 1}/3", Text("lblSnapshotProgress"));
                }
            }

            Assert.NotNull(Get<PictureBox>(form, "pictureBox").Image);
            Assert.Equal("מוכן", Text("lblSnapshotProgress"));
            string saved = Directory.GetFiles(Path.Combine(Application.StartupPath, "Snapshots"), "Snapshot_*_Dana.jpg")
                .OrderBy(File.GetLastWriteTimeUtc).Last();
            Assert.Equal(jpeg, File.ReadAllBytes(saved));
            Assert.Contains("תמונה נשמרה: " + Path.GetFileName(saved), Log);
        }

        [Fact]
        public void SettingsDialogOkPacksTheControlsIntoTheSettingsFrame()
        {
            SettingsForm dialog = null;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                dialog = Application.OpenForms.OfType<SettingsForm>().FirstOrDefault();
                if (dialog != null)
                {
                    timer.Stop();
                    Get<NumericUpDown>(dialog, "numVolume").Value = 4;
                    Get<Button>(dialog, "btnOK").PerformClick();
                }
            };
            timer.Start();
            Call("btnSendSettings_Click", null, EventArgs.Empty);

            byte[] frame = Get<MDSM22Protocol>(form, "protocol").BuildSettingsPacket(dialog.GetSettings());
            DateTime now = DateTime.Now;
            Assert.Equal(new byte[] { 0x5B, 0x79, 0x53, 0x4A, 0x39, 0x39, 0x39, 0x39, 0x29, 0x02, 0x04, 0x0A, 0x13, 0x02, 0x01, 0x00,
                (byte)now.Year, (byte)(now.Year >> 8), (byte)now.Month, (byte)now.Day }, frame.Take(20));
            Assert.Equal(new byte[] { 0x03, 0x00, 10, 10, 10, 10, 10 }, frame.Skip(23).Take(7));
            Assert.Equal(0, frame.Take(31).Sum(b => b) & 0xFF);
            Assert.Equal(0x5D, frame[31]);
            Assert.DoesNotContain("הגדרות נשלחו למכשיר", Log);
        }
        [Fact]
        public void SettingsReportAndExtensionFramesAreLogged()
        {
            Feed(Frame(0x53, new byte[26]).Concat(Frame(0x45, 0x01, 0x02)).ToArray());

            Assert.Contains("הגדרות התקבלו מהמכשיר", Log);
            Assert.Contains("חבילת הרחבה התקבלה - גודל: 8 bytes", Log);
            Assert.Empty(Get<List<byte>>(form, "receiveBuffer"));
        }

        [Fact]
        public void ClearLogEmptiesTheLog()
        {
            Feed(0x00);
            Assert.NotEmpty(Log);

            Call("btnClearLog_Click", null, EventArgs.Empty);

            Assert.Empty(Log);
        }

        [Fact]
        public void FrameSplitOverTwoReadsWaitsForItsRest()
        {
            byte[] frame = Basic(55, "Noa");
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
            frame[corrupted] ^= 0xFF;

            Feed(frame.Concat(Part(1, 1, 1, new byte[] { 0xFF })).Take(frame.Length + 7).ToArray());

            Assert.Equal("-", Text("lblSpeed"));
            Assert.Equal(7, Get<List<byte>>(form, "receiveBuffer").Count);
        }
    }
}
