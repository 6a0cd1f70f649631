using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows.Forms;
using QuaviNor.Data;
using QuaviNor.Win32;
using QuaviNor.Windows.Forms;

namespace QuaviNor
{
    /// <summary>
    /// Records the stereo input as two mono files at once. The native writer holds one file per
    /// process, so the left channel goes through a FileWrite here and the right one through the
    /// FileWrite2 that the helper QuaviNorDualMono.exe publishes over IPC remoting.
    /// </summary>
    public class FormDualMono : FormRecorderMode
    {
        private static bool clientChannel;
        private FileWrite left = new FileWrite();
        private FileWrite2 right;
        private Process helper;
        private int frame;
        private long bytesPerSec, channelBytes;
        private yyVUMeter vuMeterLeft = new yyVUMeter();
        private yyVUMeter vuMeterRight = new yyVUMeter();
        private SevenSegment timeLeft = new SevenSegment();
        private SevenSegment timeRight = new SevenSegment();

        public FormDualMono(ref Profile profile) : base(ref profile, "Dual Mono", FormMainMode.StartTimeShift, "Time Shift")
        {
            AddChannel("Left", vuMeterLeft, timeLeft, 20);
            AddChannel("Right", vuMeterRight, timeRight, 60);
            AddButton("Rec", 12, 110, delegate { ClickRec(); });
            AddButton("Stop", 128, 110, delegate { ClickStop(); });
            FormClosed += delegate { if (helper != null) ProcessKill.TryCloseMainWindowOrKillProcess(helper.Id); };
        }

        private void AddChannel(string name, yyVUMeter meter, SevenSegment time, int y)
        {
            Controls.Add(new Label { Text = name, Location = new Point(12, y + 4), Size = new Size(44, 20) });
            meter.Location = new Point(60, y + 6);
            meter.Size = new Size(meter.ImageWidth, meter.ImageHeight);
            meter.TimerOn = true;
            time.Location = new Point(200, y);
            time.Size = new Size(102, 23);
            time.BackColor = Color.Navy;
            time.ForeColor = Color.MistyRose;
            Controls.Add(meter);
            Controls.Add(time);
        }

        /// <summary>
        /// Starts QuaviNorDualMono.exe once and waits until its FileWrite2 answers.
        /// </summary>
        private FileWrite2 RightWriter()
        {
            if (right != null) return right;
            string channel = "QuaviNorDualMono." + Process.GetCurrentProcess().Id;
            string exe = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "QuaviNorDualMono.exe");
            helper = Process.Start(new ProcessStartInfo(exe, channel) { UseShellExecute = false });
            if (!clientChannel)
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                clientChannel = true;
            }
            FileWrite2 remote = (FileWrite2)Activator.GetObject(typeof(FileWrite2), "ipc://" + channel + "/FileWrite2");
            for (int i = 0; ; i++)
            {
                try { remote.GetCurrentTime(); return right = remote; }
                catch (Exception) { if (i == 100) throw; Thread.Sleep(100); }
            }
        }

        private void ClickRec()
        {
            if (RECORD) return;
            string extension;
            ushort channels, bits;
            uint hz, kbps;
            RecordingFormat(out extension, out channels, out hz, out bits, out kbps);
            frame = bits / 8;
            bytesPerSec = hz * frame;
            channelBytes = 0;
            RightWriter().Open(RecordingFileName("_R", extension), 1, hz, bits, kbps);
            left.Open(RecordingFileName("_L", extension), 1, hz, bits, kbps);
            RECORD = true;
            Recorder.RecorderRecordMonitorOn(2, (int)hz, bits);
        }

        protected override void CloseFiles()
        {
            left.Close();
            right.Close();
        }

        protected override void RecorderWaveInDataFunc(byte[] data, int length, ref CallBackParam p)
        {
            vuMeterLeft.Level = p.left;
            vuMeterRight.Level = p.right;
            byte[] leftData = new byte[length / 2], rightData = new byte[length / 2];
            for (int i = 0, k = 0; i + 2 * frame <= length; i += 2 * frame, k += frame)
            {
                Array.Copy(data, i, leftData, k, frame);
                Array.Copy(data, i + frame, rightData, k, frame);
            }
            lock (writing)
            {
                if (!RECORD) return;
                left.Write(leftData, leftData.Length);
                right.Write(rightData, rightData.Length);
                channelBytes += leftData.Length;
            }
            timeLeft.SetValue = timeRight.SetValue = channelBytes * 10000000 / bytesPerSec;
        }
    }
}
