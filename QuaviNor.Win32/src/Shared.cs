using System;
using System.IO;
namespace QuaviNor.Win32
{
    /// <summary>
    /// Counts the copies of the program that are running. Each copy holds one slot file locked;
    /// the lock goes with the process, so a copy that dies is no longer counted.
    /// </summary>
    public class Shared
    {
        private const int slots = 64;
        private static FileStream slot;

        public static int GetModuleUsage()
        {
            string folder = Path.Combine(Path.GetTempPath(), "QuaviNor.ModuleUsage");
            Directory.CreateDirectory(folder);
            int others = 0;
            for (int i = 0; i < slots; i++)
            {
                FileStream stream = new FileStream(Path.Combine(folder, "slot" + i), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                try
                {
                    stream.Lock(0, 1);
                }
                catch (IOException)
                {
                    others++;
                    stream.Close();
                    continue;
                }
                if (slot == null) { slot = stream; }
                else { stream.Unlock(0, 1); stream.Close(); }
            }
            return others + 1;
        }

        public static void ReleaseModuleUsage()
        {
            if (slot == null) return;
            slot.Unlock(0, 1);
            slot.Close();
            slot = null;
        }
    }
}
