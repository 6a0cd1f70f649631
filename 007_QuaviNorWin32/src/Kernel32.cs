using System.Runtime.InteropServices;
namespace QuaviNor.Win32
{
    /// <summary>
    /// Field order and widths mirror the native PCM wave format header; do not reorder.
    /// </summary>
    public struct PCMWAVEFORMAT
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
    }

    public class Kernel32
    {
        private const string dll = "kernel32.dll";

        [DllImport(dll)]
        public static extern bool GetLocalTime(ref  SYSTEMTIME st);
        [DllImport(dll)]
        public static extern bool SetLocalTime(ref SYSTEMTIME st);
    }
}
