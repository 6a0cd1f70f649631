/*
 * Drives the dual mono and time shift forms through their own buttons while the recorder reads the
 * WAV named by QUAVINOR_WAVEIN, then checks the files left in the profile's save folder. xUnit
 * builds a new instance for each test, so each test gets its own profile and folder. Time shift
 * playback goes to the file named by QUAVINOR_WAVEOUT, and the tests compare its size over time
 * with the recording. Messages are pumped between clicks so the forms' timers and callbacks get to
 * run.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaviNor.Data;
using Xunit;

namespace QuaviNor.Tests
{
    public class ModeTests
    {
        private string folder;
        private Profile profile;

        public ModeTests()
        {
            profile = Helpers.NewProfile(out folder);
        }

        /// <summary>
        /// Single throws unless exactly one top-level button on the form has this text;
        /// PerformClick runs its handler as a user click would.
        /// </summary>
        private static void Click(Form form, string text)
        {
            form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// Takes one channel out of 16-bit stereo: frame i starts at byte 4*i and the channel adds
        /// 2*channel, so channel 1 of frame 3 copies bytes 14 and 15 to mono bytes 6 and 7.
        /// </summary>
        private static byte[] Channel(byte[] stereo, int channel, int frames)
        {
            byte[] mono = new byte[frames * 2];
            for (int i = 0; i < frames; i++) Array.Copy(stereo, 4 * i + 2 * channel, mono, 2 * i, 2);
            return mono;
        }

        [Fact]
        public void DualMonoRecordsTheLeftAndRightChannelsAsTwoMonoFiles()
        {
            // Ten seconds of input is enough that the 1.5 s recording never runs out.
            byte[] input = Helpers.SetInput(10);
            FormDualMono form = new FormDualMono(ref profile);
            form.Show();
            Click(form, "Rec");
            Helpers.Pump(1500);
            Click(form, "Stop");
            form.Close();
            string[] left = Directory.GetFiles(folder, "*_L.wav"), right = Directory.GetFiles(folder, "*_R.wav");
            ushort channels, bits; uint rate; ulong duration;
            byte[] leftData = Helpers.ReadAll(left.Single(), out channels, out rate, out bits, out duration);
            Assert.Equal(1, channels);
            byte[] rightData = Helpers.ReadAll(right.Single(), out channels, out rate, out bits, out duration);
            Assert.Equal(1, channels);
            Assert.Equal(leftData.Length, rightData.Length);
            // Mono 16-bit at 44100 Hz is 88200 bytes a second; the range allows for start and stop
            // delays around the 1.5 s pump.
            Assert.InRange(leftData.Length / 88200.0, 1.2, 2.0);
            // Each file must match the start of its channel of the input, so recording begins at
            // the input's first frame and the channels are not swapped.
            Assert.Equal(Channel(input, 0, leftData.Length / 2), leftData);
            Assert.Equal(Channel(input, 1, rightData.Length / 2), rightData);
        }

        [Fact]
        public void ModeButtonsSetModeOrExit()
        {
            FormDualMono dual = new FormDualMono(ref profile);
            dual.Show();
            // Time Shift leaves the exit flag false, while Exit on the time shift form sets it to
            // true.
            Click(dual, "Time Shift");
            Assert.Equal(FormMainMode.StartTimeShift, dual.Mode);
            Assert.False(dual.bExitMainAsWell);

            FormTimeShift shift = new FormTimeShift(ref profile);
            shift.Show();
            Click(shift, "Exit");
            Assert.True(shift.bExitMainAsWell);
        }

        /// <summary>Records with time shift; between Rec and Stop, act runs with the sink's path.</summary>
        private byte[] TimeShift(bool playback, Action<Form, string> act, out byte[] recorded)
        {
            Helpers.SetInput(10);
            string sink = Path.Combine(folder, "sink.pcm");
            // Written before the form is created.
            profile.WriteProfileBool("TimeShiftRecordPlayback", playback);
            Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", sink);
            try
            {
                FormTimeShift form = new FormTimeShift(ref profile);
                form.Show();
                Click(form, "Rec");
                act(form, sink);
                Click(form, "Stop");
                form.Close();
            }
            finally { Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", null); }
            recorded = Helpers.WavData(Directory.GetFiles(folder, "QuaviNor_*.wav").Single());
            // No sink file means nothing was sent to the output, which counts as zero bytes
            // played.
            return System.IO.File.Exists(sink) ? System.IO.File.ReadAllBytes(sink) : new byte[0];
        }

        private static long Length(string path) { return System.IO.File.Exists(path) ? new FileInfo(path).Length : 0; }

        [Fact]
        public void PausedPartIsPlayedLateAfterPlay()
        {
            long whenPaused = 0, beforePlay = 0;
            byte[] recorded;
            byte[] played = TimeShift(true, (form, sink) =>
            {
                Helpers.Pump(600);
                Click(form, "Pause");
                whenPaused = Length(sink);
                Helpers.Pump(1000);
                beforePlay = Length(sink);
                Click(form, "Play");
                Helpers.Pump(1500);
            }, out recorded);
            // Stereo 16-bit at 44100 Hz is 176400 bytes a second. While paused, the sink may grow
            // by at most 17640 bytes, a tenth of a second already in flight.
            Assert.InRange(beforePlay - whenPaused, 0, 17640);
            // About 0.6 + 1.0 + 1.5 = 3.1 s are recorded in all.
            Assert.InRange(recorded.Length / 176400.0, 2.8, 3.6);
            // After Play, at least one more second reaches the sink. Since the played bytes are a
            // prefix of the recording, the paused part was played late rather than skipped.
            Assert.InRange(played.Length, beforePlay + 176400, recorded.Length);
            Helpers.AssertPrefix(recorded, played);
        }

        [Fact]
        public void LiveDropsWhatWaited()
        {
            long whenLive = 0;
            byte[] recorded;
            byte[] played = TimeShift(true, (form, sink) =>
            {
                Helpers.Pump(500);
                Click(form, "Pause");
                Helpers.Pump(1500);
                whenLive = Length(sink);
                Click(form, "Live");
                Helpers.Pump(1000);
            }, out recorded);
            long afterLive = played.Length - whenLive;
            // After Live, the sink grows by no more than about the one second pumped.
            Assert.InRange(afterLive, 0, 176400 * 1.3);
            // The 1.5 s that waited during the pause never reaches the output.
            Assert.True(recorded.Length - played.Length > 176400, "the waiting part was played");
        }

        [Fact]
        public void WithoutRecordPlaybackNothingGoesToTheOutput()
        {
            byte[] recorded;
            byte[] played = TimeShift(false, (form, sink) => Helpers.Pump(1000), out recorded);
            Assert.Empty(played);
            Assert.InRange(recorded.Length / 176400.0, 0.8, 1.4);
        }
    }
}
