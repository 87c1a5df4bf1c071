using System;
using System.Linq;
using System.Text;

namespace MDSM22_Monitor
{
    /// <summary>
    /// Frames, checks and decodes what the MDSM-22 sends, and builds the settings frame.
    /// '[' frame: 5B 79 TYPE LEN DATA... CHECKSUM 5D, with LEN = 0x30 + data size; TYPE 0x41 is
    /// basic data, 0x53 settings, any other an extension frame.
    /// 'Z' frame (snapshot part): 5A 79 02 01 00 SIZE(2, big-endian) PART TOTALSIZE(2) PARTS DATA...
    /// CHECKSUM 5D, 13 bytes longer than its data.
    /// The checksum makes all bytes from the start byte through the checksum add up to 0.
    /// </summary>
    public class MDSM22Protocol
    {
        private const byte BasicType = 0x41;
        private const byte SettingsType = 0x53;
        private const byte EndByte = 0x5D;

        public event Action<BasicPacket> OnBasicPacketReceived;
        public event Action<SnapshotPacket> OnSnapshotPacketReceived;
        public event Action<SettingsPacket> OnSettingsReceived;
        public event Action<ExtensionPacket> OnExtensionPacketReceived;

        /// <summary>
        /// Snapshot frames name no driver, so each part gets the one of the last basic frame.
        /// </summary>
        private string lastDriverName = string.Empty;

        /// <summary>
        /// Returns null until the whole '[' frame is in the buffer, else its bytes; the event of its
        /// type is raised first when its end byte and checksum hold.
        /// </summary>
        public byte[] ExtractBasicPacket(byte[] buffer)
        {
            if (buffer.Length < 4)
            {
                return null;
            }

            int dataSize = Math.Max(0, buffer[3] - 0x30);
            byte[] frame = TakeFrame(buffer, dataSize + 6);
            // A basic frame too short for its fields is framed and removed like a bad one.
            if (frame == null || !IsValid(frame) || (frame[2] == BasicType && dataSize < 30))
            {
                return frame;
            }

            if (frame[2] == BasicType)
            {
                OnBasicPacketReceived?.Invoke(ParseBasicPacket(frame));
            }
            else if (frame[2] == SettingsType)
            {
                OnSettingsReceived?.Invoke(new SettingsPacket());
            }
            else
            {
                OnExtensionPacketReceived?.Invoke(new ExtensionPacket { Size = frame.Length });
            }
            return frame;
        }

        /// <summary>
        /// Returns null until the whole 'Z' frame is in the buffer, else its bytes; the snapshot
        /// event is raised first when its end byte and checksum hold.
        /// </summary>
        public byte[] ExtractSnapshotPacket(byte[] buffer)
        {
            if (buffer.Length < 7)
            {
                return null;
            }

            int dataSize = (buffer[5] << 8) | buffer[6];
            byte[] frame = TakeFrame(buffer, dataSize + 13);
            if (frame != null && IsValid(frame))
            {
                OnSnapshotPacketReceived?.Invoke(new SnapshotPacket
                {
                    CurrentPackageNumber = frame[7],
                    TotalPackages = frame[10],
                    CurrentPackageDataSize = dataSize,
                    ImageData = frame.Skip(11).Take(dataSize).ToArray(),
                    DriverName = lastDriverName
                });
            }
            return frame;
        }

        /// <summary>
        /// The settings in the order of the DeviceSettings defaults, with the monitor's clock
        /// after Reboot.
        /// </summary>
        public byte[] BuildSettingsPacket(DeviceSettings settings)
        {
            DateTime now = DateTime.Now;
            byte[] data =
            {
                settings.DrowsinessSetting, settings.DistractionSetting, settings.PhoneSetting,
                settings.SmokingSetting, settings.YawningSetting, settings.KmMileSeatBelt,
                settings.VolumeLevel, settings.WorkingSpeed, settings.DVRSetting1, settings.DVRSetting2,
                settings.MiscellaneousSetting, settings.Reboot,
                (byte)(now.Year & 0xFF), (byte)(now.Year >> 8), (byte)now.Month, (byte)now.Day,
                (byte)now.Hour, (byte)now.Minute, (byte)now.Second,
                settings.EtcOption, settings.SnapshotRequest,
                settings.WorkingSpeedDrowsiness, settings.WorkingSpeedDistraction, settings.WorkingSpeedYawning,
                settings.WorkingSpeedPhone, settings.WorkingSpeedSmoking
            };

            byte[] frame = new byte[data.Length + 6];
            frame[0] = 0x5B;
            frame[1] = 0x79;
            frame[2] = SettingsType;
            frame[3] = (byte)(0x30 + data.Length);
            data.CopyTo(frame, 4);
            frame[frame.Length - 2] = Checksum(frame, frame.Length - 2);
            frame[frame.Length - 1] = EndByte;
            return frame;
        }

        private static byte[] TakeFrame(byte[] buffer, int length)
        {
            return buffer.Length < length ? null : buffer.Take(length).ToArray();
        }

        private static bool IsValid(byte[] frame)
        {
            return frame[frame.Length - 1] == EndByte && Checksum(frame, frame.Length - 2) == frame[frame.Length - 2];
        }

        /// <summary>
        /// Two's complement of the 8-bit sum of the first count bytes.
        /// </summary>
        private static byte Checksum(byte[] frame, int count)
        {
            return (byte)-frame.Take(count).Sum(b => b);
        }

        private BasicPacket ParseBasicPacket(byte[] frame)
        {
            lastDriverName = Encoding.ASCII.GetString(frame, 24, 10).TrimEnd('\0');
            return new BasicPacket
            {
                Speed = frame[4],
                RecordStatus = frame[5],
                GPSStatus = frame[6],
                ErrorCode = frame[7],
                DSMEvent = frame[8],
                Year = frame[9] | (frame[10] << 8),
                Month = frame[11],
                Day = frame[12],
                Hour = frame[13],
                Minute = frame[14],
                Second = frame[15],
                Latitude = (frame[16] << 24) | (frame[17] << 16) | (frame[18] << 8) | frame[19],
                Longitude = (frame[20] << 24) | (frame[21] << 16) | (frame[22] << 8) | frame[23],
                DriverName = lastDriverName
            };
        }
    }
}
