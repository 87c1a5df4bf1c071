/*
 * Shows a modal settings dialog that edits a DeviceSettings object whose fields are packed bytes,
 * mostly bit fields. The constructor first builds every control through InitializeComponent and
 * the tab builder methods, then fills settings with default bytes and unpacks each byte into
 * checkboxes, radio buttons, combo boxes and numeric boxes. The controls keep that state while the
 * dialog is open. Only the OK handler packs the controls back into the same settings object with
 * the inverse bit layout, so loading and saving must keep matching masks and shifts. The caller
 * reads the result through GetSettings once the dialog has closed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MDSM22_Monitor
{
    public class SettingsForm : Form
    {
        /// <summary>
        /// Built by InitializeSettings and rewritten only by SaveSettingsFromUI when OK is pressed,
        /// so after Cancel it still holds the construction-time defaults.
        /// </summary>
        private DeviceSettings settings;
        /// <summary>
        /// Container released in Dispose; the controls themselves are disposed through the form's
        /// Controls tree.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        // Controls for DSM Settings
        private CheckBox chkDrowsinessOn, chkDistractionOn, chkPhoneOn, chkSmokingOn, chkYawningOn;
        /// <summary>
        /// The selected index, 0 to 3, is stored unchanged in bits 1-2 of each event byte, so the
        /// four-item order fixes the stored values.
        /// </summary>
        private ComboBox cmbDrowsinessSound, cmbDistractionSound, cmbPhoneSound, cmbSmokingSound, cmbYawningSound;
        /// <summary>
        /// Each vibration checkbox maps to bit 3 (0x08) of its event byte.
        /// </summary>
        private CheckBox chkDrowsinessVibration, chkDistractionVibration, chkPhoneVibration, chkSmokingVibration, chkYawningVibration;
        /// <summary>
        /// The index plus one is stored in bits 4-5, so indexes 0-2 become levels 1-3;
        /// cmbYawningSensitivity is left null by CreateEventGroup, and yawning's level is fixed at
        /// 2 on save.
        /// </summary>
        private ComboBox cmbDrowsinessSensitivity, cmbDistractionSensitivity, cmbPhoneSensitivity, cmbSmokingSensitivity, cmbYawningSensitivity;

        // Controls for General Settings
        private RadioButton radKm, radMile;
        /// <summary>
        /// Bit 1 (0x02) of KmMileSeatBelt; bit 0 selects km (clear) or mile (set).
        /// </summary>
        private CheckBox chkSeatBeltOn;
        /// <summary>
        /// Index 0-3 stored in bits 2-3 of KmMileSeatBelt.
        /// </summary>
        private ComboBox cmbSeatBeltSound;
        /// <summary>
        /// Bit 4 (0x10) of KmMileSeatBelt: set means left, clear means right.
        /// </summary>
        private RadioButton radDriverLeft, radDriverRight;
        /// <summary>
        /// Range 1-4, so any VolumeLevel loaded into it must fall in that range or setting Value
        /// throws.
        /// </summary>
        private NumericUpDown numVolume;
        /// <summary>
        /// Range 0-255, so any byte fits and the cast back to byte cannot overflow.
        /// </summary>
        private NumericUpDown numWorkingSpeed;

        // Controls for DVR
        private CheckBox chkDVRVoice, chkDVRLog;
        /// <summary>
        /// Range 1-5, stored in bits 1-3 of DVRSetting1; loaded values outside the range are
        /// clamped.
        /// </summary>
        private NumericUpDown numGSensor;
        /// <summary>
        /// The selected index is the whole DVRSetting2 value, so the list order defines the stored
        /// codes.
        /// </summary>
        private ComboBox cmbRecordRatio;

        // Controls for Miscellaneous
        private RadioButton radNTSC, radPAL;
        /// <summary>
        /// The checkboxes here, together with radPAL, take one bit each of MiscellaneousSetting,
        /// 0x01 through 0x80.
        /// </summary>
        private CheckBox chkTextOverlay, chkTransmitDrowsiness, chkCameraBlockRepeat;
        private CheckBox chkTransmitNotListed, chkTransmitDistraction, chkTransmitPhone, chkTransmitSmoking;
        /// <summary>
        /// Bits 1 and 2 of EtcOption.
        /// </summary>
        private CheckBox chkMirrorDisplay, chkTestMode;
        /// <summary>
        /// Bit 3 of EtcOption: clear selects snapshot, set selects video.
        /// </summary>
        private RadioButton radSnapshot, radVideo;
        /// <summary>
        /// Timeout is bit 4 of EtcOption; reboot and snapshot request have their own bytes and are
        /// never loaded, so they open unchecked on every new dialog.
        /// </summary>
        private CheckBox chkTimeout, chkReboot, chkSnapshotRequest;

        // Controls for Speeds
        private NumericUpDown numWorkingSpeedDrowsiness, numWorkingSpeedDistraction, numWorkingSpeedYawning;
        /// <summary>
        /// Each working speed has the same 0-255 range as the byte it is saved into.
        /// </summary>
        private NumericUpDown numWorkingSpeedPhone, numWorkingSpeedSmoking;

        /// <summary>
        /// Created at the bottom of InitializeComponent and wired to the click handlers below.
        /// </summary>
        private Button btnOK, btnCancel;

        /// <summary>
        /// The order matters: InitializeSettings ends in LoadSettingsToUI, which writes to controls
        /// that exist only after InitializeComponent has run.
        /// </summary>
        public SettingsForm()
        {
            InitializeComponent();
            // Replaces the placeholder values the builders gave the controls with the defaults
            // unpacked from settings.
            InitializeSettings();
        }

        /// <summary>
        /// Every default byte must decode to values the controls accept; for example 0x39 is on
        /// (bit 0), sound index 0, vibration (0x08) and sensitivity field 3, which loads as combo
        /// index 2.
        /// </summary>
        private void InitializeSettings()
        {
            // Default values
            settings = new DeviceSettings
            {
                DrowsinessSetting = 0x39, // 3*16+1+8
                DistractionSetting = 0x39,
                PhoneSetting = 0x39,
                SmokingSetting = 0x39,
                YawningSetting = 0x29, // 2*16+1+8
                KmMileSeatBelt = 2, // ק"מ, חגורה פעילה
                VolumeLevel = 3,
                WorkingSpeed = 10,
                DVRSetting1 = 0x11, // Voice On, Log On
                DVRSetting2 = 2, // 6:2:2
                MiscellaneousSetting = 1, // PAL
                Reboot = 0,
                EtcOption = 3, // Mirror + Snapshot
                SnapshotRequest = 0,
                WorkingSpeedDrowsiness = 10,
                WorkingSpeedDistraction = 10,
                WorkingSpeedYawning = 10,
                WorkingSpeedPhone = 10,
                WorkingSpeedSmoking = 10
            };

            // Must follow the object initializer, because loading reads every field of settings.
            LoadSettingsToUI();
        }

        /// <summary>
        /// Unpacks each byte with a mask and shift that mirror SaveSettingsFromUI, so a byte loaded
        /// and then saved unchanged comes back the same, apart from the bits the save forces.
        /// </summary>
        private void LoadSettingsToUI()
        {
            // DSM Settings
            chkDrowsinessOn.Checked = (settings.DrowsinessSetting & 0x01) != 0;
            // Shifting right by one and masking with 0x03 takes bits 1-2; for 0x39 this is (0x1C &
            // 0x03) = 0, the first sound item.
            cmbDrowsinessSound.SelectedIndex = (settings.DrowsinessSetting >> 1) & 0x03;
            chkDrowsinessVibration.Checked = (settings.DrowsinessSetting & 0x08) != 0;
            // A sensitivity field of 0 gives index -1, which leaves the combo empty, and saving -1
            // + 1 writes 0 back.
            cmbDrowsinessSensitivity.SelectedIndex = ((settings.DrowsinessSetting >> 4) & 0x03) - 1;

            chkDistractionOn.Checked = (settings.DistractionSetting & 0x01) != 0;
            cmbDistractionSound.SelectedIndex = (settings.DistractionSetting >> 1) & 0x03;
            chkDistractionVibration.Checked = (settings.DistractionSetting & 0x08) != 0;
            cmbDistractionSensitivity.SelectedIndex = ((settings.DistractionSetting >> 4) & 0x03) - 1;

            chkPhoneOn.Checked = (settings.PhoneSetting & 0x01) != 0;
            cmbPhoneSound.SelectedIndex = (settings.PhoneSetting >> 1) & 0x03;
            chkPhoneVibration.Checked = (settings.PhoneSetting & 0x08) != 0;
            cmbPhoneSensitivity.SelectedIndex = ((settings.PhoneSetting >> 4) & 0x03) - 1;

            chkSmokingOn.Checked = (settings.SmokingSetting & 0x01) != 0;
            cmbSmokingSound.SelectedIndex = (settings.SmokingSetting >> 1) & 0x03;
            chkSmokingVibration.Checked = (settings.SmokingSetting & 0x08) != 0;
            cmbSmokingSensitivity.SelectedIndex = ((settings.SmokingSetting >> 4) & 0x03) - 1;

            chkYawningOn.Checked = (settings.YawningSetting & 0x01) != 0;
            cmbYawningSound.SelectedIndex = (settings.YawningSetting >> 1) & 0x03;
            // Yawning has no sensitivity combo, so bits 4-5 of its byte are not shown; saving
            // rewrites them as 2.
            chkYawningVibration.Checked = (settings.YawningSetting & 0x08) != 0;

            // General Settings
            radKm.Checked = (settings.KmMileSeatBelt & 0x01) == 0;
            // Km and mile share the group box, so the two assignments must agree; both read the
            // same bit with opposite tests.
            radMile.Checked = (settings.KmMileSeatBelt & 0x01) != 0;
            chkSeatBeltOn.Checked = (settings.KmMileSeatBelt & 0x02) != 0;
            // With the default 2, (2 >> 2) & 0x03 = 0 selects the first sound item while bit 1
            // turns the seat belt check on.
            cmbSeatBeltSound.SelectedIndex = (settings.KmMileSeatBelt >> 2) & 0x03;
            // The driver radios sit in their own panel, so checking one here does not clear km or
            // mile.
            radDriverLeft.Checked = (settings.KmMileSeatBelt & 0x10) != 0;
            radDriverRight.Checked = (settings.KmMileSeatBelt & 0x10) == 0;
            // Throws if VolumeLevel is outside 1-4, the range of numVolume.
            numVolume.Value = settings.VolumeLevel;
            numWorkingSpeed.Value = settings.WorkingSpeed;

            // DVR
            chkDVRVoice.Checked = (settings.DVRSetting1 & 0x01) != 0;
            // The three-bit field can be 0 to 7 while the control allows 1 to 5, so the value is
            // clamped first; the default 0x11 gives (0x11 >> 1) & 0x07 = 0, which becomes 1.
            numGSensor.Value = Math.Max(numGSensor.Minimum, Math.Min(numGSensor.Maximum, (settings.DVRSetting1 >> 1) & 0x07));
            chkDVRLog.Checked = (settings.DVRSetting1 & 0x10) != 0;
            // The low nibble can be 0 to 15 but the list holds 11 ratios, so only 0 to 10 load
            // without an out-of-range exception; the default 2 selects the third ratio.
            cmbRecordRatio.SelectedIndex = settings.DVRSetting2 & 0x0F;

            // Miscellaneous
            radNTSC.Checked = (settings.MiscellaneousSetting & 0x01) == 0;
            // Bit 0 clear means NTSC, set means PAL; the other seven bits each drive one checkbox
            // below.
            radPAL.Checked = (settings.MiscellaneousSetting & 0x01) != 0;
            chkTextOverlay.Checked = (settings.MiscellaneousSetting & 0x02) != 0;
            chkTransmitDrowsiness.Checked = (settings.MiscellaneousSetting & 0x04) != 0;
            chkCameraBlockRepeat.Checked = (settings.MiscellaneousSetting & 0x08) != 0;
            chkTransmitNotListed.Checked = (settings.MiscellaneousSetting & 0x10) != 0;
            chkTransmitDistraction.Checked = (settings.MiscellaneousSetting & 0x20) != 0;
            chkTransmitPhone.Checked = (settings.MiscellaneousSetting & 0x40) != 0;
            chkTransmitSmoking.Checked = (settings.MiscellaneousSetting & 0x80) != 0;

            // Bit 0 of EtcOption is not shown on load and is always set again on save.
            chkMirrorDisplay.Checked = (settings.EtcOption & 0x02) != 0;
            chkTestMode.Checked = (settings.EtcOption & 0x04) != 0;
            // The snapshot and video radios share their own panel, so these two lines do not
            // affect NTSC or PAL.
            radSnapshot.Checked = (settings.EtcOption & 0x08) == 0;
            radVideo.Checked = (settings.EtcOption & 0x08) != 0;
            chkTimeout.Checked = (settings.EtcOption & 0x10) != 0;

            // Speeds
            numWorkingSpeedDrowsiness.Value = settings.WorkingSpeedDrowsiness;
            // The working speed fields are bytes, so they always fit the 0-255 range of these
            // controls.
            numWorkingSpeedDistraction.Value = settings.WorkingSpeedDistraction;
            numWorkingSpeedYawning.Value = settings.WorkingSpeedYawning;
            numWorkingSpeedPhone.Value = settings.WorkingSpeedPhone;
            numWorkingSpeedSmoking.Value = settings.WorkingSpeedSmoking;
        }

        /// <summary>
        /// Rebuilds each settings byte by ORing flag bits and shifted indexes, the inverse of
        /// LoadSettingsToUI, and is called only from the OK handler.
        /// </summary>
        private void SaveSettingsFromUI()
        {
            // DSM Settings
            settings.DrowsinessSetting = (byte)((chkDrowsinessOn.Checked ? 0x01 : 0x00) |
                                                (cmbDrowsinessSound.SelectedIndex << 1) |
                                                (chkDrowsinessVibration.Checked ? 0x08 : 0x00) |
                                                ((cmbDrowsinessSensitivity.SelectedIndex + 1) << 4));

            // Example: on, sound index 2, no vibration, sensitivity index 0 gives 0x01 | (2 << 1)
            // | 0x00 | (1 << 4) = 0x15.
            settings.DistractionSetting = (byte)((chkDistractionOn.Checked ? 0x01 : 0x00) |
                                                 (cmbDistractionSound.SelectedIndex << 1) |
                                                 (chkDistractionVibration.Checked ? 0x08 : 0x00) |
                                                 ((cmbDistractionSensitivity.SelectedIndex + 1) << 4));

            settings.PhoneSetting = (byte)((chkPhoneOn.Checked ? 0x01 : 0x00) |
                                           (cmbPhoneSound.SelectedIndex << 1) |
                                           (chkPhoneVibration.Checked ? 0x08 : 0x00) |
                                           ((cmbPhoneSensitivity.SelectedIndex + 1) << 4));

            settings.SmokingSetting = (byte)((chkSmokingOn.Checked ? 0x01 : 0x00) |
                                             (cmbSmokingSound.SelectedIndex << 1) |
                                             (chkSmokingVibration.Checked ? 0x08 : 0x00) |
                                             ((cmbSmokingSensitivity.SelectedIndex + 1) << 4));

            // With no sensitivity combo, bits 4-5 are fixed at 2 (0x20), the level the default
            // 0x29 also holds.
            settings.YawningSetting = (byte)((chkYawningOn.Checked ? 0x01 : 0x00) |
                                             (cmbYawningSound.SelectedIndex << 1) |
                                             (chkYawningVibration.Checked ? 0x08 : 0x00) |
                                             0x20); // Always +2 for yawning

            // General Settings
            settings.KmMileSeatBelt = (byte)((radMile.Checked ? 0x01 : 0x00) |
                                             (chkSeatBeltOn.Checked ? 0x02 : 0x00) |
                                             (cmbSeatBeltSound.SelectedIndex << 2) |
                                             (radDriverLeft.Checked ? 0x10 : 0x00));

            // Both casts stay within byte range because the controls limit the values to 1-4 and
            // 0-255.
            settings.VolumeLevel = (byte)numVolume.Value;
            settings.WorkingSpeed = (byte)numWorkingSpeed.Value;

            // DVR
            settings.DVRSetting1 = (byte)((chkDVRVoice.Checked ? 0x01 : 0x00) |
                                          ((byte)numGSensor.Value << 1) |
                                          (chkDVRLog.Checked ? 0x10 : 0x00));
            // Writes the ratio index as the whole byte; with index 2 this is the default 2.
            settings.DVRSetting2 = (byte)cmbRecordRatio.SelectedIndex;

            // Miscellaneous
            settings.MiscellaneousSetting = (byte)((radPAL.Checked ? 0x01 : 0x00) |
                                                   (chkTextOverlay.Checked ? 0x02 : 0x00) |
                                                   (chkTransmitDrowsiness.Checked ? 0x04 : 0x00) |
                                                   (chkCameraBlockRepeat.Checked ? 0x08 : 0x00) |
                                                   (chkTransmitNotListed.Checked ? 0x10 : 0x00) |
                                                   (chkTransmitDistraction.Checked ? 0x20 : 0x00) |
                                                   (chkTransmitPhone.Checked ? 0x40 : 0x00) |
                                                   (chkTransmitSmoking.Checked ? 0x80 : 0x00));

            // Reboot is either the fixed 0x56 or zero, taken from the checkbox alone.
            settings.Reboot = chkReboot.Checked ? (byte)0x56 : (byte)0x00;
            // Bit 0 is set whatever the checkboxes say, so the saved byte is always odd.
            settings.EtcOption = (byte)((chkMirrorDisplay.Checked ? 0x02 : 0x00) |
                                        (chkTestMode.Checked ? 0x04 : 0x00) |
                                        (radVideo.Checked ? 0x08 : 0x00) |
                                        (chkTimeout.Checked ? 0x10 : 0x00) |
                                        0x01); // Always 1

            // The snapshot request is 1 when checked and 0 otherwise.
            settings.SnapshotRequest = chkSnapshotRequest.Checked ? (byte)0x01 : (byte)0x00;

            // Speeds
            settings.WorkingSpeedDrowsiness = (byte)numWorkingSpeedDrowsiness.Value;
            // The decimal values are limited to 0-255 by the controls, so the byte casts keep them
            // unchanged.
            settings.WorkingSpeedDistraction = (byte)numWorkingSpeedDistraction.Value;
            settings.WorkingSpeedYawning = (byte)numWorkingSpeedYawning.Value;
            settings.WorkingSpeedPhone = (byte)numWorkingSpeedPhone.Value;
            settings.WorkingSpeedSmoking = (byte)numWorkingSpeedSmoking.Value;
        }

        /// <summary>
        /// Saving must come before Close, so the caller can read the packed bytes through
        /// GetSettings once the dialog returns OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            SaveSettingsFromUI();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Leaves settings untouched, so GetSettings still returns what was loaded at construction.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Returns the settings field; its contents reflect the controls only after OK.
        /// </summary>
        public DeviceSettings GetSettings()
        {
            return settings;
        }

        /// <summary>
        /// Releases the component container only on an explicit dispose, then lets Form dispose its
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds a fixed-size right-to-left dialog with four tab pages, added in display order,
        /// and the OK and Cancel buttons; each tab builder creates the controls stored in the
        /// fields, so it must run before any settings are loaded.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Text = "הגדרות MDSM-22";
            this.Size = new Size(900, 700);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.RightToLeft = RightToLeft.Yes;
            this.RightToLeftLayout = true;

            // Create TabControl
            TabControl tabControl = new TabControl();
            tabControl.Location = new Point(12, 12);
            tabControl.Size = new Size(860, 600);

            // DSM Settings Tab
            TabPage tabDSM = new TabPage("הגדרות DSM");
            CreateDSMTab(tabDSM);
            tabControl.TabPages.Add(tabDSM);

            // General Settings Tab
            TabPage tabGeneral = new TabPage("הגדרות כלליות");
            CreateGeneralTab(tabGeneral);
            tabControl.TabPages.Add(tabGeneral);

            // DVR & Misc Tab
            TabPage tabDVR = new TabPage("DVR ושונות");
            CreateDVRTab(tabDVR);
            tabControl.TabPages.Add(tabDVR);

            // Speeds Tab
            TabPage tabSpeeds = new TabPage("מהירויות עבודה");
            CreateSpeedsTab(tabSpeeds);
            tabControl.TabPages.Add(tabSpeeds);

            this.Controls.Add(tabControl);

            // OK/Cancel buttons
            btnOK = new Button();
            btnOK.Text = "אישור";
            btnOK.Location = new Point(680, 620);
            btnOK.Size = new Size(90, 30);
            btnOK.Click += btnOK_Click;
            this.Controls.Add(btnOK);

            btnCancel = new Button();
            btnCancel.Text = "ביטול";
            btnCancel.Location = new Point(780, 620);
            btnCancel.Size = new Size(90, 30);
            btnCancel.Click += btnCancel_Click;
            this.Controls.Add(btnCancel);
        }

        /// <summary>
        /// Stacks five event groups 100 pixels apart starting at y = 20 (20, 120, 220, 320, 420),
        /// each 90 high, so the last one ends at 510 inside the 600-pixel tab control.
        /// </summary>
        private void CreateDSMTab(TabPage tab)
        {
            // Advanced by 100 after each group, leaving a 10-pixel gap below each 90-pixel box.
            int yPos = 20;

            // Drowsiness Group
            GroupBox grpDrowsiness = new GroupBox();
            grpDrowsiness.Text = "ישנוניות";
            grpDrowsiness.Location = new Point(20, yPos);
            grpDrowsiness.Size = new Size(800, 90);

            chkDrowsinessOn = new CheckBox();
            chkDrowsinessOn.Text = "פעיל";
            chkDrowsinessOn.Location = new Point(680, 25);
            chkDrowsinessOn.Size = new Size(100, 20);
            grpDrowsiness.Controls.Add(chkDrowsinessOn);

            Label lblDrowsinessSound = new Label();
            lblDrowsinessSound.Text = "צליל:";
            lblDrowsinessSound.Location = new Point(610, 25);
            lblDrowsinessSound.Size = new Size(60, 20);
            grpDrowsiness.Controls.Add(lblDrowsinessSound);

            cmbDrowsinessSound = new ComboBox();
            cmbDrowsinessSound.Items.AddRange(new object[] { "כבוי", "1", "2", "קול" });
            cmbDrowsinessSound.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDrowsinessSound.Location = new Point(480, 23);
            cmbDrowsinessSound.Size = new Size(120, 25);
            grpDrowsiness.Controls.Add(cmbDrowsinessSound);

            chkDrowsinessVibration = new CheckBox();
            chkDrowsinessVibration.Text = "רטט";
            chkDrowsinessVibration.Location = new Point(390, 25);
            chkDrowsinessVibration.Size = new Size(80, 20);
            grpDrowsiness.Controls.Add(chkDrowsinessVibration);

            Label lblDrowsinessSens = new Label();
            lblDrowsinessSens.Text = "רגישות:";
            lblDrowsinessSens.Location = new Point(310, 25);
            lblDrowsinessSens.Size = new Size(70, 20);
            grpDrowsiness.Controls.Add(lblDrowsinessSens);

            cmbDrowsinessSensitivity = new ComboBox();
            cmbDrowsinessSensitivity.Items.AddRange(new object[] { "1", "2", "3" });
            cmbDrowsinessSensitivity.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDrowsinessSensitivity.Location = new Point(180, 23);
            cmbDrowsinessSensitivity.Size = new Size(120, 25);
            grpDrowsiness.Controls.Add(cmbDrowsinessSensitivity);

            tab.Controls.Add(grpDrowsiness);
            // The drowsiness group is laid out inline with the same positions CreateEventGroup
            // uses, so all five groups line up.
            yPos += 100;

            // Distraction
            CreateEventGroup(tab, "הסחת דעת", yPos, out chkDistractionOn, out cmbDistractionSound,
                out chkDistractionVibration, out cmbDistractionSensitivity);
            // Each helper call assigns the four event fields through its out parameters.
            yPos += 100;

            // Phone
            CreateEventGroup(tab, "טלפון", yPos, out chkPhoneOn, out cmbPhoneSound,
                out chkPhoneVibration, out cmbPhoneSensitivity);
            yPos += 100;

            // Smoking
            CreateEventGroup(tab, "עישון", yPos, out chkSmokingOn, out cmbSmokingSound,
                out chkSmokingVibration, out cmbSmokingSensitivity);
            yPos += 100;

            // Yawning (no sensitivity)
            CreateEventGroup(tab, "פיהוק", yPos, out chkYawningOn, out cmbYawningSound,
                out chkYawningVibration, out cmbYawningSensitivity, false);
        }

        /// <summary>
        /// Builds one event group and returns its controls through out parameters, which fills the
        /// form's fields; every path must assign cmbSensitivity, so it is set to null when
        /// sensitivity is excluded.
        /// </summary>
        private void CreateEventGroup(TabPage tab, string title, int yPos,
            out CheckBox chkOn, out ComboBox cmbSound, out CheckBox chkVibration,
            out ComboBox cmbSensitivity, bool includeSensitivity = true)
        {
            GroupBox group = new GroupBox();
            group.Text = title;
            group.Location = new Point(20, yPos);
            group.Size = new Size(800, 90);

            chkOn = new CheckBox();
            chkOn.Text = "פעיל";
            chkOn.Location = new Point(680, 25);
            chkOn.Size = new Size(100, 20);
            group.Controls.Add(chkOn);

            Label lblSound = new Label();
            lblSound.Text = "צליל:";
            lblSound.Location = new Point(610, 25);
            lblSound.Size = new Size(60, 20);
            group.Controls.Add(lblSound);

            cmbSound = new ComboBox();
            // The four sound items match the four values of the two-bit sound field.
            cmbSound.Items.AddRange(new object[] { "כבוי", "1", "2", "קול" });
            cmbSound.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSound.Location = new Point(480, 23);
            cmbSound.Size = new Size(120, 25);
            group.Controls.Add(cmbSound);

            chkVibration = new CheckBox();
            chkVibration.Text = "רטט";
            chkVibration.Location = new Point(390, 25);
            chkVibration.Size = new Size(80, 20);
            group.Controls.Add(chkVibration);

            // Only with includeSensitivity are the label and three-level combo created; yawning
            // calls with false.
            if (includeSensitivity)
            {
                Label lblSens = new Label();
                lblSens.Text = "רגישות:";
                lblSens.Location = new Point(310, 25);
                lblSens.Size = new Size(70, 20);
                group.Controls.Add(lblSens);

                cmbSensitivity = new ComboBox();
                // Three items give indexes 0-2, saved as sensitivity levels 1-3.
                cmbSensitivity.Items.AddRange(new object[] { "1", "2", "3" });
                cmbSensitivity.DropDownStyle = ComboBoxStyle.DropDownList;
                cmbSensitivity.Location = new Point(180, 23);
                cmbSensitivity.Size = new Size(120, 25);
                group.Controls.Add(cmbSensitivity);
            }
            else
            {
                // Code reading the sensitivity field of a group built without sensitivity must
                // allow for null.
                cmbSensitivity = null;
            }

            tab.Controls.Add(group);
        }

        /// <summary>
        /// Lays out the seat belt and units group at y = 20 and the volume and speed group 130
        /// pixels lower.
        /// </summary>
        private void CreateGeneralTab(TabPage tab)
        {
            int yPos = 20;

            // Seat Belt & Units
            GroupBox grpSeatBelt = new GroupBox();
            grpSeatBelt.Text = "חגורת בטיחות";
            grpSeatBelt.Location = new Point(20, yPos);
            grpSeatBelt.Size = new Size(800, 120);

            radKm = new RadioButton();
            radKm.Text = "ק\"מ";
            radKm.Location = new Point(700, 25);
            radKm.Size = new Size(80, 20);
            grpSeatBelt.Controls.Add(radKm);

            radMile = new RadioButton();
            radMile.Text = "מייל";
            radMile.Location = new Point(610, 25);
            radMile.Size = new Size(80, 20);
            grpSeatBelt.Controls.Add(radMile);

            chkSeatBeltOn = new CheckBox();
            chkSeatBeltOn.Text = "חגורה פעילה";
            chkSeatBeltOn.Location = new Point(480, 25);
            chkSeatBeltOn.Size = new Size(120, 20);
            grpSeatBelt.Controls.Add(chkSeatBeltOn);

            Label lblSound = new Label();
            lblSound.Text = "צליל חגורה:";
            lblSound.Location = new Point(700, 55);
            lblSound.Size = new Size(80, 20);
            grpSeatBelt.Controls.Add(lblSound);

            cmbSeatBeltSound = new ComboBox();
            // Same four-item list as the event sounds, stored in bits 2-3 of KmMileSeatBelt.
            cmbSeatBeltSound.Items.AddRange(new object[] { "כבוי", "1", "2", "קול" });
            cmbSeatBeltSound.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSeatBeltSound.Location = new Point(560, 53);
            cmbSeatBeltSound.Size = new Size(130, 25);
            grpSeatBelt.Controls.Add(cmbSeatBeltSound);

            // The driver side has its own panel, so that choosing it does not uncheck km or mile.
            Panel pnlDriverSide = new Panel();
            pnlDriverSide.Location = new Point(200, 25);
            pnlDriverSide.Size = new Size(250, 20);
            grpSeatBelt.Controls.Add(pnlDriverSide);

            radDriverLeft = new RadioButton();
            radDriverLeft.Text = "נהג משמאל";
            // Positions are relative to the panel, not to the group box.
            radDriverLeft.Location = new Point(130, 0);
            radDriverLeft.Size = new Size(120, 20);
            pnlDriverSide.Controls.Add(radDriverLeft);

            radDriverRight = new RadioButton();
            radDriverRight.Text = "נהג מימין";
            radDriverRight.Location = new Point(0, 0);
            radDriverRight.Size = new Size(120, 20);
            pnlDriverSide.Controls.Add(radDriverRight);

            tab.Controls.Add(grpSeatBelt);
            yPos += 130;

            // Volume & Speed
            GroupBox grpGeneral = new GroupBox();
            grpGeneral.Text = "הגדרות כלליות";
            grpGeneral.Location = new Point(20, yPos);
            grpGeneral.Size = new Size(800, 120);

            Label lblVolume = new Label();
            lblVolume.Text = "עוצמת קול (1-4):";
            lblVolume.Location = new Point(650, 30);
            lblVolume.Size = new Size(130, 20);
            grpGeneral.Controls.Add(lblVolume);

            numVolume = new NumericUpDown();
            // Minimum, maximum and starting value match the volume label's 1-4 and the default of
            // 3.
            numVolume.Minimum = 1;
            numVolume.Maximum = 4;
            numVolume.Value = 3;
            numVolume.Location = new Point(520, 28);
            numVolume.Size = new Size(120, 25);
            grpGeneral.Controls.Add(numVolume);

            Label lblWorkingSpeed = new Label();
            lblWorkingSpeed.Text = "מהירות עבודה (km/h):";
            lblWorkingSpeed.Location = new Point(650, 60);
            lblWorkingSpeed.Size = new Size(130, 20);
            grpGeneral.Controls.Add(lblWorkingSpeed);

            // The starting 10 is replaced by LoadSettingsToUI with settings.WorkingSpeed.
            numWorkingSpeed = new NumericUpDown();
            numWorkingSpeed.Minimum = 0;
            numWorkingSpeed.Maximum = 255;
            numWorkingSpeed.Value = 10;
            numWorkingSpeed.Location = new Point(520, 58);
            numWorkingSpeed.Size = new Size(120, 25);
            grpGeneral.Controls.Add(numWorkingSpeed);

            tab.Controls.Add(grpGeneral);
        }

        /// <summary>
        /// Lays out the DVR group at y = 20 and the miscellaneous group 160 pixels lower, creating
        /// every DVR, misc and etc-option control.
        /// </summary>
        private void CreateDVRTab(TabPage tab)
        {
            int yPos = 20;

            // DVR Settings
            GroupBox grpDVR = new GroupBox();
            grpDVR.Text = "הגדרות DVR";
            grpDVR.Location = new Point(20, yPos);
            grpDVR.Size = new Size(800, 150);

            chkDVRVoice = new CheckBox();
            chkDVRVoice.Text = "קול";
            chkDVRVoice.Location = new Point(700, 30);
            chkDVRVoice.Size = new Size(80, 20);
            grpDVR.Controls.Add(chkDVRVoice);

            Label lblGSensor = new Label();
            lblGSensor.Text = "G-Sensor (1-5):";
            lblGSensor.Location = new Point(550, 30);
            lblGSensor.Size = new Size(120, 20);
            grpDVR.Controls.Add(lblGSensor);

            numGSensor = new NumericUpDown();
            // Minimum 1 is also the floor that LoadSettingsToUI clamps a stored 0 up to.
            numGSensor.Minimum = 1;
            numGSensor.Maximum = 5;
            numGSensor.Value = 1;
            numGSensor.Location = new Point(420, 28);
            numGSensor.Size = new Size(120, 25);
            grpDVR.Controls.Add(numGSensor);

            chkDVRLog = new CheckBox();
            chkDVRLog.Text = "לוג";
            chkDVRLog.Location = new Point(320, 30);
            chkDVRLog.Size = new Size(80, 20);
            grpDVR.Controls.Add(chkDVRLog);

            Label lblRecordRatio = new Label();
            lblRecordRatio.Text = "יחס הקלטה:";
            lblRecordRatio.Location = new Point(650, 70);
            lblRecordRatio.Size = new Size(130, 20);
            grpDVR.Controls.Add(lblRecordRatio);

            cmbRecordRatio = new ComboBox();
            // Eleven ratio strings with indexes 0-10; inserting or reordering them changes which
            // byte each ratio saves as.
            cmbRecordRatio.Items.AddRange(new object[] { "8:1:1", "7:1:2", "6:2:2", "6:1:3", "5:2:3",
                "4:2:4", "3:2:5", "2:2:6", "1:1:8", "10:0:0", "0:0:10" });
            cmbRecordRatio.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbRecordRatio.Location = new Point(480, 68);
            cmbRecordRatio.Size = new Size(160, 25);
            grpDVR.Controls.Add(cmbRecordRatio);

            tab.Controls.Add(grpDVR);
            yPos += 160;

            // Miscellaneous
            GroupBox grpMisc = new GroupBox();
            grpMisc.Text = "הגדרות שונות";
            grpMisc.Location = new Point(20, yPos);
            grpMisc.Size = new Size(800, 250);

            // NTSC and PAL belong directly to the misc group box and are its only radio buttons
            // there, so they form one exclusive pair.
            radNTSC = new RadioButton();
            radNTSC.Text = "NTSC";
            radNTSC.Location = new Point(700, 30);
            radNTSC.Size = new Size(80, 20);
            grpMisc.Controls.Add(radNTSC);

            radPAL = new RadioButton();
            radPAL.Text = "PAL";
            radPAL.Location = new Point(610, 30);
            radPAL.Size = new Size(80, 20);
            grpMisc.Controls.Add(radPAL);

            chkTextOverlay = new CheckBox();
            chkTextOverlay.Text = "הצג טקסט על תצוגה";
            chkTextOverlay.Location = new Point(430, 30);
            chkTextOverlay.Size = new Size(170, 20);
            grpMisc.Controls.Add(chkTextOverlay);

            // Column 1 - Right
            chkTransmitDrowsiness = new CheckBox();
            chkTransmitDrowsiness.Text = "שדר ישנוניות";
            chkTransmitDrowsiness.Location = new Point(600, 60);
            chkTransmitDrowsiness.Size = new Size(180, 20);
            grpMisc.Controls.Add(chkTransmitDrowsiness);

            chkCameraBlockRepeat = new CheckBox();
            chkCameraBlockRepeat.Text = "אזעקה חוזרת - חסימת מצלמה";
            chkCameraBlockRepeat.Location = new Point(350, 60);
            chkCameraBlockRepeat.Size = new Size(240, 20);
            grpMisc.Controls.Add(chkCameraBlockRepeat);

            // Column 2
            chkTransmitNotListed = new CheckBox();
            chkTransmitNotListed.Text = "שדר נהג לא רשום";
            chkTransmitNotListed.Location = new Point(600, 90);
            chkTransmitNotListed.Size = new Size(180, 20);
            grpMisc.Controls.Add(chkTransmitNotListed);

            chkTransmitDistraction = new CheckBox();
            chkTransmitDistraction.Text = "שדר הסחת דעת";
            chkTransmitDistraction.Location = new Point(430, 90);
            chkTransmitDistraction.Size = new Size(160, 20);
            grpMisc.Controls.Add(chkTransmitDistraction);

            // Column 3
            chkTransmitPhone = new CheckBox();
            chkTransmitPhone.Text = "שדר טלפון";
            chkTransmitPhone.Location = new Point(600, 120);
            chkTransmitPhone.Size = new Size(180, 20);
            grpMisc.Controls.Add(chkTransmitPhone);

            chkTransmitSmoking = new CheckBox();
            chkTransmitSmoking.Text = "שדר עישון";
            chkTransmitSmoking.Location = new Point(430, 120);
            chkTransmitSmoking.Size = new Size(160, 20);
            grpMisc.Controls.Add(chkTransmitSmoking);

            chkMirrorDisplay = new CheckBox();
            chkMirrorDisplay.Text = "מראה משוקפת";
            chkMirrorDisplay.Location = new Point(600, 150);
            chkMirrorDisplay.Size = new Size(180, 20);
            grpMisc.Controls.Add(chkMirrorDisplay);

            chkTestMode = new CheckBox();
            chkTestMode.Text = "מצב בדיקה";
            chkTestMode.Location = new Point(430, 150);
            chkTestMode.Size = new Size(160, 20);
            grpMisc.Controls.Add(chkTestMode);

            // Snapshot and video have their own panel, so that choosing one does not uncheck NTSC
            // or PAL.
            Panel pnlRecordMode = new Panel();
            pnlRecordMode.Location = new Point(430, 180);
            pnlRecordMode.Size = new Size(350, 20);
            grpMisc.Controls.Add(pnlRecordMode);

            radSnapshot = new RadioButton();
            radSnapshot.Text = "Snapshot";
            radSnapshot.Location = new Point(170, 0);
            radSnapshot.Size = new Size(180, 20);
            pnlRecordMode.Controls.Add(radSnapshot);

            radVideo = new RadioButton();
            radVideo.Text = "Video";
            radVideo.Location = new Point(0, 0);
            radVideo.Size = new Size(160, 20);
            pnlRecordMode.Controls.Add(radVideo);

            chkTimeout = new CheckBox();
            chkTimeout.Text = "Timeout";
            chkTimeout.Location = new Point(260, 180);
            chkTimeout.Size = new Size(160, 20);
            grpMisc.Controls.Add(chkTimeout);

            // Unlike the other checkboxes it is never loaded, so it starts unchecked and sets
            // Reboot only for the save it is checked on.
            chkReboot = new CheckBox();
            chkReboot.Text = "אתחול לאחר שליחה";
            chkReboot.Location = new Point(600, 210);
            chkReboot.Size = new Size(180, 20);
            chkReboot.ForeColor = Color.Red;
            chkReboot.Font = new Font(chkReboot.Font, FontStyle.Bold);
            grpMisc.Controls.Add(chkReboot);

            chkSnapshotRequest = new CheckBox();
            chkSnapshotRequest.Text = "בקש תמונה";
            chkSnapshotRequest.Location = new Point(430, 210);
            chkSnapshotRequest.Size = new Size(160, 20);
            grpMisc.Controls.Add(chkSnapshotRequest);

            tab.Controls.Add(grpMisc);
        }

        /// <summary>
        /// Places five labelled speed boxes 40 pixels apart, from y = 30 down to y = 190, inside a
        /// 300-pixel-high group.
        /// </summary>
        private void CreateSpeedsTab(TabPage tab)
        {
            GroupBox grpSpeeds = new GroupBox();
            grpSpeeds.Text = "מהירויות עבודה (km/h)";
            grpSpeeds.Location = new Point(20, 20);
            grpSpeeds.Size = new Size(800, 300);

            int yPos = 30;
            int spacing = 40;

            // Passing the field by ref lets AddSpeedControl assign the new control to it.
            AddSpeedControl(grpSpeeds, "מהירות - ישנוניות:", ref numWorkingSpeedDrowsiness, yPos);
            yPos += spacing;

            AddSpeedControl(grpSpeeds, "מהירות - הסחת דעת:", ref numWorkingSpeedDistraction, yPos);
            yPos += spacing;

            AddSpeedControl(grpSpeeds, "מהירות - פיהוק:", ref numWorkingSpeedYawning, yPos);
            yPos += spacing;

            AddSpeedControl(grpSpeeds, "מהירות - טלפון:", ref numWorkingSpeedPhone, yPos);
            yPos += spacing;

            AddSpeedControl(grpSpeeds, "מהירות - עישון:", ref numWorkingSpeedSmoking, yPos);

            tab.Controls.Add(grpSpeeds);
        }

        /// <summary>
        /// Creates the label and numeric box for one speed and assigns the box to the caller's
        /// field through numControl.
        /// </summary>
        private void AddSpeedControl(GroupBox parent, string labelText, ref NumericUpDown numControl, int yPos)
        {
            Label lbl = new Label();
            lbl.Text = labelText;
            lbl.Location = new Point(580, yPos);
            lbl.Size = new Size(200, 20);
            lbl.TextAlign = ContentAlignment.MiddleRight;
            parent.Controls.Add(lbl);

            // The 0-255 range matches the byte the value is saved into, and the starting 10 is
            // overwritten by LoadSettingsToUI.
            numControl = new NumericUpDown();
            numControl.Minimum = 0;
            numControl.Maximum = 255;
            numControl.Value = 10;
            // Two pixels higher than the label, so the taller box lines up with the label's text.
            numControl.Location = new Point(420, yPos - 2);
            numControl.Size = new Size(150, 25);
            parent.Controls.Add(numControl);
        }

        #endregion
    }
}
