// Stand-in for the serial event thread of .NET Framework, which Mono's SerialPort lacks: nothing in
// Mono raises SerialPort.DataReceived. This launcher runs the monitor's own Program.Main and, on a
// background thread, raises DataReceived on each open SerialPort of the open forms whenever bytes
// wait to be read, one event at a time.
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MDSM22_Monitor.Stubs
{
    static class Launcher
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        [STAThread]
        static void Main()
        {
            new Thread(RaiseDataReceived) { IsBackground = true }.Start();
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
        }

        private static void RaiseDataReceived()
        {
            MethodInfo onDataReceived = typeof(SerialPort).GetMethod("OnDataReceived", Private, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
            object chars = typeof(SerialDataReceivedEventArgs).GetConstructor(Private, null, new[] { typeof(SerialData) }, null)
                .Invoke(new object[] { SerialData.Chars });
            while (true)
            {
                Thread.Sleep(10);
                try
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        foreach (FieldInfo field in form.GetType().GetFields(Private).Where(f => f.FieldType == typeof(SerialPort)))
                        {
                            SerialPort port = (SerialPort)field.GetValue(form);
                            if (port != null && port.IsOpen && port.BytesToRead > 0)
                            {
                                onDataReceived.Invoke(port, new[] { chars });
                            }
                        }
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is IOException || ex is TargetInvocationException)
                {
                    // A port or form closed under this thread; the next round sees it gone.
                }
            }
        }
    }
}
