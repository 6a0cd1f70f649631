/*
 * Exposes a native audio playback library as static P/Invoke entry points, plus an Encode enum and
 * a three-long callback delegate used to register wave-out event handlers.
 */
using System.Runtime.InteropServices;
namespace QuaviNor.Win32
{
    public enum Encode
    {
        WMA = 0,
        MP3,
        WAV,
        /// <summary>
        /// PCM reuses WAV's value 2 (WMA 0, MP3 1, WAV 2), so both names compare equal after a
        /// cast.
        /// </summary>
        PCM = WAV
    }
    /// <summary>
    /// A delegate handed to a callback registration must stay referenced on the managed side while
    /// native code may call it, since the marshalled function pointer does not keep it alive.
    /// </summary>
    public delegate void DELEGATE(long p1, long p2, long p3);
    public class Player
    {
        const string dll = "QuaviNor.Player.dll";
        [DllImport(dll)]
        public static extern void PlayerWaveOutOpenCallBack(DELEGATE dg);
        [DllImport(dll)]
        public static extern void PlayerWaveOutDoneCallBack(DELEGATE dg);
        [DllImport(dll)]
        public static extern void PlayerWaveOutCloseCallBack(DELEGATE dg);
        [DllImport(dll)]
        public static extern void PlayerWaveOutFileOpenCallBack(DELEGATE dg);
        [DllImport(dll)]
        public static extern void PlayerWaveOutFileCloseCallBack(DELEGATE dg);
        [DllImport(dll)]
        public static extern void PlayerCreate();
        [DllImport(dll)]
        public static extern void PlayerDelete();
        [DllImport(dll)]
        public static extern void PlayerClose();
        [DllImport(dll)]
        public static extern void PlayerStop();
        [DllImport(dll)]
        public static extern void PlayerPause();
        /// <summary>
        /// CharSet.Unicode passes the file name as a UTF-16 wide string.
        /// </summary>
        [DllImport(dll,CharSet=CharSet.Unicode)]
        public static extern int PlayerOpenWAVFile(string filename);
        [DllImport(dll, CharSet = CharSet.Unicode)]
        public static extern int PlayerOpenWMAMP3File(string filename);
        [DllImport(dll)]
        public static extern int PlayerGetBitrate();
        [DllImport(dll)]
        public static extern int PlayerGetChannel();
        [DllImport(dll)]
        public static extern int PlayerGetBitsPerSample();
        [DllImport(dll)]
        public static extern int PlayerGetSamplesPerSec();
        /// <summary>
        /// C# long is always 64-bit, so these two natives must return 64-bit integers.
        /// </summary>
        [DllImport(dll)]
        public static extern long PlayerGetSampleTime();
        [DllImport(dll)]
        public static extern long PlayerGetFileDuration();
        [DllImport(dll)]
        public static extern int PlayerStart(ulong cnsStart, ulong cnsDuration);
        [DllImport(dll)]
        public static extern int PlayerStart2(uint deviceID, ulong cnsStart, ulong cnsDuration);
    }
}
