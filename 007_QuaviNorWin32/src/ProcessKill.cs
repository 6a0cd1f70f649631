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
                    if (process.Id != self && string.Equals(Path.GetFileNameWithoutExtension(process.ProcessName), name, StringComparison.OrdinalIgnoreCase))
                    {
                        TryCloseMainWindowOrKillProcess(process);
                    }
                }
                catch (Exception) { }
            }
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
