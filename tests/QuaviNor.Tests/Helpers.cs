using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuaviNor;
using Xunit;

// The native reader, writer, player and recorder hold one state per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaviNor.Tests
{
    static class Helpers
    {
        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "quavinor-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>16-bit stereo at 44100 Hz: a different ramp on each channel.</summary>
        public static byte[] Pcm(double seconds)
        {
            int frames = (int)(44100 * seconds);
            byte[] data = new byte[frames * 4];
            for (int i = 0; i < frames; i++)
            {
                short left = (short)((i * 37) % 20000 - 10000), right = (short)((i * 91) % 16000 - 8000);
                data[4 * i] = (byte)left; data[4 * i + 1] = (byte)(left >> 8);
                data[4 * i + 2] = (byte)right; data[4 * i + 3] = (byte)(right >> 8);
            }
            return data;
        }

        public static string WriteWav(string path, byte[] pcm)
        {
            FileWrite writer = new FileWrite();
            writer.Open(path, 2, 44100, 16, 0);
            writer.Write(pcm, pcm.Length);
            writer.Close();
            return path;
        }

        /// <summary>Reads a whole file through FileRead: its PCM, format and duration.</summary>
        public static byte[] ReadAll(string path, out ushort channels, out uint rate, out ushort bits, out ulong duration)
        {
            FileRead reader = new FileRead();
            uint avg, max;
            reader.Open(path, out avg, out channels, out rate, out bits, out max);
            duration = reader.GetFileDuration();
            MemoryStream all = new MemoryStream();
            byte[] buffer = new byte[Math.Max(max, 4096)];
            long pos = 0;
            while (true)
            {
                int size = buffer.Length;
                reader.Read(ref buffer, ref size, ref pos);
                if (size <= 0) break;
                all.Write(buffer, 0, size);
            }
            reader.Close();
            return all.ToArray();
        }
    
        /// <summary>Runs this thread's messages until the condition holds or the time is up.</summary>
        public static bool Pump(int milliseconds, Func<bool> until = null)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (until != null && until()) return true;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return until != null && until();
        }

        /// <summary>A profile of its own in the temporary folder, with the save folder set.</summary>
        public static QuaviNor.Data.Profile NewProfile(out string folder)
        {
            folder = TempFolder();
            QuaviNor.Data.Profile profile = new QuaviNor.Data.Profile("Test" + Guid.NewGuid().ToString("N"), 1, 1);
            profile.WriteProfileString("dMyDoc", folder);
            return profile;
        }

        /// <summary>The PCM data of a WAV file.</summary>
        public static byte[] WavData(string path)
        {
            ushort channels, bits; uint rate; ulong duration;
            return ReadAll(path, out channels, out rate, out bits, out duration);
        }

        /// <summary>Makes $QUAVINOR_WAVEIN a WAV file of Pcm(seconds) for the recorder stand-in.</summary>
        public static byte[] SetInput(double seconds)
        {
            byte[] pcm = Pcm(seconds);
            Environment.SetEnvironmentVariable("QUAVINOR_WAVEIN", WriteWav(Path.Combine(TempFolder(), "in.wav"), pcm));
            return pcm;
        }

        public static void AssertPrefix(byte[] whole, byte[] part)
        {
            Xunit.Assert.True(part.Length <= whole.Length, "longer than the input");
            for (int i = 0; i < part.Length; i++)
                if (whole[i] != part[i]) Xunit.Assert.True(false, "differs from the input at byte " + i);
        }

        /// <summary>A copy of sleep under a name of its own, so killing by name ends only it.</summary>
        public static string Sleeper(string name)
        {
            string path = Path.Combine(TempFolder(), name);
            File.Copy("/bin/sleep", path);
            System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        public static object Field(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null) return field.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Calls a form's own handler as a click would.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo found = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (found != null) return found.Invoke(target, args);
            }
            throw new MissingMethodException(method);
        }

        /// <summary>
        /// Answers every message box that the code under test shows on this thread with its
        /// default button, and counts them.
        /// </summary>
        public sealed class MessageBoxes : IDisposable
        {
            private readonly Timer timer = new Timer { Interval = 50 };
            public int Count;

            public MessageBoxes()
            {
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                        if (form.GetType().Name.Contains("MessageBox")) { Count++; form.Close(); break; }
                };
                timer.Start();
            }

            public void Dispose() { timer.Dispose(); }
        }
    }
}
