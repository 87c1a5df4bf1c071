/*
 * Holds the nineteen setting bytes that MDSM22Protocol.BuildSettingsPacket copies into a settings
 * frame in declaration order. Seven clock bytes go in between Reboot and EtcOption, which gives 26
 * data bytes and a length byte of 0x4A.
 */
namespace MDSM22_Monitor
{
    /// <summary>
    /// The settings bytes of the device, in the order they travel in a settings frame.
    /// </summary>
    public class DeviceSettings
    {
        public byte DrowsinessSetting { get; set; }
        public byte DistractionSetting { get; set; }
        public byte PhoneSetting { get; set; }
        public byte SmokingSetting { get; set; }
        public byte YawningSetting { get; set; }
        public byte KmMileSeatBelt { get; set; }
        public byte VolumeLevel { get; set; }
        public byte WorkingSpeed { get; set; }
        public byte DVRSetting1 { get; set; }
        public byte DVRSetting2 { get; set; }
        public byte MiscellaneousSetting { get; set; }
        public byte Reboot { get; set; }
        /// <summary>
        /// Sits after the clock bytes, at data offset 19 and frame offset 23, and the six
        /// properties below follow it up to frame offset 29.
        /// </summary>
        public byte EtcOption { get; set; }
        public byte SnapshotRequest { get; set; }
        public byte WorkingSpeedDrowsiness { get; set; }
        public byte WorkingSpeedDistraction { get; set; }
        public byte WorkingSpeedYawning { get; set; }
        public byte WorkingSpeedPhone { get; set; }
        public byte WorkingSpeedSmoking { get; set; }
    }
}
