using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuaviNor.Data;
using QuaviNor.Win32;

namespace QuaviNor
{
    /// <summary>
    /// What the dual-mono and time-shift modes share: the way back to the other modes and Exit,
    /// their own recorder callbacks while shown, and the recording format and file names of
    /// Settings, as FormYAR.RecordStart uses them. Closing stops a recording first.
    /// </summary>
    public abstract class FormRecorderMode : Form
    {
        public bool bExitMainAsWell = false;
        public int Mode = FormMainMode.StartStandard;
        protected Profile profile;
        protected bool RECORD = false;
        /// <summary>Held while a buffer is written and while the files are closed.</summary>
        protected readonly object writing = new object();
        private CALLBACKPROC dgWaveInOpen;
        private CALLBACKBUFFER dgWaveInData;
        private CALLBACKPROC dgWaveInStop;

        protected FormRecorderMode(ref Profile profile, string mode, int otherMode, string otherText)
        {
            this.profile = profile;
            Text = string.Format("{0} - {1}", Application.ProductName, mode);
            ClientSize = new Size(360, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            AddButton("Audio Recorder", 12, 164, delegate { Mode = FormMainMode.StartStandard; Close(); });
            AddButton(otherText, 128, 164, delegate { Mode = otherMode; Close(); });
            AddButton("Exit", 244, 164, delegate { bExitMainAsWell = true; Close(); });
            dgWaveInOpen = new CALLBACKPROC(RecorderWaveInFunc);
            dgWaveInData = new CALLBACKBUFFER(RecorderWaveInDataFunc);
            dgWaveInStop = new CALLBACKPROC(RecorderWaveInFunc);
            Load += delegate
            {
                Recorder.RecorderWaveInOpenCallBack(dgWaveInOpen);
                Recorder.RecorderWaveInDataCallBack(dgWaveInData);
                Recorder.RecorderWaveInStopCallBack(dgWaveInStop);
            };
            FormClosing += delegate { ClickStop(); };
        }

        protected Button AddButton(string text, int x, int y, EventHandler click)
        {
            Button button = new Button { Text = text, Location = new Point(x, y), Size = new Size(104, 26), TabIndex = Controls.Count };
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        private void RecorderWaveInFunc(ref CallBackParam p)
        {
        }

        protected abstract void RecorderWaveInDataFunc(byte[] data, int length, ref CallBackParam p);

        /// <summary>Closes what ClickStop ends, while no buffer is being written.</summary>
        protected abstract void CloseFiles();

        protected void ClickStop()
        {
            lock (writing)
            {
                if (!RECORD) return;
                RECORD = false;
            }
            Recorder.RecorderRecordMonitorOff();
            lock (writing)
            {
                CloseFiles();
            }
        }

        /// <summary>
        /// The format chosen in Settings: the file extension, channels, rate, bits and the MP3 or
        /// WMA bitrate in kbps. MP3 and WMA are recorded at 44100 Hz, 16 bits.
        /// </summary>
        protected void RecordingFormat(out string extension, out ushort channels, out uint hz, out ushort bits, out uint kbps)
        {
            channels = 2; hz = 44100; bits = 16; kbps = 0;
            string option;
            switch ((Encode)profile.GetProfileInt("Encode", (int)Encode.WAV))
            {
                case Encode.WMA:
                    extension = ".wma";
                    option = profile.GetProfileString("sWMAFormat", "320 kbps, stereo");
                    break;
                case Encode.MP3:
                    extension = ".mp3";
                    option = profile.GetProfileString("sMP3Format", "320 kbps, stereo");
                    break;
                default:
                    extension = ".wav";
                    string[] wav = profile.GetProfileString("sWAVFormat", "44100 Hz, 16-bit, stereo").Split(',');
                    hz = uint.Parse(wav[0].TrimEnd(' ', 'H', 'z'));
                    bits = ushort.Parse(wav[1].TrimEnd(' ', '-', 'b', 'i', 't'));
                    channels = (ushort)(wav[2].Trim() == "mono" ? 1 : 2);
                    return;
            }
            string[] parts = option.Split(',');
            if (parts.Length >= 2)
            {
                kbps = uint.Parse(parts[0].TrimEnd(' ', 'k', 'b', 'p', 's'));
                channels = (ushort)(parts[1].Trim() == "mono" ? 1 : 2);
            }
        }

        /// <summary>
        /// A new file in the save folder named as FormYAR.RecordStart names its files, with mark after
        /// the time.
        /// </summary>
        protected string RecordingFileName(string mark, string extension)
        {
            DateTime dt = DateTime.Now;
            string name = string.Format("{0}_{1}{2:00}{3:00}_{4:00}{5:00}{6:00}_{7:000}{8}{9}",
                profile.GetProfileString("SettingsFileSaveFileNamePrefix", "QuaviNor"),
                dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond, mark, extension);
            return Path.Combine(profile.GetProfileString("dMyDoc", "C:"), name);
        }
    }
}
