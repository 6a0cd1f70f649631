/*
 * Drives the main window FormYAR through its private click and event handlers, called by
 * reflection, against a per-test profile and folder and the input set by Helpers.SetInput. Each
 * test may set profile entries before Open to pick a feature, then records or plays, reads back
 * the files or the QUAVINOR_WAVEOUT sink, and closes the window with a forced collection. xUnit
 * builds a new instance for each test, so folder, profile and input are fresh every time.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaviNor.Data;
using Xunit;

namespace QuaviNor.Tests
{
    public class FormYARTests
    {
        private string folder;
        private Profile profile;
        /// <summary>
        /// input holds what the recorder will read, so recordings can be compared byte for byte
        /// with its start.
        /// </summary>
        private byte[] input = Helpers.SetInput(10);

        public FormYARTests()
        {
            // The profile is made here and changed by tests before Open, so the window starts with
            // those settings.
            profile = Helpers.NewProfile(out folder);
        }

        /// <summary>Opens the main window as Start does and waits until it is shown.</summary>
        private FormYAR Open()
        {
            // A uniquely named main profile keeps tests from sharing the window's other stored
            // state.
            Profile main = new Profile("TestMain" + Guid.NewGuid().ToString("N"), 1, 0);
            FormYAR form = new FormYAR(ref profile, ref main);
            Assert.True(Helpers.Pump(5000, () => form.Visible), "the main window did not show");
            return form;
        }

        private static bool Flag(FormYAR form, string name) { return (bool)Helpers.Field(form, name); }

        private static void Click(FormYAR form, string handler) { Helpers.Call(form, handler, form, EventArgs.Empty); }

        private static void Record(FormYAR form, int milliseconds)
        {
            // Click_Rec must set RECORD at once; messages are then pumped for the given time and
            // Stop waits for the recording to end.
            Click(form, "Click_Rec");
            Assert.True(Flag(form, "RECORD"));
            Helpers.Pump(milliseconds);
            Stop(form);
        }

        private static void Stop(FormYAR form)
        {
            Click(form, "Click_Stop");
            // The stop runs on a thread of its own; clearing the peak is its last step.
            Label peak = (Label)Helpers.Field(form, "labelPeak");
            Assert.True(Helpers.Pump(3000, () => !Flag(form, "RECORD") && peak.Text == ""), "recording did not stop");
        }

        private static void Close(FormYAR form)
        {
            form.Close();
            form.Dispose();
            // libgdiplus can free a font twice when the finalizer thread drops an old window's
            // fonts while the next window makes its own, so they are dropped here.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Paths are sorted so that, with split tracks, files[0] is taken as the first part.
        /// </summary>
        private string[] Recordings(string pattern) { return Directory.GetFiles(folder, pattern).OrderBy(f => f).ToArray(); }

        [Fact]
        public void RecordStopReopensTheRecordingAndPlayPlaysIt()
        {
            string sink = Path.Combine(folder, "sink.pcm");
            FormYAR form = Open();
            Record(form, 1200);
            string recording = Recordings("QuaviNor_*.wav").Single();
            byte[] data = Helpers.WavData(recording);
            Helpers.AssertPrefix(input, data);
            // After the stop the recording stays open, so Play needs no file to be opened first.
            Assert.True(Flag(form, "OPEN"));

            Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", sink);
            try
            {
                Click(form, "Click_Play");
                Assert.True(Flag(form, "PLAY"));
                Assert.True(Helpers.Pump(6000, () => !Flag(form, "PLAY")), "playback did not end");
            }
            finally { Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", null); }
            // The played bytes must equal the recorded WAV data exactly.
            Assert.Equal(data, System.IO.File.ReadAllBytes(sink));

            string saved = Path.Combine(folder, "kept.wav");
            // The handler takes a dialog holding the target name as sender; saving moves the
            // recording, so its old file is gone and kept.wav holds the same data.
            Helpers.Call(form, "saveFileDialog1_FileOk", new SaveFileDialog { FileName = saved }, new System.ComponentModel.CancelEventArgs());
            Assert.False(System.IO.File.Exists(recording));
            Assert.Equal(data, Helpers.WavData(saved));

            // Saved onto itself, a recording is kept; a save that fails says so.
            Record(form, 600);
            recording = Recordings("QuaviNor_*.wav").Single();
            data = Helpers.WavData(recording);
            // Saving a recording onto its own path must neither delete nor empty it.
            Helpers.Call(form, "saveFileDialog1_FileOk", new SaveFileDialog { FileName = recording }, new System.ComponentModel.CancelEventArgs());
            Assert.Equal(data, Helpers.WavData(recording));
            Record(form, 600);
            // The take saved onto itself is still there, so the new take is the other QuaviNor_
            // file.
            string second = Recordings("QuaviNor_*.wav").Single(f => f != recording);
            using (Helpers.MessageBoxes boxes = new Helpers.MessageBoxes())
            {
                // A folder that does not exist makes the save fail; one message box reports it and
                // the recording is left in place.
                Helpers.Call(form, "saveFileDialog1_FileOk", new SaveFileDialog { FileName = Path.Combine(folder, "none", "x.wav") }, new System.ComponentModel.CancelEventArgs());
                Assert.Equal(1, boxes.Count);
            }
            Assert.True(System.IO.File.Exists(second));
            Close(form);
        }

        [Fact]
        public void FreshProfileRecordsIntoTheDefaultFolderThatExists()
        {
            // The product name FormYAR reads from its own assembly (the test runner has none).
            string defaultFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "QuaviNor Audio Recorder");
            Directory.CreateDirectory(defaultFolder);
            string prefix = "Fresh" + Guid.NewGuid().ToString("N");
            profile = new Profile(prefix, 1, 2);
            // A unique file prefix lets the test find its own take among other files in the shared
            // default folder.
            profile.WriteProfileString("SettingsFileSaveFileNamePrefix", prefix);
            FormYAR form = Open();
            Record(form, 1000);
            Assert.NotEmpty(Helpers.WavData(Directory.GetFiles(defaultFolder, prefix + "_*.wav").Single()));
            Close(form);
        }

        /// <summary>
        /// Loads Settings and makes a change in it on a thread of its own, its events joined as
        /// FormYAR.StartSettings joins them.
        /// </summary>
        private void InSettings(FormYAR form, Action<Settings> change)
        {
            // Settings runs on its own STA thread, as Windows Forms needs; the test thread keeps
            // pumping messages for up to 5 s while it waits.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                Settings settings = new Settings(ref profile);
                // Only the two VOX events are wired, each forwarded to the form's own handler.
                settings.VOXSelectChanged += (sender, e) => Helpers.Call(form, "settingsPage_VOXSelectChanged", sender, e);
                settings.VOXLevelChanged += (sender, e) => Helpers.Call(form, "settingsPage_VOXLevelChanged", sender, e);
                Helpers.Call(settings, "Settings_Load", settings, EventArgs.Empty);
                change(settings);
                settings.Dispose();
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            Assert.True(Helpers.Pump(5000, () => !thread.IsAlive), "Settings did not finish");
        }

        [Fact]
        public void VoxSwitchedOnInSettingsThenRecordAndSettingsAgainKeepTheProgramRunning()
        {
            FormYAR form = Open();
            // VOX is switched on at level 10 before recording; the take must still hold data, and
            // a second visit then moves the level to 20.
            InSettings(form, settings =>
            {
                ((CheckBox)Helpers.Field(settings, "checkBoxVOX")).Checked = true;
                ((NumericUpDown)Helpers.Field(settings, "numericUpDownVOXLevel")).Value = 10;
            });
            Record(form, 1000);
            Assert.NotEmpty(Helpers.WavData(Recordings("QuaviNor_*.wav").Single()));
            InSettings(form, settings => ((NumericUpDown)Helpers.Field(settings, "numericUpDownVOXLevel")).Value = 20);
            // The second visit's level must reach the VOX label, its text and the VOX slider, and
            // the window must still be working.
            Assert.True(((Label)Helpers.Field(form, "labelVOX")).Visible);
            Assert.Equal("20", ((Label)Helpers.Field(form, "labelVOX")).Text);
            Assert.Equal(20, ((QuaviNor.Windows.Forms.yySlider)Helpers.Field(form, "sliderVOX")).Position);
            Close(form);
        }

        [Fact]
        public void RecordsInTheFormatChosenInSettings()
        {
            // MP3 at 128 kbps mono: the read-back must give one channel, 44100 Hz and 1 to 2.5 s
            // for a 1.5 s take.
            profile.WriteProfileInt("Encode", (int)QuaviNor.Win32.Encode.MP3);
            profile.WriteProfileString("sMP3Format", "128 kbps, mono");
            FormYAR form = Open();
            Record(form, 1500);
            ushort channels, bits; uint rate; ulong duration;
            Helpers.ReadAll(Recordings("QuaviNor_*.mp3").Single(), out channels, out rate, out bits, out duration);
            Assert.Equal(1, channels);
            Assert.Equal(44100u, rate);
            Assert.InRange(duration / 1e7, 1.0, 2.5);
            Close(form);
        }

        [Fact]
        public void VoxBelowTheLevelWritesNothing()
        {
            // The test input stays below VOX level 95, so nothing is written and the WAV's data
            // part is empty.
            profile.WriteProfileBool("SettingsPreferenceVOX", true);
            profile.WriteProfileInt("SettingsPreferenceNumericUpDownVOXLevel", 95);
            FormYAR form = Open();
            Record(form, 1000);
            Assert.Empty(Helpers.WavData(Recordings("QuaviNor_*.wav").Single()));
            Close(form);
        }

        [Fact]
        public void TimedTrackSplitLeavesTwoFilesThatTogetherHoldTheInput()
        {
            // The split time is stored as the string "1"; 1.8 s of recording gives two files, the
            // first of 1.0 to 1.3 s, and both joined must follow the input without a gap.
            profile.WriteProfileBool("SettingsPreferenceTimedTrackSplit", true);
            profile.WriteProfileString("SettingsPreferenceTimedTrackSplitTime", "1");
            FormYAR form = Open();
            Record(form, 1800);
            string[] files = Recordings("QuaviNor_*.wav");
            Assert.Equal(2, files.Length);
            byte[] first = Helpers.WavData(files[0]);
            Assert.InRange(first.Length / 176400.0, 1.0, 1.3);
            Helpers.AssertPrefix(input, first.Concat(Helpers.WavData(files[1])).ToArray());
            Close(form);
        }

        [Fact]
        public void TimedStopEndsTheRecordingByItself()
        {
            profile.WriteProfileBool("SettingsPreferenceCheckBoxTimedStop", true);
            profile.WriteProfileInt("SettingsPreferenceNumericUpDownTimedStopss", 1);
            FormYAR form = Open();
            // Only Click_Rec is sent; RECORD must clear by itself within 4 s and the file hold
            // about one second.
            Click(form, "Click_Rec");
            Assert.True(Helpers.Pump(4000, () => !Flag(form, "RECORD")), "timed stop did not stop");
            Assert.InRange(Helpers.WavData(Recordings("QuaviNor_*.wav").Single()).Length / 176400.0, 1.0, 1.3);
            Close(form);
        }

        [Fact]
        public void SingleInputChannelRefusesAMonoFormat()
        {
            // With input channel 1 set, a mono WAV format is refused with one message box and
            // recording does not start.
            profile.WriteProfileInt("waveInDeviceInputChannel", 1);
            profile.WriteProfileString("sWAVFormat", "44100 Hz, 16-bit, mono");
            FormYAR form = Open();
            using (Helpers.MessageBoxes boxes = new Helpers.MessageBoxes())
            {
                Click(form, "Click_Rec");
                Assert.Equal(1, boxes.Count);
            }
            Assert.False(Flag(form, "RECORD"));
            Close(form);
        }

        /// <summary>Plays a file of Pcm(seconds) opened by drag-drop; returns what reached the sink.</summary>
        private byte[] DropAndPlay(double seconds, Action<FormYAR> whilePlaying, out byte[] pcm)
        {
            pcm = Helpers.Pcm(seconds);
            // WriteWav returns the path of the file it wrote, which the drop then carries.
            string song = Helpers.WriteWav(Path.Combine(folder, "song.wav"), pcm);
            string sink = Path.Combine(folder, "sink.pcm");
            FormYAR form = Open();
            Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", sink);
            try
            {
                DataObject drop = new DataObject(DataFormats.FileDrop, new[] { song });
                // The drop is simulated with a FileDrop data object holding the song's path; it
                // must both open the file and start playing it.
                Helpers.Call(form, "FormYAR_DragDrop", form, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
                Assert.True(Flag(form, "OPEN") && Flag(form, "PLAY"));
                whilePlaying(form);
                // whilePlaying may already have let the file end, so Stop is sent only while
                // playback is still going.
                if (Flag(form, "PLAY")) Click(form, "Click_Stop");
                Assert.True(Helpers.Pump(6000, () => !Flag(form, "PLAY")), "playback did not end");
            }
            finally { Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", null); }
            // Closing the file after playback must clear OPEN.
            Click(form, "Click_FileClose");
            Assert.False(Flag(form, "OPEN"));
            Close(form);
            return System.IO.File.ReadAllBytes(sink);
        }

        [Fact]
        public void DragDropOpensAndPlaysTheFile()
        {
            byte[] pcm;
            // 0.8 s plays out within the 2 s wait, so the sink must equal the PCM exactly.
            byte[] played = DropAndPlay(0.8, form => Helpers.Pump(2000, () => !Flag(form, "PLAY")), out pcm);
            Assert.Equal(pcm, played);
        }

        [Fact]
        public void LoopPlayStartsAgainAtTheEnd()
        {
            profile.WriteProfileBool("SettingsPreferenceLoopPlay", true);
            byte[] pcm;
            // In 1.3 s a looped 0.5 s file plays more than twice, and the first two plays must be
            // whole copies in order.
            byte[] played = DropAndPlay(0.5, form => Helpers.Pump(1300), out pcm);
            Assert.True(played.Length > 2 * pcm.Length, "played only " + played.Length);
            Helpers.AssertPrefix(played, pcm.Concat(pcm).ToArray());
        }

        [Fact]
        public void SeekWithTheSliderPlaysOnFromThere()
        {
            byte[] pcm;
            byte[] played = DropAndPlay(2, form =>
            {
                Helpers.Pump(300);
                QuaviNor.Windows.Forms.yySlider slider = (QuaviNor.Windows.Forms.yySlider)Helpers.Field(form, "slider1");
                // Grab, set and release mimic a drag; the position is in 100-ns units, so 15000000
                // is 1.5 s.
                Helpers.Call(form, "slider1_PositionGrabbed", slider, EventArgs.Empty);
                slider.Position = 15000000;
                Helpers.Call(form, "slider1_PositionReleased", slider, EventArgs.Empty);
                Assert.True(Helpers.Pump(3000, () => !Flag(form, "PLAY")), "playback did not end");
            }, out pcm);
            // tail is the PCM from 1.5 s on (15 × 17640 bytes at 176400 bytes a second); 0.1 to
            // 0.8 s may have played before the seek after the 300 ms wait, and the sink must end
            // with exactly tail.
            byte[] tail = pcm.Skip(15 * 17640).ToArray();
            Assert.InRange(played.Length - tail.Length, 17640, 8 * 17640);
            Assert.Equal(tail, played.Skip(played.Length - tail.Length).ToArray());
        }

        [Fact]
        public void PausedRecordingWritesNothingUntilResumed()
        {
            // 500 ms recorded, 1000 ms paused, 500 ms more: about one second in the file shows the
            // pause wrote nothing.
            FormYAR form = Open();
            Click(form, "Click_Rec");
            Helpers.Pump(500);
            Click(form, "Click_Pause");
            Helpers.Pump(1000);
            Click(form, "Click_Pause");
            Helpers.Pump(500);
            Stop(form);
            Assert.InRange(Helpers.WavData(Recordings("QuaviNor_*.wav").Single()).Length / 176400.0, 0.8, 1.4);
            Close(form);
        }

        [Fact]
        public void AutoStartRecordsOnceTheWindowIsUp()
        {
            // With auto start set, RECORD must turn on within 2 s of the window showing, with no
            // click.
            profile.WriteProfileBool("SettingsPreferenceCheckBoxAutoStart", true);
            FormYAR form = Open();
            Assert.True(Helpers.Pump(2000, () => Flag(form, "RECORD")));
            Stop(form);
            Close(form);
        }

        [Fact]
        public void VoxSliderAndSettingsLevelStayInStep()
        {
            profile.WriteProfileBool("SettingsPreferenceVOX", true);
            FormYAR form = Open();
            // Settings is loaded on the test thread and put into the form's private settingsPage
            // field, so the slider handler below has a Settings to update.
            Settings settings = new Settings(ref profile);
            Helpers.Call(settings, "Settings_Load", settings, EventArgs.Empty);
            // Joined as FormYAR.StartSettings joins them.
            typeof(FormYAR).GetField("settingsPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(form, settings);
            settings.VOXLevelChanged += (sender, e) => Helpers.Call(form, "settingsPage_VOXLevelChanged", sender, e);
            QuaviNor.Windows.Forms.yySlider slider = (QuaviNor.Windows.Forms.yySlider)Helpers.Field(form, "sliderVOX");
            NumericUpDown level = (NumericUpDown)Helpers.Field(settings, "numericUpDownVOXLevel");

            // A slider change must reach both the level box in Settings and the stored profile
            // value.
            slider.Position = 40;
            Helpers.Call(form, "sliderVOX_PositionChanged", slider, EventArgs.Empty);
            Assert.Equal(40m, level.Value);
            Assert.Equal(40, profile.GetProfileInt("SettingsPreferenceNumericUpDownVOXLevel", 0));

            // Setting the box raises VOXLevelChanged, which moves the slider and the label the
            // other way.
            level.Value = 70;
            Assert.Equal(70, slider.Position);
            Assert.Equal("70", ((Label)Helpers.Field(form, "labelVOX")).Text);
            Close(form);
        }
    }
}
