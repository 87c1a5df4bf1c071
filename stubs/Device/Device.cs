// Stand-in for the MDSM-22 camera itself, not a model of its firmware: a console program on one end
// of a pseudo-terminal pair that follows the wire format summed up at the top of
// src/MDSM22Protocol.cs. Every second it sends a basic data
// frame from its options and its clock (and an extension frame with --extension); it sends a
// snapshot in parts on request, each part after the ACK of the one before; it prints a settings
// frame and sends the same settings back as its report. It prints each frame it sends and receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace MDSM22_Monitor.Stubs
{
    class Device
    {
        private readonly Dictionary<string, string> options = new Dictionary<string, string>();
        private readonly object writeLock = new object();
        private FileStream output;
        private byte[] image = new byte[0];
        private int partSize;
        private int partCount;
        private int sentPart;

        /// <summary>
        /// Usage: MDSM22_Device.exe PORT [--speed N] [--driver NAME] [--event BITS] [--errors BITS]
        /// [--gps N] [--lat N] [--lon N] [--record N] [--image FILE] [--part-size N] [--extension HEX]
        /// </summary>
        static void Main(string[] args)
        {
            Device device = new Device();
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                device.options[args[i]] = args[i + 1];
            }
            device.Run(args[0]);
        }

        private int Option(string name, int fallback)
        {
            string value;
            return options.TryGetValue(name, out value) ? Convert.ToInt32(value, value.StartsWith("0x") ? 16 : 10) : fallback;
        }

        private void Run(string port)
        {
            string file;
            if (options.TryGetValue("--image", out file))
            {
                image = File.ReadAllBytes(file);
            }
            partSize = Option("--part-size", 512);
            partCount = (image.Length + partSize - 1) / partSize;

            output = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            new Thread(() => Receive(new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) { IsBackground = true }.Start();
            Console.WriteLine($"MDSM-22 stand-in on {port}, image {image.Length} bytes in {partCount} parts");

            while (true)
            {
                Send("basic", BasicFrame());
                if (options.ContainsKey("--extension"))
                {
                    string hex = options["--extension"];
                    Send("extension", Frame(0x45, Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray()));
                }
                Thread.Sleep(1000);
            }
        }

        private byte[] BasicFrame()
        {
            DateTime now = DateTime.Now;
            int lat = Option("--lat", 0);
            int lon = Option("--lon", 0);
            string driver;
            options.TryGetValue("--driver", out driver);
            byte[] data =
            {
                (byte)Option("--speed", 0), (byte)Option("--record", 0), (byte)Option("--gps", 0),
                (byte)Option("--errors", 0), (byte)Option("--event", 0),
                (byte)now.Year, (byte)(now.Year >> 8), (byte)now.Month, (byte)now.Day,
                (byte)now.Hour, (byte)now.Minute, (byte)now.Second,
                (byte)(lat >> 24), (byte)(lat >> 16), (byte)(lat >> 8), (byte)lat,
                (byte)(lon >> 24), (byte)(lon >> 16), (byte)(lon >> 8), (byte)lon
            };
            return Frame(0x41, data.Concat(Encoding.ASCII.GetBytes((driver ?? "").PadRight(10, '\0').Substring(0, 10))).ToArray());
        }

        private static byte[] Frame(byte type, byte[] data)
        {
            return Close(new byte[] { 0x5B, 0x79, type, (byte)(0x30 + data.Length) }.Concat(data));
        }

        /// <summary>
        /// Appends the checksum, which makes every byte of the frame add up to 0, and the end byte.
        /// </summary>
        private static byte[] Close(IEnumerable<byte> head)
        {
            byte[] bytes = head.ToArray();
            return bytes.Concat(new[] { (byte)-bytes.Sum(b => b), (byte)0x5D }).ToArray();
        }

        private void SendPart(int part)
        {
            byte[] data = image.Skip((part - 1) * partSize).Take(partSize).ToArray();
            byte[] head = { 0x5A, 0x79, 0x02, 0x01, 0x00, (byte)(data.Length >> 8), (byte)data.Length,
                (byte)part, (byte)(image.Length >> 8), (byte)image.Length, (byte)partCount };
            sentPart = part;
            Send($"snapshot part {part}/{partCount}", Close(head.Concat(data)));
        }

        private void Send(string what, byte[] frame)
        {
            lock (writeLock)
            {
                output.Write(frame, 0, frame.Length);
                output.Flush();
                Print("sent " + what, frame);
            }
        }

        private static void Print(string what, byte[] frame)
        {
            string hex = BitConverter.ToString(frame.Take(40).ToArray()).Replace("-", " ");
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {what} ({frame.Length} bytes): {hex}{(frame.Length > 40 ? " ..." : "")}");
        }

        /// <summary>
        /// Reads the monitor's requests, ACKs and settings frames; a byte that starts none of them is
        /// dropped.
        /// </summary>
        private void Receive(FileStream input)
        {
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[4096];
            int count;
            while ((count = input.Read(chunk, 0, chunk.Length)) > 0)
            {
                buffer.AddRange(chunk.Take(count));
                while (buffer.Count >= 4)
                {
                    if (buffer[0] != 0x5A && buffer[0] != 0x1A && buffer[0] != 0x5B)
                    {
                        buffer.RemoveAt(0);
                        continue;
                    }
                    int length = buffer[0] == 0x5B ? Math.Max(0, buffer[3] - 0x30) + 6 : 4;
                    if (buffer.Count < length)
                    {
                        break;
                    }
                    byte[] frame = buffer.Take(length).ToArray();
                    buffer.RemoveRange(0, length);
                    Handle(frame);
                }
            }
        }

        private void Handle(byte[] frame)
        {
            if (frame.SequenceEqual(new byte[] { 0x5A, 0x79, 0x42, 0x5D }))
            {
                Print("received snapshot request", frame);
                if (partCount > 0)
                {
                    SendPart(1);
                }
            }
            else if (frame.SequenceEqual(new byte[] { 0x1A, 0x01, 0x79, 0x5D }))
            {
                Print($"received ACK of part {sentPart}", frame);
                if (sentPart > 0 && sentPart < partCount)
                {
                    SendPart(sentPart + 1);
                }
            }
            else if (frame[2] == 0x53 && frame.Length == 32)
            {
                if ((frame.Take(31).Sum(b => b) & 0xFF) != 0)
                {
                    Print("received settings with a bad checksum, not answered", frame);
                    return;
                }
                Print("received settings", frame);
                byte[] settings = frame.Skip(4).Take(26).ToArray();
                Console.WriteLine("settings bytes: " + BitConverter.ToString(settings).Replace("-", " "));
                DateTime now = DateTime.Now;
                new byte[] { (byte)now.Year, (byte)(now.Year >> 8), (byte)now.Month, (byte)now.Day,
                    (byte)now.Hour, (byte)now.Minute, (byte)now.Second }.CopyTo(settings, 12);
                Send("settings report", Frame(0x53, settings));
            }
            else
            {
                Print("received", frame);
            }
        }
    }
}
