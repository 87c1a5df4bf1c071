/*
 * Base fixture that builds and shows a fresh MainForm for each test. It reaches the form's private
 * fields and methods by reflection and feeds hand-built frames straight into its receive buffer.
 * Frame, Basic and Part build '[' and 'Z' frames that follow the protocol's checksum rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MDSM22_Monitor.Tests
{
    /// <summary>
    /// Drives MainForm as the program wires it: bytes go into its receive buffer and through
    /// ProcessBuffer, and what BeginInvoke queued runs on Application.DoEvents.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected readonly MainForm form = new MainForm();

        protected FormTest()
        {
            form.Show();
            Application.DoEvents();
        }

        public virtual void Dispose()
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
            // Pumping here lets label and log updates posted with BeginInvoke land before the test
            // asserts.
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
            // Writes the byte that brings the sum of all bytes before it to 0 modulo 256, then the
            // end byte. Callers leave two spare bytes at the end for these.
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
            // 20 fixed bytes plus the 10-byte driver field give the 30 data bytes a basic frame
            // needs, so the frame is 36 bytes long, with the checksum at 34 and the end byte at
            // 35. Latitude 0x0004E6D2 is 321234 and longitude 0xFFFAADA3 is -348765.
            byte[] data = { speed, 2, 2, 0x10, 0x85, 0xEA, 0x07, 12, 14, 9, 5, 7,
                0x00, 0x04, 0xE6, 0xD2, 0xFF, 0xFA, 0xAD, 0xA3 };
            return Frame(0x41, data.Concat(Encoding.ASCII.GetBytes(driver.PadRight(10, '\0'))).ToArray());
        }

        protected static byte[] Part(int number, int total, int pictureSize, byte[] data)
        {
            // A part is 13 bytes longer than its data, and only the low 16 bits of pictureSize are
            // written.
            byte[] head = { 0x5A, 0x79, 0x02, 0x01, 0x00, (byte)(data.Length >> 8), (byte)data.Length,
                (byte)number, (byte)(pictureSize >> 8), (byte)pictureSize, (byte)total };
            return Checked(head.Concat(data).Concat(new byte[2]).ToArray());
        }
    }
}
