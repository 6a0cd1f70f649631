/*
 * Drives FormYARCommandLine with command lines stored in a test profile under sCommandLine and
 * checks the files, sink output and processes that RECORD, PLAY and PROCESS leave behind. Playback
 * goes to a file named by QUAVINOR_WAVEOUT for the duration of a play. Recorded lengths are
 * divided by 176400 to get seconds, as the LENGTH=2 range shows. StartTests instead launches
 * ElleTix.exe under mono beside the licence server fixture and reads the profile file it writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QuaviNor.Data;
using Xunit;

namespace QuaviNor.Tests
{
    public class CommandLineTests
    {
        /// <summary>Runs one command line as Start hands it to FormYARCommandLine.</summary>
        private static FormYARCommandLine Run(Profile profile, string commandLine, int milliseconds)
        {
            // Start's hand-off is mimicked by placing the command line in the profile before the
            // form is built.
            profile.WriteProfileString("sCommandLine", commandLine);
            FormYARCommandLine form = new FormYARCommandLine(ref profile);
            // A command that closes the form at once ends Show, as Start's catch ends Application.Run.
            try { form.Show(); }
            catch (ObjectDisposedException) { }
            // Either a disposed or a hidden form counts as closed; the test fails if neither
            // happens within the given milliseconds.
            Assert.True(Helpers.Pump(milliseconds, () => form.IsDisposed || !form.Visible), "the form did not close");
            form.Dispose();
            // The form is returned after Dispose so callers can still read its private fields, as
            // Play does with PLAY and OPEN.
            return form;
        }

        /// <summary>Plays a WAV of pcm with a PLAY command line; returns what reached the sink.</summary>
        private static byte[] Play(byte[] pcm, string more)
        {
            string folder;
            Profile profile = Helpers.NewProfile(out folder);
            Helpers.WriteWav(Path.Combine(folder, "song.wav"), pcm);
            string sink = Path.Combine(folder, "sink.pcm");
            // The sink file is cleared in finally so a failed assert does not leave the variable
            // set for later tests.
            Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", sink);
            try
            {
                // 6000 ms leaves room for the whole play, including the repeats a LENGTH asks for.
                FormYARCommandLine form = Run(profile, "PLAY =;FILE=song.wav;FOLDER=" + folder + more, 6000);
                // Closing ends the playback for good: no replay was started and the file is closed.
                Assert.False((bool)Helpers.Field(form, "PLAY") || (bool)Helpers.Field(form, "OPEN"), "playback restarted while closing");
            }
            finally { Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", null); }
            return System.IO.File.ReadAllBytes(sink);
        }

        [Fact]
        public void RecordWritesAWavOfLengthFromTheInput()
        {
            string folder;
            Profile profile = Helpers.NewProfile(out folder);
            byte[] input = Helpers.SetInput(10);
            // LENGTH=2 asks for two seconds; the range 1.9 to 3.3 s allows for time spent starting
            // and stopping.
            Run(profile, "RECORD =;FILE=take;FOLDER=" + folder + ";LENGTH=2;FORMAT=WAV", 6000);
            byte[] data = Helpers.WavData(Path.Combine(folder, "take.wav"));
            Assert.InRange(data.Length / 176400.0, 1.9, 3.3);
            // The recorded data must match the start of the input exactly, so nothing was dropped
            // or reordered at the beginning.
            Helpers.AssertPrefix(input, data);

            // Without LENGTH, the timed stop of the settings ends the recording and the run.
            profile.WriteProfileBool("SettingsPreferenceCheckBoxTimedStop", true);
            // A timed stop of 1 gives about one second (0.9 to 1.3 s), which shows the value
            // counts seconds.
            profile.WriteProfileInt("SettingsPreferenceNumericUpDownTimedStopss", 1);
            Run(profile, "RECORD =;FILE=timed;FOLDER=" + folder, 5000);
            Assert.InRange(Helpers.WavData(Path.Combine(folder, "timed.wav")).Length / 176400.0, 0.9, 1.3);
        }

        [Fact]
        public void RecordWithoutFolderLeavesEachTakeInTheDefaultFolder()
        {
            // The expected folder is the personal folder joined with the running application's
            // ProductName.
            string defaultFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), System.Windows.Forms.Application.ProductName);
            Helpers.SetInput(10);
            string name = "take" + Guid.NewGuid().ToString("N");
            for (int i = 0; i < 2; i++)
                Run(new Profile("Fresh" + Guid.NewGuid().ToString("N"), 1, 1), "RECORD =;FILE=" + name + i + ";LENGTH=1", 5000);
            for (int i = 0; i < 2; i++)
                Assert.NotEmpty(Helpers.WavData(Path.Combine(defaultFolder, name + i + ".wav")));
        }

        [Fact]
        public void PlayPlaysTheFileIntoTheSinkAndCloses()
        {
            byte[] pcm = Helpers.Pcm(1);
            // With no LENGTH the file plays once, so the sink must hold exactly its PCM bytes.
            Assert.Equal(pcm, Play(pcm, ""));
        }

        [Fact]
        public void PlayWithLengthRepeatsTheFileUntilTheTimeIsUp()
        {
            byte[] pcm = Helpers.Pcm(0.5);
            byte[] played = Play(pcm, ";LENGTH=2");
            // LENGTH=2 over a 0.5 s file asks for about four plays; 3.5 to 7 times the file's
            // length allows for timing, and the first three copies must be whole and in order.
            Assert.InRange(played.Length / (double)pcm.Length, 3.5, 7);
            Helpers.AssertPrefix(played, pcm.Concat(pcm).Concat(pcm).ToArray());
        }

        [Fact]
        public void CancelAllStopsTheRecordingAndCloses()
        {
            string folder;
            Profile profile = Helpers.NewProfile(out folder);
            Helpers.SetInput(10);
            profile.WriteProfileString("sCommandLine", "RECORD =;FILE=long;FOLDER=" + folder);
            FormYARCommandLine form = new FormYARCommandLine(ref profile);
            form.Show();
            Helpers.Pump(1000);
            // After a second of recording the cancel handler is called directly, as a click on the
            // button would.
            Helpers.Call(form, "buttonCancelAll_Click", form, EventArgs.Empty);
            Assert.True(form.IsDisposed || !form.Visible);
            // About one second of audio shows the recording stopped at the cancel and its file was
            // still written.
            Assert.InRange(Helpers.WavData(Path.Combine(folder, "long.wav")).Length / 176400.0, 0.8, 1.4);
        }

        [Fact]
        public void ProcessStartsAndKillsAProcess()
        {
            string folder;
            Profile profile = Helpers.NewProfile(out folder);
            // START runs the program Helpers.Sleeper gives for the name quavinorstarted with 300
            // as its argument; the form itself must close within 3 s while that program keeps
            // running.
            Run(profile, "PROCESS =;START=" + Helpers.Sleeper("quavinorstarted") + ";ARGUMENTS=300", 3000);
            Assert.True(Helpers.Pump(3000, () => Process.GetProcessesByName("quavinorstarted").Length > 0));
            // KILL names the executable with its .exe, while the check below looks processes up by
            // the bare name.
            Run(profile, "PROCESS =;KILL=quavinorstarted.exe", 5000);
            Assert.True(Helpers.Pump(3000, () => Process.GetProcessesByName("quavinorstarted").Length == 0));
            // A program that is not there, or no START at all, starts nothing and closes with no error.
            Exception thrown = null;
            // Errors raised on the UI thread go to Application.ThreadException rather than to the
            // test, so they are caught here and asserted absent afterwards.
            System.Threading.ThreadExceptionEventHandler error = (sender, e) => thrown = e.Exception;
            System.Windows.Forms.Application.ThreadException += error;
            try
            {
                Run(profile, "PROCESS =;START=" + Path.Combine(folder, "missing"), 3000);
                Run(profile, "PROCESS =;FOLDER=" + folder, 3000);
            }
            finally { System.Windows.Forms.Application.ThreadException -= error; }
            Assert.Null(thrown);
        }
    }

    public class StartTests : IClassFixture<LicenceServerFixture>
    {
        [Fact]
        public void TrialCallsLeaveNoTrialIdAndMarkTheTrialExpired()
        {
            string home = Helpers.TempFolder();
            string exe = Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "ElleTix.exe");
            // HOME and XDG_CONFIG_HOME point at a fresh folder, so the program finds no earlier
            // profile and writes its ini where the test reads it.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            Process program = Process.Start(start);
            try
            {
                Profile main = new Profile("QuaviNorAudioRecorder", 1, 0);
                string path = Path.Combine(home, "QuaviNorAudioRecorder", "QuaviNorAudioRecorder.1.0.ini");
                // Up to 20 s is allowed for the program to reach the trial check and store its
                // answer.
                Assert.True(Helpers.Pump(20000, () => System.IO.File.Exists(path) && System.IO.File.ReadAllText(path).Contains("t3=")), "no trial check stored");
                string stored = System.IO.File.ReadAllText(path);
                Assert.Contains("t3=t3", stored);
                Assert.DoesNotContain("trialid=", stored);
                Assert.False(program.HasExited, "the trial dialog should still be open");
            }
            finally
            {
                // The program is killed in finally so a failed assert does not leave it running.
                program.Kill();
                program.WaitForExit();
            }
        }
    }
}
