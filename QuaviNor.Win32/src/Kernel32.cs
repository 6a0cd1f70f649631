/*
 * Declares native-layout structs for wave format headers and local time, and imports the kernel32
 * calls that read and set the local clock through a SYSTEMTIME passed by reference.
 */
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

    /// <summary>
    /// Same leading fields as PCMWAVEFORMAT, plus cbSize, which counts the extra format bytes that
    /// follow the header.
    /// </summary>
    public struct WAVEFORMATEX
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;
    }

    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }

    public class Kernel32
    {
        private const string dll = "kernel32.dll";

        /// <summary>
        /// The bool result is marshalled from the native 4-byte BOOL; false means the call failed.
        /// </summary>
        [DllImport(dll)]
        public static extern bool GetLocalTime(ref  SYSTEMTIME st);
        [DllImport(dll)]
        public static extern bool SetLocalTime(ref SYSTEMTIME st);
    }
}
