namespace MDSM22_Monitor
{
    /// <summary>
    /// One basic data frame: the live status of the device. Latitude and Longitude are scaled by
    /// 10000.
    /// </summary>
    public class BasicPacket
    {
        public byte Speed { get; set; }
        public byte RecordStatus { get; set; }
        public byte GPSStatus { get; set; }
        public byte ErrorCode { get; set; }
        public byte DSMEvent { get; set; }
        public int Year { get; set; }
        public byte Month { get; set; }
        public byte Day { get; set; }
        public byte Hour { get; set; }
        public byte Minute { get; set; }
        public byte Second { get; set; }
        public int Latitude { get; set; }
        public int Longitude { get; set; }
        public string DriverName { get; set; }
    }

    /// <summary>
    /// One part of a snapshot. DriverName is not on the wire: it is the driver of the last basic
    /// frame.
    /// </summary>
    public class SnapshotPacket
    {
        public int CurrentPackageNumber { get; set; }
        public int TotalPackages { get; set; }
        public int CurrentPackageDataSize { get; set; }
        public byte[] ImageData { get; set; }
        public string DriverName { get; set; }
    }

    /// <summary>
    /// The settings report of the device.
    /// </summary>
    public class SettingsPacket
    {
    }

    /// <summary>
    /// A frame of any type the monitor does not decode; Size is the whole frame's length.
    /// </summary>
    public class ExtensionPacket
    {
        public int Size { get; set; }
    }
}
