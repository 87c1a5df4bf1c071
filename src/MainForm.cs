/*
 * Connects to a serial device, rebuilds its byte stream into framed packets, and shows the results
 * in the form's labels, picture box and log. Bytes arrive on the serial port's event thread and
 * are appended to receiveBuffer. ProcessBuffer then slices complete frames off the front of that
 * buffer by their start byte and hands them to MDSM22Protocol. Decoded packets come back through
 * four protocol events whose handlers move UI work to the UI thread with BeginInvoke. Snapshot
 * parts are acknowledged at once and appended to currentImageStream in arrival order; on the last
 * part the image is saved to disk and then displayed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.IO.Ports;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace MDSM22_Monitor
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Null until a connection is tried and set back to null by DisplayPort's disconnect path,
        /// so every sender checks both null and IsOpen.
        /// </summary>
        private SerialPort serialPort;
        private MDSM22Protocol protocol;
        /// <summary>
        /// Bytes received but not yet consumed as a frame; after ProcessBuffer returns, the list is
        /// either empty or starts with a frame start byte waiting for more data.
        /// </summary>
        private List<byte> receiveBuffer;
        /// <summary>
        /// Last snapshot part number and part count seen; DisplaySnapshot resets both to zero once
        /// an image is shown.
        /// </summary>
        private int snapshotPacketsReceived = 0;
        private int snapshotTotalPackets = 0;
        /// <summary>
        /// Collects image bytes from snapshot parts; replaced by a fresh stream on part 1 and after
        /// a successful display.
        /// </summary>
        private MemoryStream currentImageStream;

        public MainForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it fills and selects items in combo boxes
            // created there.
            InitializeApplication();
        }


        /// <summary>
        /// Subscribes the four protocol handlers once for the life of the form, so every port
        /// opened later feeds the same protocol instance.
        /// </summary>
        private void InitializeApplication()
        {
            receiveBuffer = new List<byte>();
            protocol = new MDSM22Protocol();
            currentImageStream = new MemoryStream();

            // טעינת פורטים זמינים
            LoadAvailablePorts();

            // הגדרת מהירות ברירת מחדל
            cmbBaudRate.SelectedItem = "115200";

            // הגדרת אירועים
            protocol.OnBasicPacketReceived += Protocol_OnBasicPacketReceived;
            protocol.OnSnapshotPacketReceived += Protocol_OnSnapshotPacketReceived;
            protocol.OnSettingsReceived += Protocol_OnSettingsReceived;
            protocol.OnExtensionPacketReceived += Protocol_OnExtensionPacketReceived;
        }

        /// <summary>
        /// Rebuilds the list from the port names the OS reports and selects the first; with no
        /// ports the selection stays null and ConnectPort warns instead of opening.
        /// </summary>
        private void LoadAvailablePorts()
        {
            cmbPort.Items.Clear();
            string[] ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                cmbPort.Items.Add(port);
            }

            if (cmbPort.Items.Count > 0)
            {
                cmbPort.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Chooses by the port's real state, so after a failed Open (object exists but is closed)
        /// the next click tries to connect again rather than disconnect.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                DisconnectPort();
            }
            else
            {
                ConnectPort();
            }
        }

        private void ConnectPort()
        {
            try
            {
                if (cmbPort.SelectedItem == null)
                {
                    MessageBox.Show("אנא בחר פורט תקשורת", "שגיאה", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // 8 data bits, no parity, one stop bit; the baud parse succeeds because the combo
                // is a drop-down list of fixed numeric strings.
                serialPort = new SerialPort
                {
                    PortName = cmbPort.SelectedItem.ToString(),
                    BaudRate = int.Parse(cmbBaudRate.SelectedItem.ToString()),
                    DataBits = 8,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    ReadTimeout = 500,
                    WriteTimeout = 500
                };

                // The handler is attached before Open so bytes arriving right after opening still
                // raise the event.
                serialPort.DataReceived += SerialPort_DataReceived;
                serialPort.Open();

                btnConnect.Text = "התנתק";
                btnConnect.BackColor = Color.Red;
                AddLog($"מחובר ל-{cmbPort.SelectedItem} בקצב {cmbBaudRate.SelectedItem} bps");

                // Port and speed stay locked while connected; DisconnectPort enables them again.
                cmbPort.Enabled = false;
                cmbBaudRate.Enabled = false;
            }
            catch (Exception ex)
            {
                // Failures from Open land here, and the UI stays in its disconnected look because
                // the button and combo changes come after Open.
                MessageBox.Show($"שגיאה בחיבור: {ex.Message}", "שגיאה", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void DisconnectPort()
        {
            try
            {
                if (serialPort != null && serialPort.IsOpen)
                {
                    // Detached first so the form stops getting data events from this port before
                    // it is closed and disposed.
                    serialPort.DataReceived -= SerialPort_DataReceived;
                    serialPort.Close();
                    serialPort.Dispose();
                    serialPort = null;
                }

                // The UI is reset even when no port was open, which is what happens when the form
                // closes without a connection.
                btnConnect.Text = "התחבר";
                btnConnect.BackColor = SystemColors.Control;
                AddLog("מנותק מהפורט");

                cmbPort.Enabled = true;
                cmbBaudRate.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"שגיאה בניתוק: {ex.Message}", "שגיאה", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// SerialPort raises this on a worker thread, not the UI thread, so every control update
        /// here and in ProcessBuffer goes through BeginInvoke.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Reads exactly the bytes already queued; with 20 queued, the log preview shows
                // the first 16 as hex pairs followed by "...".
                int bytesToRead = serialPort.BytesToRead;
                byte[] buffer = new byte[bytesToRead];
                serialPort.Read(buffer, 0, bytesToRead);

                // הודעת LOG - נתונים התקבלו
                int oldBufferSize = receiveBuffer.Count;
                int newBufferSize = oldBufferSize + bytesToRead;

                this.BeginInvoke(new Action(() =>
                {
                    AddLog($"📥 קיבלתי {bytesToRead} bytes (buffer: {oldBufferSize} → {newBufferSize})");
                }));

                // הודעה מפורטת יותר למעקב
                if (bytesToRead > 0)
                {
                    string preview = string.Join(" ", buffer.Take(Math.Min(16, bytesToRead)).Select(b => b.ToString("X2")));
                    if (bytesToRead > 16) preview += "...";

                    this.BeginInvoke(new Action(() =>
                    {
                        AddLog($"   Data: {preview}");
                    }));
                }

                // New bytes are appended and parsing runs on this same worker thread.
                receiveBuffer.AddRange(buffer);
                ProcessBuffer();
            }
            catch (Exception ex)
            {
                this.BeginInvoke(new Action(() =>
                {
                    AddLog($"שגיאה בקריאת נתונים: {ex.Message}");
                }));
            }
        }

        /// <summary>
        /// Loops until the buffer is empty or the frame at its front is incomplete. A 0x5B byte
        /// starts a basic frame, a 0x5A byte starts a snapshot frame, and any other byte is dropped
        /// one at a time, so with leading noise such as 00 FF 5B the 00 and FF are thrown away
        /// until 5B reaches the front.
        /// </summary>
        private void ProcessBuffer()
        {
            while (receiveBuffer.Count > 0)
            {
                // הדפס את ה-buffer הנוכחי לניפוי
                if (receiveBuffer.Count > 0)
                {
                    string bufferHex = string.Join(" ", receiveBuffer.Take(Math.Min(20, receiveBuffer.Count)).Select(b => b.ToString("X2")));
                    this.BeginInvoke(new Action(() =>
                    {
                        AddLog($"🔍 Buffer ({receiveBuffer.Count} bytes): {bufferHex}...");
                    }));
                }

                // Find valid packet start
                // Check for Basic packet (starts with '[')
                if (receiveBuffer.Count > 0 && receiveBuffer[0] == 0x5B)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        AddLog($"✅ מצאתי Basic STX (0x5B)");
                    }));

                    // The parser gets a copy of the whole buffer and returns null until a complete
                    // frame is there; the length of the returned frame is what gets removed.
                    byte[] packet = protocol.ExtractBasicPacket(receiveBuffer.ToArray());
                    if (packet != null)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            AddLog($"✅ חבילה בסיסית מלאה ({packet.Length} bytes)");
                        }));

                        // Only the frame's own length is removed, so any bytes after it stay for
                        // the next pass of the loop.
                        receiveBuffer.RemoveRange(0, packet.Length);
                    }
                    else
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            AddLog($"⏳ חבילה בסיסית לא שלמה - ממתין לעוד נתונים");
                        }));
                        // Leaving the loop keeps the partial frame so the next DataReceived call
                        // can complete it.
                        break;
                    }
                }
                // Check for Snapshot packet (starts with 'Z')
                else if (receiveBuffer.Count > 0 && receiveBuffer[0] == 0x5A)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        AddLog($"✅ מצאתי Snapshot STX (0x5A) - בבאפר {receiveBuffer.Count} bytes");
                    }));

                    if (receiveBuffer.Count >= 7)
                    {
                        // Header bytes 5 and 6 hold the data length, high byte first, and the
                        // frame adds 13 fixed bytes: 0x02 0x00 gives 512 data bytes and a 525-byte
                        // frame. This is only logged; ExtractSnapshotPacket decides whether the
                        // frame is complete.
                        int expectedDataSize = (receiveBuffer[5] << 8) | receiveBuffer[6];
                        int expectedTotalSize = 13 + expectedDataSize;

                        this.BeginInvoke(new Action(() =>
                        {
                            AddLog($"   📏 נתונים צפויים: {expectedDataSize} bytes, סה\"כ חבילה: {expectedTotalSize} bytes");
                        }));
                    }

                    byte[] packet = protocol.ExtractSnapshotPacket(receiveBuffer.ToArray());
                    if (packet != null)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            AddLog($"✅ חבילת תמונה מלאה ({packet.Length} bytes) - מוחק מהבאפר");
                        }));

                        receiveBuffer.RemoveRange(0, packet.Length);
                    }
                    else
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            AddLog($"⏳ חבילת תמונה לא שלמה - ממתין לעוד נתונים (יש {receiveBuffer.Count} bytes)");
                        }));
                        break;
                    }
                }
                else
                {
                    // No valid start found, remove corrupt data
                    byte removedByte = receiveBuffer[0];
                    receiveBuffer.RemoveAt(0);

                    this.BeginInvoke(new Action(() =>
                    {
                        AddLog($"⚠️ הסרתי בייט לא תקין: 0x{removedByte:X2}");
                    }));
                    // continue checks the new front byte at once.
                    continue;
                }
            }
        }

        /// <summary>
        /// Runs on whatever thread the protocol raises it from; all label writes are queued to the
        /// UI thread.
        /// </summary>
        private void Protocol_OnBasicPacketReceived(BasicPacket packet)
        {
            this.BeginInvoke(new Action(() =>
            {
                // עדכון תצוגת נתונים בסיסיים
                lblSpeed.Text = $"{packet.Speed} km/h";
                lblDriverName.Text = packet.DriverName;
                lblRecordStatus.Text = GetRecordStatusText(packet.RecordStatus);
                lblGPSStatus.Text = GetGPSStatusText(packet.GPSStatus);

                // עדכון אירועי DSM
                UpdateDSMEvents(packet.DSMEvent);

                // עדכון תאריך ושעה
                lblDateTime.Text = $"{packet.Year:D4}/{packet.Month:D2}/{packet.Day:D2} {packet.Hour:D2}:{packet.Minute:D2}:{packet.Second:D2}";

                // עדכון GPS
                if (packet.GPSStatus == 2)
                {
                    // Coordinates arrive as integers in ten-thousandths of a degree, so 321234
                    // becomes 32.1234. When GPSStatus is not 2, the previous position text stays
                    // on screen.
                    double lat = packet.Latitude / 10000.0;
                    double lon = packet.Longitude / 10000.0;
                    lblGPS.Text = $"Lat: {lat:F4}, Lon: {lon:F4}";
                }

                // עדכון שגיאות
                UpdateErrorStatus(packet.ErrorCode);

                AddLog($"חבילה בסיסית התקבלה - מהירות: {packet.Speed}, נהג: {packet.DriverName}");
            }));
        }

        /// <summary>
        /// The ACK is written on the raising thread before any UI work is queued, so the
        /// acknowledgement does not wait on the UI queue.
        /// </summary>
        private void Protocol_OnSnapshotPacketReceived(SnapshotPacket packet)
        {
            // שליחת ACK מיד לפני עדכון UI
            SendAck();

            this.BeginInvoke(new Action(() =>
            {
                AddLog($"📸 חבילת תמונה התקבלה - חלק {packet.CurrentPackageNumber}/{packet.TotalPackages} ({packet.CurrentPackageDataSize} bytes)");

                snapshotPacketsReceived = packet.CurrentPackageNumber;
                snapshotTotalPackets = packet.TotalPackages;

                // עדכון progress bar
                progressSnapshot.Maximum = packet.TotalPackages;
                // Maximum is set first because a Value above Maximum throws; for part 3 of 10,
                // Maximum becomes 10 and then Value becomes 3.
                progressSnapshot.Value = packet.CurrentPackageNumber;
                lblSnapshotProgress.Text = $"מקבל תמונה: {packet.CurrentPackageNumber}/{packet.TotalPackages}";

                // Part 1 begins a new snapshot, so bytes left by a failed or interrupted one are
                // dropped.
                if (packet.CurrentPackageNumber == 1)
                {
                    currentImageStream = new MemoryStream();
                }

                // הוספת נתוני התמונה לזרם
                currentImageStream.Write(packet.ImageData, 0, packet.ImageData.Length);

                AddLog($"✅ נתוני תמונה נוספו לזרם - סה\"כ {currentImageStream.Length} bytes");
                AddLog($"📤 ACK נשלח לחלק {packet.CurrentPackageNumber}");

                // אם התקבלו כל החלקים - הצג את התמונה
                if (packet.CurrentPackageNumber == packet.TotalPackages)
                {
                    AddLog($"🎉 קיבלתי את כל {packet.TotalPackages} החלקים! מציג תמונה...");
                    // Saving comes before display because DisplaySnapshot swaps in a fresh stream
                    // on success, which would leave nothing to write.
                    SaveSnapshot(packet);
                    DisplaySnapshot();
                }
            }));
        }

        private void Protocol_OnSettingsReceived(SettingsPacket settings)
        {
            this.BeginInvoke(new Action(() =>
            {
                AddLog("הגדרות התקבלו מהמכשיר");
            }));
        }

        private void Protocol_OnExtensionPacketReceived(ExtensionPacket packet)
        {
            this.BeginInvoke(new Action(() =>
            {
                AddLog($"חבילת הרחבה התקבלה - גודל: {packet.Size} bytes");
            }));
        }

        /// <summary>
        /// On success, the image and all progress state are reset for the next snapshot. If
        /// decoding fails, the stream is kept until part 1 of the next snapshot replaces it.
        /// </summary>
        private void DisplaySnapshot()
        {
            try
            {
                // SaveSnapshot's copy leaves the position at the end, and the decoder must read
                // from the start.
                currentImageStream.Position = 0;
                Image img = Image.FromStream(currentImageStream);
                // The previous image is disposed before it is replaced, which releases its GDI+
                // resources.
                pictureBox.Image?.Dispose();
                pictureBox.Image = img;

                // איפוס לקבלת תמונה חדשה
                currentImageStream = new MemoryStream();
                snapshotPacketsReceived = 0;
                snapshotTotalPackets = 0;
                progressSnapshot.Value = 0;
                lblSnapshotProgress.Text = "מוכן";
            }
            catch (Exception ex)
            {
                AddLog($"שגיאה בהצגת תמונה: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes the assembled bytes to a .jpg in a Snapshots folder next to the executable, named
        /// by local time and driver name. Errors are logged, not thrown, so DisplaySnapshot still
        /// runs afterward.
        /// </summary>
        private void SaveSnapshot(SnapshotPacket packet)
        {
            try
            {
                string folderPath = Path.Combine(Application.StartupPath, "Snapshots");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                string fileName = $"Snapshot_{DateTime.Now:yyyyMMdd_HHmmss}_{ToFileNamePart(packet.DriverName)}.jpg";
                string filePath = Path.GetFullPath(Path.Combine(folderPath, fileName));
                string folderFullPath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // The resolved path must stay inside the Snapshots folder; the trailing separator
                // keeps a sibling folder whose name merely begins with "Snapshots" from matching.
                if (!filePath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException($"Invalid snapshot file name: {fileName}");
                }

                currentImageStream.Position = 0;
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    currentImageStream.CopyTo(fs);
                }

                AddLog($"תמונה נשמרה: {fileName}");
            }
            catch (Exception ex)
            {
                AddLog($"שגיאה בשמירת תמונה: {ex.Message}");
            }
        }

        /// <summary>
        /// Replaces each character the file system rejects in names with '_', so "A/B" becomes
        /// "A_B"; a null or empty value gives an empty part and a name ending in "_.jpg".
        /// </summary>
        private static string ToFileNamePart(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            char[] invalidChars = Path.GetInvalidFileNameChars();
            return new string(value.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Writes a fixed four-byte acknowledgement frame. Logging depends on the thread: on the UI
        /// thread a success is logged directly, while from a worker thread only failures and the
        /// closed-port case are logged, through BeginInvoke.
        /// </summary>
        private void SendAck()
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                try
                {
                    byte[] ack = { 0x1A, 0x01, 0x79, 0x5D };
                    serialPort.Write(ack, 0, ack.Length);

                    // לוגינג - רק אם לא ב-InvokeRequired
                    string ackHex = BitConverter.ToString(ack).Replace("-", " ");
                    if (!this.InvokeRequired)
                    {
                        AddLog($"📤 ACK נשלח: {ackHex}");
                    }
                }
                catch (Exception ex)
                {
                    // אם אנחנו ב-background thread, נדפיס מ-UI thread
                    if (this.InvokeRequired)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            AddLog($"❌ שגיאה בשליחת ACK: {ex.Message}");
                        }));
                    }
                    else
                    {
                        AddLog($"❌ שגיאה בשליחת ACK: {ex.Message}");
                    }
                }
            }
            else
            {
                // אם אנחנו ב-background thread, נדפיס מ-UI thread
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        AddLog($"⚠️ לא ניתן לשלוח ACK - הפורט לא פתוח");
                    }));
                }
                else
                {
                    AddLog($"⚠️ לא ניתן לשלוח ACK - הפורט לא פתוח");
                }
            }
        }

        /// <summary>
        /// Same frame as SendAck, with the caller's reason byte in place of its second byte.
        /// </summary>
        private void SendNack(byte reason)
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                byte[] nack = { 0x1A, reason, 0x79, 0x5D };
                serialPort.Write(nack, 0, nack.Length);
            }
        }

        /// <summary>
        /// Needs an open port; otherwise the user is warned and nothing is sent.
        /// </summary>
        private void btnRequestSnapshot_Click(object sender, EventArgs e)
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                // שליחת בקשת תמונות
                byte[] request = { 0x5A, 0x79, 0x42, 0x5D };
                serialPort.Write(request, 0, request.Length);
                AddLog("בקשה לשליחת תמונות נשלחה");
            }
            else
            {
                MessageBox.Show("לא מחובר למכשיר", "שגיאה", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The settings packet is built from the dialog's values but written only while the port is
        /// open.
        /// </summary>
        private void btnSendSettings_Click(object sender, EventArgs e)
        {
            SettingsForm settingsForm = new SettingsForm();
            if (settingsForm.ShowDialog() == DialogResult.OK)
            {
                byte[] packet = protocol.BuildSettingsPacket(settingsForm.GetSettings());
                if (serialPort != null && serialPort.IsOpen)
                {
                    serialPort.Write(packet, 0, packet.Length);
                    AddLog("הגדרות נשלחו למכשיר");
                }
            }
        }

        private void btnClearLog_Click(object sender, EventArgs e)
        {
            txtLog.Clear();
        }

        private void btnRefreshPorts_Click(object sender, EventArgs e)
        {
            LoadAvailablePorts();
            AddLog("רשימת הפורטים עודכנה");
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it calls itself again through a blocking
        /// Invoke, then appends a line stamped to the millisecond and scrolls to it.
        /// </summary>
        private void AddLog(string message)
        {
            if (txtLog.InvokeRequired)
            {
                txtLog.Invoke(new Action(() => AddLog(message)));
                return;
            }

            string timestamp = DateTime.Now.ToString("HH:mm:ss.fff");
            txtLog.AppendText($"[{timestamp}] {message}\r\n");
            txtLog.ScrollToCaret();
        }

        /// <summary>
        /// Each of the eight bits drives one label, shown red when set: 0x81 marks drowsiness
        /// active and the seat belt unfastened, and shows the other six as inactive.
        /// </summary>
        private void UpdateDSMEvents(byte dsmEvent)
        {
            lblDrowsiness.Text = (dsmEvent & 0x01) != 0 ? "פעיל" : "לא פעיל";
            lblDrowsiness.ForeColor = (dsmEvent & 0x01) != 0 ? Color.Red : Color.Green;

            lblDistraction.Text = (dsmEvent & 0x02) != 0 ? "פעיל" : "לא פעיל";
            lblDistraction.ForeColor = (dsmEvent & 0x02) != 0 ? Color.Red : Color.Green;

            lblYawning.Text = (dsmEvent & 0x04) != 0 ? "פעיל" : "לא פעיל";
            lblYawning.ForeColor = (dsmEvent & 0x04) != 0 ? Color.Red : Color.Green;

            lblPhone.Text = (dsmEvent & 0x08) != 0 ? "פעיל" : "לא פעיל";
            lblPhone.ForeColor = (dsmEvent & 0x08) != 0 ? Color.Red : Color.Green;

            lblSmoking.Text = (dsmEvent & 0x10) != 0 ? "פעיל" : "לא פעיל";
            lblSmoking.ForeColor = (dsmEvent & 0x10) != 0 ? Color.Red : Color.Green;

            lblDriverAbsence.Text = (dsmEvent & 0x20) != 0 ? "פעיל" : "לא פעיל";
            lblDriverAbsence.ForeColor = (dsmEvent & 0x20) != 0 ? Color.Red : Color.Green;

            lblMask.Text = (dsmEvent & 0x40) != 0 ? "פעיל" : "לא פעיל";
            lblMask.ForeColor = (dsmEvent & 0x40) != 0 ? Color.Red : Color.Green;

            // Unlike the other bits, this one reads unfastened when set and fastened when clear.
            lblSeatBelt.Text = (dsmEvent & 0x80) != 0 ? "לא חגור" : "חגור";
            lblSeatBelt.ForeColor = (dsmEvent & 0x80) != 0 ? Color.Red : Color.Green;
        }

        /// <summary>
        /// Only bits 0x01, 0x02, 0x04 and 0x10 are shown; bit 0x08 and the bits above 0x10 have no
        /// label.
        /// </summary>
        private void UpdateErrorStatus(byte errorCode)
        {
            lblCameraError.Text = (errorCode & 0x01) != 0 ? "שגיאה" : "תקין";
            lblCameraError.ForeColor = (errorCode & 0x01) != 0 ? Color.Red : Color.Green;

            lblGPSError.Text = (errorCode & 0x02) != 0 ? "שגיאה" : "תקין";
            lblGPSError.ForeColor = (errorCode & 0x02) != 0 ? Color.Red : Color.Green;

            lblCANError.Text = (errorCode & 0x04) != 0 ? "שגיאה" : "תקין";
            lblCANError.ForeColor = (errorCode & 0x04) != 0 ? Color.Red : Color.Green;

            lblCameraBlocked.Text = (errorCode & 0x10) != 0 ? "חסום" : "פתוח";
            lblCameraBlocked.ForeColor = (errorCode & 0x10) != 0 ? Color.Red : Color.Green;
        }

        /// <summary>
        /// Values outside 0 to 2 show as unknown instead of failing.
        /// </summary>
        private string GetRecordStatusText(byte status)
        {
            switch (status)
            {
                case 0: return "לא מקליט";
                case 1: return "מקליט (ללא מיקרופון)";
                case 2: return "מקליט (עם מיקרופון)";
                default: return "לא ידוע";
            }
        }

        private string GetGPSStatusText(byte status)
        {
            switch (status)
            {
                case 0: return "לא מחובר";
                case 1: return "מחובר - אין נתונים";
                case 2: return "מחובר - נתונים תקינים";
                default: return "לא ידוע";
            }
        }

        /// <summary>
        /// Closes the port and detaches its event before the form goes away; when no port is open,
        /// only the UI is reset.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            DisconnectPort();
            base.OnFormClosing(e);
        }
    }
}
