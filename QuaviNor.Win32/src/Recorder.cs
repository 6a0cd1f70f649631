/*
 * Exposes a native audio recording library as static P/Invoke entry points, with delegates it
 * calls back to read and write profile values and to report wave-in open, data and stop events.
 */
using System;
using System.Runtime.InteropServices;
namespace QuaviNor.Win32
{
    /// <summary>
    /// Fields keep declaration order, so the native struct must be int, int, then a 64-bit long.
    /// </summary>
    public struct CallBackParam
    {
        public int left;
        public int right;
        public long pos;
    }

    public delegate void CALLBACKPROC(ref CallBackParam cbp);
    /// <summary>
    /// SizeParamIndex = 1 sizes the managed array from p2, so p2 = 4096 yields a 4096-byte copy of
    /// the native buffer.
    /// </summary>
    public delegate void CALLBACKBUFFER([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]Byte[] p1, int p2, ref CallBackParam cbp);
    public delegate int GetIntFPTR([MarshalAs(UnmanagedType.LPWStr)]string s1, int i);
    /// <summary>
    /// The returned string is marshalled as a UTF-16 copy allocated with CoTaskMemAlloc, which the
    /// native caller then owns.
    /// </summary>
    [return: MarshalAs(UnmanagedType.LPWStr)]
    public delegate string GetStringFPTR([MarshalAs(UnmanagedType.LPWStr)]string s1, [MarshalAs(UnmanagedType.LPWStr)]string s2);
    public delegate void WriteIntFPTR([MarshalAs(UnmanagedType.LPWStr)]string s1, int i);
    public delegate void WriteStringFPTR([MarshalAs(UnmanagedType.LPWStr)]string s1, [MarshalAs(UnmanagedType.LPWStr)]string s2);

    public class Recorder
    {
        private const string dll = "QuaviNor.Recorder.dll";

        [DllImport(dll)]
        public static extern void RecorderGetProfileIntCallBack(GetIntFPTR pf);
        [DllImport(dll)]
        public static extern void RecorderGetProfileStringCallBack(GetStringFPTR pf);
        [DllImport(dll)]
        public static extern void RecorderWriteProfileIntCallBack(WriteIntFPTR pf);
        [DllImport(dll)]
        public static extern void RecorderWriteProfileStringCallBack(WriteStringFPTR pf);
        [DllImport(dll)]
        public static extern int RecorderCreate();
        [DllImport(dll)]
        public static extern void RecorderDelete();
        [DllImport(dll)]
        public static extern void RecorderWaveInOpenCallBack(CALLBACKPROC pf);
        [DllImport(dll)]
        public static extern void RecorderWaveInDataCallBack(CALLBACKBUFFER pf);
        [DllImport(dll)]
        public static extern void RecorderWaveInStopCallBack(CALLBACKPROC pf);
        [DllImport(dll)]
        public static extern void RecorderRecordMonitorOff();
        /// <summary>
        /// Arguments are channels, sample rate and bits per sample, e.g. 2, 44100, 16 for 16-bit
        /// stereo.
        /// </summary>
        [DllImport(dll)]
        public static extern int RecorderRecordMonitorOn(int nChannels, int nSamplesPerSec, int wBitsPerSample);
        [DllImport(dll)]
        public static extern int RecorderRecordMonitorOn2(uint uDeviceId, int nChannels, int nSamplesPerSec, int wBitsPerSample);


    }
}
