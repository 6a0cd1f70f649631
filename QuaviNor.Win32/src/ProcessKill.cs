using System;
using System.Diagnostics;
using System.IO;
namespace QuaviNor
{
    /// <summary>
    /// Asks a process to close its main window and kills it when it does not; processes that are
    /// already gone are ignored.
    /// </summary>
    public class ProcessKill
    {
        private const int closeWaitMilliseconds = 2000;

        public static void TryCloseMainWindowOrKillProcess(string exeName)
        {
            string name = Path.GetFileNameWithoutExtension(exeName);
            int self = Process.GetCurrentProcess().Id;
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.Id != self && (string.Equals(Path.GetFileNameWithoutExtension(process.ProcessName), name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Path.GetFileNameWithoutExtension(MonoProgram(process.Id)), name, StringComparison.OrdinalIgnoreCase)))
                    {
                        TryCloseMainWindowOrKillProcess(process);
                    }
                }
                catch (Exception) { }
            }
        }

        // Under Mono a managed program's process is named after the runtime; the .exe it runs is the
        // first argument after the runtime's options in /proc/<id>/cmdline (absent on Windows).
        private static string MonoProgram(int processId)
        {
            string cmdline = "/proc/" + processId + "/cmdline";
            if (!File.Exists(cmdline)) return null;
            string[] args = File.ReadAllText(cmdline).Split('\0');
            if (!Path.GetFileName(args[0]).StartsWith("mono", StringComparison.Ordinal)) return null;
            for (int i = 1; i < args.Length; i++)
                if (!args[i].StartsWith("-", StringComparison.Ordinal)) return args[i];
            return null;
        }

        public static void TryCloseMainWindowOrKillProcess(int processId)
        {
            try
            {
                TryCloseMainWindowOrKillProcess(Process.GetProcessById(processId));
            }
            catch (Exception) { }
        }

        private static void TryCloseMainWindowOrKillProcess(Process process)
        {
            try
            {
                if (!process.CloseMainWindow() || !process.WaitForExit(closeWaitMilliseconds))
                {
                    process.Kill();
                    process.WaitForExit(closeWaitMilliseconds);
                }
            }
            catch (Exception) { }
        }
    }
}
