using System;
using System.Drawing;
using System.Windows.Forms;
using QuaviNor.Data;
using QuaviNor.Win32;
using QuaviNor.Windows.Forms;

namespace QuaviNor
{
    /// <summary>
    /// Records the input to a file and, while TimeShiftRecordPlayback is set, plays every recorded
    /// buffer on the output device. Pause halts play-out while the recording goes on; Play
    /// resumes behind live; Live drops what waited and plays live again.
    /// </summary>
    public class FormTimeShift : FormRecorderMode
    {
        private FileWrite writer = new FileWrite();
        private WaveOutWrite output = new WaveOutWrite();
        private bool playback;
        private long written, bufferBytes, recordedBytes, bytesPerSec = 1;
        private yyVUMeter vuMeter = new yyVUMeter();
        private SevenSegment timeRecorded = new SevenSegment();
        private SevenSegment timeDelay = new SevenSegment();
        private Timer timerDelay = new Timer { Interval = 200 };

        public FormTimeShift(ref Profile profile) : base(ref profile, "Time Shift", FormMainMode.StartDualMono, "Dual Mono")
        {
            vuMeter.Location = new Point(12, 20);
            vuMeter.Size = new Size(vuMeter.ImageWidth, vuMeter.ImageHeight);
            vuMeter.TimerOn = true;
            Controls.Add(vuMeter);
            AddTime("Recorded", timeRecorded, 12);
            AddTime("Delay", timeDelay, 42);
            AddButton("Rec", 12, 80, delegate { ClickRec(); });
            AddButton("Stop", 128, 80, delegate { ClickStop(); });
            AddButton("Pause", 12, 112, delegate { if (RECORD && playback) output.Pause(); });
            AddButton("Play", 128, 112, delegate { if (RECORD && playback) output.Restart(); });
            AddButton("Live", 244, 112, delegate { ClickLive(); });
            timerDelay.Tick += delegate { timeDelay.SetValue = Delay(); };
            timerDelay.Start();
            FormClosed += delegate { timerDelay.Dispose(); };
        }

        private void AddTime(string name, SevenSegment time, int y)
        {
            Controls.Add(new Label { Text = name, Location = new Point(150, y + 4), Size = new Size(90, 20) });
            time.Location = new Point(244, y);
            time.Size = new Size(102, 23);
            time.BackColor = Color.Navy;
            time.ForeColor = Color.MistyRose;
            Controls.Add(time);
        }

        /// <summary>How far play-out is behind live, in 100-ns units.</summary>
        private long Delay()
        {
            lock (writing)
            {
                if (!RECORD || !playback) return 0;
                long waiting = written - output.GetBufferCounter();
                return Math.Max(0, waiting) * bufferBytes * 10000000 / bytesPerSec;
            }
        }

        private void ClickRec()
        {
            if (RECORD) return;
            string extension;
            ushort channels, bits;
            uint hz, kbps;
            RecordingFormat(out extension, out channels, out hz, out bits, out kbps);
            writer.Open(RecordingFileName("", extension), channels, hz, bits, kbps);
            bytesPerSec = hz * channels * (bits / 8);
            recordedBytes = written = 0;
            playback = profile.GetProfileBool("TimeShiftRecordPlayback", true);
            if (playback)
            {
                WAVEFORMATEX wfx = new WAVEFORMATEX { wFormatTag = 1, nChannels = channels, nSamplesPerSec = hz, wBitsPerSample = bits, nBlockAlign = (ushort)(channels * (bits / 8)), nAvgBytesPerSec = (uint)bytesPerSec };
                output.Open((uint)profile.GetProfileInt("waveOutDeviceId", 0), ref wfx);
                output.SetBufferCounter(0);
            }
            RECORD = true;
            Recorder.RecorderRecordMonitorOn(channels, (int)hz, bits);
        }

        private void ClickLive()
        {
            lock (writing)
            {
                if (!RECORD || !playback) return;
                output.GoLive();
                output.SetBufferCounter(written);
            }
        }

        protected override void CloseFiles()
        {
            writer.Close();
            if (playback) output.Close();
        }

        protected override void RecorderWaveInDataFunc(byte[] data, int length, ref CallBackParam p)
        {
            vuMeter.Level = Math.Max(p.left, p.right);
            lock (writing)
            {
                if (!RECORD) return;
                writer.Write(data, length);
                recordedBytes += length;
                if (playback)
                {
                    output.Write(data, length);
                    written++;
                    bufferBytes = length;
                }
            }
            timeRecorded.SetValue = recordedBytes * 10000000 / bytesPerSec;
        }
    }
}
