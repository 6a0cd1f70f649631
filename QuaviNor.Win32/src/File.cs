using System;
using System.Runtime.InteropServices;
namespace QuaviNor.Win32
{
    /// <summary>
    /// The native reader and writer hold one file each per process, so no handle is passed.
    /// Positions and durations are in 100-ns units.
    /// </summary>
    public class File
    {
        private const string dll = "QuaviNor.File.dll";

        [DllImport(dll, CharSet = CharSet.Unicode)]
        public static extern bool FileReadOpenWAVFile(string filename, out WAVEFORMATEX format);
        [DllImport(dll, CharSet = CharSet.Unicode)]
        public static extern bool FileReadOpenWMAMP3File(string filename, out WAVEFORMATEX format, out uint MaxBufferSize);
        [DllImport(dll)]
        public static extern void FileReadCloseFile();
        [DllImport(dll)]
        public static extern ulong FileReadGetFileDuration();
        /// <summary>
        /// Fills up to size bytes; size comes back as the bytes filled and pos as the new position.
        /// </summary>
        [DllImport(dll)]
        public static extern void FileFillDataFunc2(byte[] buffer, ref int size, ref long pos);
        [DllImport(dll, CharSet = CharSet.Unicode)]
        public static extern bool FileWriteOpenWaveFile(string filename, WAVEFORMATEX wfx);
        [DllImport(dll, CharSet = CharSet.Unicode)]
        public static extern bool FileWriteOpenMP3File(string filename, WAVEFORMATEX wfx, uint bitrate);
        /// <summary>
        /// Fills in wfx with the PCM format the encoder takes.
        /// </summary>
        [DllImport(dll, CharSet = CharSet.Unicode)]
        public static extern bool FileWriteOpenWMAFile(string filename, ref WAVEFORMATEX wfx, uint quality);
        [DllImport(dll)]
        public static extern void FileWriteCloseFile();
        [DllImport(dll)]
        public static extern void FileWriteDataFunc(byte[] data, int size);
    }
}
