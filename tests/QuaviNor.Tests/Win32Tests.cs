/*
 * Exercises the native file, output, shared-count and process-kill wrappers directly. WAV and
 * compressed files are written with FileWrite and read back through FileRead. WaveOutWrite plays
 * into the file named by QUAVINOR_WAVEOUT, so its queue and counter can be measured by file size.
 * The module usage count is checked across a second process, and ProcessKill is checked by id and
 * by name on separate sleep copies and on copies of the dual mono program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using QuaviNor.Win32;
using Xunit;

namespace QuaviNor.Tests
{
    public class FileReadWriteTests
    {
        [Fact]
        public void WavWrittenReadsBackWithSamePcmFormatAndDuration()
        {
            byte[] pcm = Helpers.Pcm(1.5);
            string path = Helpers.WriteWav(Path.Combine(Helpers.TempFolder(), "a.wav"), pcm);
            ushort channels, bits; uint rate; ulong duration;
            byte[] back = Helpers.ReadAll(path, out channels, out rate, out bits, out duration);
            Assert.Equal(2, channels);
            Assert.Equal(44100u, rate);
            Assert.Equal(16, bits);
            Assert.Equal(15000000ul, duration);
            // WAV must give back the same bytes.
            Assert.Equal(pcm, back);
        }

        [Theory]
        [InlineData(".mp3", 128u)]
        [InlineData(".wma", 0u)]
        [InlineData(".wma", 64u)]
        public void CompressedWrittenReadsBackWithChannelsRateAndDuration(string extension, uint kbps)
        {
            string path = Path.Combine(Helpers.TempFolder(), "a" + extension);
            FileWrite writer = new FileWrite();
            writer.Open(path, 2, 44100, 16, kbps);
            byte[] pcm = Helpers.Pcm(2);
            writer.Write(pcm, pcm.Length);
            writer.Close();
            ushort channels, bits; uint rate; ulong duration;
            byte[] back = Helpers.ReadAll(path, out channels, out rate, out bits, out duration);
            Assert.Equal(2, channels);
            Assert.Equal(44100u, rate);
            // A compressed file is checked only on channels, rate and a length range of 1.9 to
            // 2.15 s, not on exact bytes.
            Assert.InRange(duration / 1e7, 1.9, 2.15);
            Assert.InRange(back.Length / 176400.0, 1.9, 2.15);
        }

        [Fact]
        public void WriteBeforeOpenIsDropped()
        {
            string path = Path.Combine(Helpers.TempFolder(), "b.wav");
            FileWrite writer = new FileWrite();
            // This writer is never opened: the call must not throw, and its second of audio must
            // not show up in the file written next.
            writer.Write(Helpers.Pcm(1), 176400);
            byte[] pcm = Helpers.Pcm(0.25);
            Helpers.WriteWav(path, pcm);
            ushort channels, bits; uint rate; ulong duration;
            Assert.Equal(pcm, Helpers.ReadAll(path, out channels, out rate, out bits, out duration));
        }
    }

    public class WaveOutWriteTests
    {
        [Fact]
        public void PauseKeepsBuffersRestartPlaysThemGoLiveDropsThem()
        {
            string sink = Path.Combine(Helpers.TempFolder(), "sink.pcm");
            Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", sink);
            try
            {
                // 2 channels of 2 bytes make nBlockAlign 4, and 44100 frames of 4 bytes make
                // 176400 bytes a second.
                WAVEFORMATEX wfx = new WAVEFORMATEX { wFormatTag = 1, nChannels = 2, nSamplesPerSec = 44100, wBitsPerSample = 16, nBlockAlign = 4, nAvgBytesPerSec = 176400 };
                WaveOutWrite output = new WaveOutWrite();
                output.Open(0, ref wfx);
                // 17640 bytes is a tenth of a second.
                byte[] buffer = new byte[17640];
                // Pausing before the first write makes the buffers queue instead of play.
                output.Pause();
                for (int i = 0; i < 3; i++) output.Write(buffer, buffer.Length);
                Thread.Sleep(500);
                // After 500 ms nothing has played: the sink is not even created and the counter
                // stays at 0.
                Assert.False(System.IO.File.Exists(sink));
                Assert.Equal(0, output.GetBufferCounter());
                output.Restart();
                Thread.Sleep(600);
                // Restart plays the three held buffers, 3 × 17640 = 52920 bytes.
                Assert.Equal(3, output.GetBufferCounter());
                Assert.Equal(3 * 17640, new FileInfo(sink).Length);

                output.Pause();
                for (int i = 0; i < 3; i++) output.Write(buffer, buffer.Length);
                // GoLive discards the three buffers queued during the second pause, so only the
                // buffer written after it plays.
                output.GoLive();
                output.Write(buffer, buffer.Length);
                Thread.Sleep(400);
                // The counter goes from 3 to 4, and the sink from 52920 to 70560 bytes.
                Assert.Equal(4, output.GetBufferCounter());
                Assert.Equal(4 * 17640, new FileInfo(sink).Length);
                // The counter can be set to any value and is read back as set.
                output.SetBufferCounter(10);
                Assert.Equal(10, output.GetBufferCounter());
                output.Close();
            }
            finally
            {
                Environment.SetEnvironmentVariable("QUAVINOR_WAVEOUT", null);
            }
        }
    }

    public class ProcessTests
    {
        [Fact]
        public void SharedCountsASecondRunningCopy()
        {
            // Each GetModuleUsage here is paired with a ReleaseModuleUsage, so the test's own
            // reads leave the count unchanged.
            int alone = Shared.GetModuleUsage();
            Shared.ReleaseModuleUsage();
            string win32 = typeof(Shared).Assembly.Location;
            // The second process takes a use and holds it for 20 s without releasing it.
            Process other = Process.Start(new ProcessStartInfo("csharp", "-r:" + win32 + " -e \"QuaviNor.Win32.Shared.GetModuleUsage(); System.Threading.Thread.Sleep(20000);\"") { UseShellExecute = false });
            try
            {
                int seen = alone;
                // Polls every 100 ms, for up to about ten seconds, until the count changes.
                for (int i = 0; i < 100 && seen == alone; i++)
                {
                    Thread.Sleep(100);
                    seen = Shared.GetModuleUsage();
                    Shared.ReleaseModuleUsage();
                }
                Assert.Equal(alone + 1, seen);
                other.Kill();
                other.WaitForExit();
                // Once the other process is killed, its unreleased use is no longer counted.
                Assert.Equal(alone, Shared.GetModuleUsage());
                Shared.ReleaseModuleUsage();
            }
            finally
            {
                if (!other.HasExited) other.Kill();
            }
        }

        [Fact]
        public void ProcessKillEndsAProcessByNameAndById()
        {
            string sleeper = Helpers.Sleeper("quavinorsleep");
            Process byName = Process.Start(new ProcessStartInfo(sleeper, "60") { UseShellExecute = false });
            Process byId = Process.Start(new ProcessStartInfo(sleeper, "61") { UseShellExecute = false });
            // Killing by id ends only that process; the other copy with the same name keeps
            // running.
            ProcessKill.TryCloseMainWindowOrKillProcess(byId.Id);
            Assert.True(byId.WaitForExit(5000));
            Assert.False(byName.HasExited);
            // The upper-case name with .EXE matches the copy named quavinorsleep, which has no
            // extension.
            ProcessKill.TryCloseMainWindowOrKillProcess("QUAVINORSLEEP.EXE");
            Assert.True(byName.WaitForExit(5000));
            ProcessKill.TryCloseMainWindowOrKillProcess(byId.Id);
        }

        [Fact]
        public void ProcessKillByNameEndsAProgramRunningUnderMono()
        {
            string bin = Path.GetDirectoryName(typeof(ProcessKill).Assembly.Location);
            string name = "QuaviNorKill" + Guid.NewGuid().ToString("N");
            Process[] programs = new Process[2];
            // Both copies share a unique prefix; the second only adds "Other", so the kill must
            // match the whole name, not a prefix.
            string[] copies = { Path.Combine(bin, name + ".exe"), Path.Combine(bin, name + "Other.exe") };
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    System.IO.File.Copy(Path.Combine(bin, "QuaviNorDualMono.exe"), copies[i]);
                    programs[i] = Process.Start(new ProcessStartInfo("mono", "--debug \"" + copies[i] + "\" " + name + i) { UseShellExecute = false });
                }
                // Gives both programs a second to start before the kill.
                Thread.Sleep(1000);
                ProcessKill.TryCloseMainWindowOrKillProcess(name.ToUpperInvariant() + ".EXE");
                // The name is matched against the program running under mono, not against the mono
                // process itself, and only the copy with the exact name ends.
                Assert.True(programs[0].WaitForExit(5000));
                Assert.False(programs[1].HasExited);
            }
            finally
            {
                // Whatever the outcome, programs still running are killed and the copies are
                // deleted.
                foreach (Process program in programs) if (program != null && !program.HasExited) program.Kill();
                foreach (string copy in copies) System.IO.File.Delete(copy);
            }
        }
    }
}
