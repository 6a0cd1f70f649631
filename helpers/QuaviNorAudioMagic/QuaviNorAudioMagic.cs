using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

// Copied to the desktop as AudioMagic.exe: passes its command line on to the recorder. It finds
// the recorder through the main profile, read with the copy of QuaviNor.Data.dll that the
// installer step "Commit<>" leaves in the common application data folder, and waits until the
// recorder ends.
static class QuaviNorAudioMagic
{
    static int Main(string[] args)
    {
        string common = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QuaviNor");
        Assembly data = Assembly.LoadFrom(Path.Combine(common, "QuaviNorAudioMagic.QUAVINOR"));
        Type profileType = data.GetType("QuaviNor.Data.Profile", true);
        object profile = Activator.CreateInstance(profileType, "QuaviNorAudioRecorder", 1, 0);
        profileType.GetMethod("RestoreProfile").Invoke(profile, null);
        MethodInfo getString = profileType.GetMethod("GetProfileString", new[] { typeof(string) });
        string exe = Path.Combine((string)getString.Invoke(profile, new object[] { "exe_path" }), (string)getString.Invoke(profile, new object[] { "exe_name" }));

        string arguments = string.Empty;
        foreach (string arg in args) arguments += "\"" + arg.Replace("\"", "\\\"") + "\" ";
        Process recorder = Process.Start(new ProcessStartInfo(exe, arguments.TrimEnd()) { UseShellExecute = false });
        recorder.WaitForExit();
        return recorder.ExitCode;
    }
}
