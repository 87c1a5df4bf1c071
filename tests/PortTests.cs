/*
 * Runs the monitor against a pseudo-terminal pair. Each test starts socat, waits for both links,
 * opens the device end for reading, then refreshes the port list, selects the link and connects
 * through the form's own handlers. The tests check the connect button toggling, the bytes written
 * for a snapshot request, a part's ACK and the settings dialog, and that closing the window closes
 * the port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace MDSM22_Monitor.Tests
{
    /// <summary>
    /// The features that need an open port: a socat pty pair stands in for the cable, the monitor's end
    /// listed as a /dev/ttyUSB port, and the test reads what reaches the device's end.
    /// </summary>
    public class PortTests : FormTest
    {
        private const string PortName = "/dev/ttyUSB-MDSM22-test";
        private const string DeviceEnd = "/tmp/mdsm22-test-device";
        private readonly Process socat = Process.Start("socat", $"pty,raw,echo=0,link={PortName} pty,raw,echo=0,link={DeviceEnd}");
        private readonly FileStream device;

        public PortTests()
        {
            // Waits up to 5 s for socat to create both links before either is opened.
            for (int i = 0; i < 50 && !(File.Exists(PortName) && File.Exists(DeviceEnd)); i++)
            {
                Thread.Sleep(100);
            }
            device = new FileStream(DeviceEnd, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Refreshing relists the ports so the new link can be selected.
            Call("btnRefreshPorts_Click", null, EventArgs.Empty);
            Get<ComboBox>(form, "cmbPort").SelectedItem = PortName;
            Call("btnConnect_Click", null, EventArgs.Empty);
        }

        public override void Dispose()
        {
            // The form and its open port go first, while socat still holds the pair.
            base.Dispose();
            device.Dispose();
            socat.Kill();
            socat.WaitForExit();
            File.Delete(PortName);
            File.Delete(DeviceEnd);
        }

        private byte[] ReadAtDevice(int count)
        {
            byte[] bytes = new byte[count];
            // Read blocks until data comes, so the loop runs in a task and the test fails after 5
            // s instead of hanging. It loops because one read can return fewer bytes than asked
            // for.
            Task read = Task.Run(() =>
            {
                for (int n = 0; n < count; n += device.Read(bytes, n, count - n))
                {
                }
            });
            Assert.True(read.Wait(5000));
            return bytes;
        }

        [Fact]
        public void RefreshListsThePortConnectOpensItAndConnectAgainClosesIt()
        {
            Assert.Contains("רשימת הפורטים עודכנה", Log);
            Assert.Contains($"מחובר ל-{PortName} בקצב 115200 bps", Log);
            Assert.Equal("התנתק", Text("btnConnect"));
            Assert.False(Get<ComboBox>(form, "cmbPort").Enabled || Get<ComboBox>(form, "cmbBaudRate").Enabled);
            SerialPort port = Get<SerialPort>(form, "serialPort");
            Assert.True(port.IsOpen);

            Call("btnConnect_Click", null, EventArgs.Empty);

            Assert.False(port.IsOpen);
            Assert.Equal("התחבר", Text("btnConnect"));
            Assert.True(Get<ComboBox>(form, "cmbPort").Enabled && Get<ComboBox>(form, "cmbBaudRate").Enabled);
            Assert.Contains("מנותק מהפורט", Log);
        }

        [Fact]
        public void SnapshotRequestAndTheAckOfAPartReachTheDevice()
        {
            Call("btnRequestSnapshot_Click", null, EventArgs.Empty);
            Assert.Equal(new byte[] { 0x5A, 0x79, 0x42, 0x5D }, ReadAtDevice(4));

            // Receiving a part makes the monitor write the 4-byte ACK, and with 2 parts announced
            // the progress bar stands at 1.
            Feed(Part(1, 2, 2, new byte[] { 0xFF }));

            Assert.Equal(new byte[] { 0x1A, 0x01, 0x79, 0x5D }, ReadAtDevice(4));
            Assert.Equal(1, Get<ProgressBar>(form, "progressSnapshot").Value);
        }

        [Fact]
        public void SettingsDialogOkSendsTheControlsAsTheSettingsFrame()
        {
            // The dialog is modal, so btnSendSettings_Click does not return until it closes. The
            // timer ticks inside the dialog's message loop, sets three controls and clicks OK, and
            // it stops first so it acts only once.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                SettingsForm dialog = Application.OpenForms.OfType<SettingsForm>().FirstOrDefault();
                if (dialog != null)
                {
                    timer.Stop();
                    Get<NumericUpDown>(dialog, "numVolume").Value = 4;
                    Get<RadioButton>(dialog, "radMile").Checked = true;
                    Get<RadioButton>(dialog, "radDriverLeft").Checked = true;
                    Get<Button>(dialog, "btnOK").PerformClick();
                }
            };
            timer.Start();
            Call("btnSendSettings_Click", null, EventArgs.Empty);

            byte[] frame = ReadAtDevice(32);
            DateTime now = DateTime.Now;
            // 0x4A is 0x30 plus 26 data bytes, and the volume of 4 lands at frame byte 10. Hour,
            // minute and second at bytes 20 to 22 are not compared, because the clock can move
            // between building the frame and reading it here.
            Assert.Equal(new byte[] { 0x5B, 0x79, 0x53, 0x4A, 0x39, 0x39, 0x39, 0x39, 0x29, 0x13, 0x04, 0x0A, 0x13, 0x02, 0x01, 0x00,
                (byte)now.Year, (byte)(now.Year >> 8), (byte)now.Month, (byte)now.Day }, frame.Take(20));
            Assert.Equal(new byte[] { 0x03, 0x00, 10, 10, 10, 10, 10 }, frame.Skip(23).Take(7));
            // All bytes through the checksum must sum to 0 modulo 256.
            Assert.Equal(0, frame.Take(31).Sum(b => b) & 0xFF);
            Assert.Equal(0x5D, frame[31]);
            Assert.Contains("הגדרות נשלחו למכשיר", Log);
        }

        [Fact]
        public void ClosingTheWindowClosesThePort()
        {
            SerialPort port = Get<SerialPort>(form, "serialPort");

            form.Close();

            Assert.False(port.IsOpen);
        }
    }
}
