using System.Windows.Forms;
using System.Drawing;

namespace MDSM22_Monitor
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        private ComboBox cmbPort;
        private ComboBox cmbBaudRate;
        private Button btnConnect;
        private Button btnRefreshPorts;
        private TextBox txtLog;
        private Button btnClearLog;

        private PictureBox pictureBox;
        private ProgressBar progressSnapshot;
        private Label lblSnapshotProgress;

        private Button btnRequestSnapshot;
        private Button btnSendSettings;

        private GroupBox grpConnection;
        private GroupBox grpSnapshot;
        private GroupBox grpLog;
        private GroupBox grpStatus;
        private GroupBox grpDSMEvents;
        private GroupBox grpErrors;

        private Label lblSpeed;
        private Label lblDriverName;
        private Label lblRecordStatus;
        private Label lblGPSStatus;
        private Label lblDateTime;
        private Label lblGPS;
        private Label lblDrowsiness;
        private Label lblDistraction;
        private Label lblYawning;
        private Label lblPhone;
        private Label lblSmoking;
        private Label lblDriverAbsence;
        private Label lblMask;
        private Label lblSeatBelt;
        private Label lblCameraError;
        private Label lblGPSError;
        private Label lblCANError;
        private Label lblCameraBlocked;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Text = "MDSM-22 Monitor - Contoso Fleet";
            this.Size = new System.Drawing.Size(1400, 900);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = Color.WhiteSmoke;

            // ===== חיבור =====
            grpConnection = new GroupBox
            {
                Text = "חיבור",
                Location = new Point(12, 12),
                Size = new Size(350, 120),
                Font = new Font("Segoe UI", 10F, FontStyle.Bold)
            };
            Label lblPort = new Label
            {
                Text = "פורט:",
                Location = new Point(280, 30),
                Size = new Size(60, 23),
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 9F)
            };
            grpConnection.Controls.Add(lblPort);
            cmbPort = new ComboBox
            {
                Location = new Point(120, 30),
                Size = new Size(150, 25),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 9F)
            };
            grpConnection.Controls.Add(cmbPort);

            Label lblBaud = new Label
            {
                Text = "קצב:",
                Location = new Point(280, 60),
                Size = new Size(60, 23),
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 9F)
            };
            grpConnection.Controls.Add(lblBaud);
            cmbBaudRate = new ComboBox
            {
                Location = new Point(120, 60),
                Size = new Size(150, 25),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 9F)
            };
            cmbBaudRate.Items.AddRange(new object[] { "9600", "19200", "115200" });
            cmbBaudRate.SelectedIndex = 2;
            grpConnection.Controls.Add(cmbBaudRate);

            btnConnect = new Button
            {
                Text = "התחבר",
                Location = new Point(180, 87),
                Size = new Size(90, 25),
                BackColor = Color.LightGreen,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };
            btnConnect.Click += btnConnect_Click;
            grpConnection.Controls.Add(btnConnect);

            btnRefreshPorts = new Button
            {
                Text = "רענן",
                Location = new Point(120, 87),
                Size = new Size(55, 25),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                Font = new Font("Segoe UI", 8F)
            };
            btnRefreshPorts.Click += btnRefreshPorts_Click;
            grpConnection.Controls.Add(btnRefreshPorts);

            this.Controls.Add(grpConnection);

            // ===== סטטוס =====
            grpStatus = new GroupBox
            {
                Text = "סטטוס",
                Location = new Point(12, 138),
                Size = new Size(350, 200),
                Font = new Font("Segoe UI", 10F, FontStyle.Bold)
            };

            int yPos = 30;
            int lineHeight = 25;

            AddStatusLabel(grpStatus, "מהירות:", ref lblSpeed, yPos); yPos += lineHeight;
            AddStatusLabel(grpStatus, "נהג:", ref lblDriverName, yPos); yPos += lineHeight;
            AddStatusLabel(grpStatus, "הקלטה:", ref lblRecordStatus, yPos); yPos += lineHeight;
            AddStatusLabel(grpStatus, "GPS:", ref lblGPSStatus, yPos); yPos += lineHeight;
            AddStatusLabel(grpStatus, "מיקום:", ref lblGPS, yPos); yPos += lineHeight;
            AddStatusLabel(grpStatus, "תאריך/שעה:", ref lblDateTime, yPos);

            this.Controls.Add(grpStatus);

            // ===== אירועי DSM =====
            grpDSMEvents = new GroupBox
            {
                Text = "אירועי DSM",
                Location = new Point(12, 344),
                Size = new Size(350, 240),
                Font = new Font("Segoe UI", 10F, FontStyle.Bold)
            };

            yPos = 30;
            AddStatusLabel(grpDSMEvents, "ישנוניות:", ref lblDrowsiness, yPos); yPos += lineHeight;
            AddStatusLabel(grpDSMEvents, "הסחת דעת:", ref lblDistraction, yPos); yPos += lineHeight;
            AddStatusLabel(grpDSMEvents, "פיהוק:", ref lblYawning, yPos); yPos += lineHeight;
            AddStatusLabel(grpDSMEvents, "טלפון:", ref lblPhone, yPos); yPos += lineHeight;
            AddStatusLabel(grpDSMEvents, "עישון:", ref lblSmoking, yPos); yPos += lineHeight;
            AddStatusLabel(grpDSMEvents, "נהג נעדר:", ref lblDriverAbsence, yPos); yPos += lineHeight;
            AddStatusLabel(grpDSMEvents, "מסכה:", ref lblMask, yPos); yPos += lineHeight;
            AddStatusLabel(grpDSMEvents, "חגורה:", ref lblSeatBelt, yPos);

            this.Controls.Add(grpDSMEvents);

            // ===== שגיאות =====
            grpErrors = new GroupBox
            {
                Text = "שגיאות",
                Location = new Point(12, 590),
                Size = new Size(350, 130),
                Font = new Font("Segoe UI", 10F, FontStyle.Bold)
            };

            yPos = 30;
            AddStatusLabel(grpErrors, "מצלמה:", ref lblCameraError, yPos); yPos += lineHeight;
            AddStatusLabel(grpErrors, "GPS:", ref lblGPSError, yPos); yPos += lineHeight;
            AddStatusLabel(grpErrors, "CAN:", ref lblCANError, yPos); yPos += lineHeight;
            AddStatusLabel(grpErrors, "חסימת מצלמה:", ref lblCameraBlocked, yPos);

            this.Controls.Add(grpErrors);

            // ===== תמונות =====
            grpSnapshot = new GroupBox
            {
                Text = "תמונות",
                Location = new Point(375, 12),
                Size = new Size(600, 708),
                Font = new Font("Segoe UI", 10F, FontStyle.Bold)
            };

            pictureBox = new PictureBox
            {
                Location = new Point(10, 30),
                Size = new Size(580, 580),
                BorderStyle = BorderStyle.FixedSingle,
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Black
            };
            grpSnapshot.Controls.Add(pictureBox);

            lblSnapshotProgress = new Label
            {
                Text = "מוכן",
                Location = new Point(10, 620),
                Size = new Size(580, 20),
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 9F)
            };
            grpSnapshot.Controls.Add(lblSnapshotProgress);

            progressSnapshot = new ProgressBar
            {
                Location = new Point(10, 645),
                Size = new Size(580, 20)
            };
            grpSnapshot.Controls.Add(progressSnapshot);

            btnRequestSnapshot = new Button
            {
                Text = "בקש תמונות מהמכשיר",
                Location = new Point(310, 672),
                Size = new Size(280, 28),
                BackColor = Color.LightBlue,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };
            btnRequestSnapshot.Click += btnRequestSnapshot_Click;
            grpSnapshot.Controls.Add(btnRequestSnapshot);

            btnSendSettings = new Button
            {
                Text = "שלח הגדרות למכשיר",
                Location = new Point(10, 672),
                Size = new Size(280, 28),
                BackColor = Color.LightYellow,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };
            btnSendSettings.Click += btnSendSettings_Click;
            grpSnapshot.Controls.Add(btnSendSettings);

            this.Controls.Add(grpSnapshot);

            // ===== לוג =====
            grpLog = new GroupBox
            {
                Text = "לוג",
                Location = new Point(985, 12),
                Size = new Size(390, 708),
                Font = new Font("Segoe UI", 10F, FontStyle.Bold)
            };

            txtLog = new TextBox
            {
                Location = new Point(10, 30),
                Size = new Size(370, 640),
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                ReadOnly = true,
                BackColor = Color.Black,
                ForeColor = Color.Lime,
                Font = new Font("Consolas", 8F)
            };
            grpLog.Controls.Add(txtLog);

            btnClearLog = new Button
            {
                Text = "נקה לוג",
                Location = new Point(10, 672),
                Size = new Size(370, 28),
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                Font = new Font("Segoe UI", 9F)
            };
            btnClearLog.Click += btnClearLog_Click;
            grpLog.Controls.Add(btnClearLog);

            this.Controls.Add(grpLog);

            // ===== StatusStrip =====
            StatusStrip statusStrip = new StatusStrip();
            ToolStripStatusLabel statusLabel = new ToolStripStatusLabel
            {
                Text = "Contoso Fleet - MDSM-22 Monitor v1.0",
                Spring = true,
                TextAlign = ContentAlignment.MiddleLeft
            };
            statusStrip.Items.Add(statusLabel);
            this.Controls.Add(statusStrip);
        }

        private void AddStatusLabel(GroupBox parent, string labelText, ref Label valueLabel, int yPos)
        {
            Label titleLabel = new Label
            {
                Text = labelText,
                Location = new Point(250, yPos),
                Size = new Size(90, 20),
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 9F)
            };
            parent.Controls.Add(titleLabel);

            valueLabel = new Label
            {
                Text = "-",
                Location = new Point(10, yPos),
                Size = new Size(230, 20),
                TextAlign = ContentAlignment.MiddleRight,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                ForeColor = Color.DarkBlue
            };
            parent.Controls.Add(valueLabel);
        }
    }
}
