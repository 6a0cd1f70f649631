/*
 * Opens an audio output file as WAV, MP3 or WMA, chosen by the filename's extension, streams raw
 * byte buffers into it, and closes it. Every step is forwarded to static functions of
 * QuaviNor.Win32.File. Callers go Open, then Write any number of times, then Close, which reports
 * how many milliseconds the file was open. The short Open builds a PCM WAVEFORMATEX and hands it
 * to the full Open. FileWrite drops writes unless its last open succeeded, while FileWrite1 is a
 * remotable variant that forwards every call unconditionally.
 */
using System;
using System.Diagnostics;

using System.IO;

using QuaviNor.Win32;
using File = QuaviNor.Win32.File;

namespace QuaviNor
{
    public class FileWrite
    {
        /// <summary>
        /// Null before the first Open and empty after Close, so callers can tell the two states
        /// apart.
        /// </summary>
        private string OpenFileName;
        /// <summary>
        /// Start time for the duration Close returns; set at construction and reset by each Open,
        /// so Close without Open measures from construction.
        /// </summary>
        protected DateTime mark = DateTime.Now;
        /// <summary>
        /// Set from the native open result for .wav, .mp3 and .wma names and cleared by Close; any
        /// other extension leaves it as it was.
        /// </summary>
        private bool opened;

        /// <summary>
        /// Changes the priority class of the whole current process, so every thread in it is
        /// affected, not just the caller.
        /// </summary>
        public void Priority(ProcessPriorityClass priority)
        {
            Process proc = System.Diagnostics.Process.GetCurrentProcess();
            proc.PriorityClass = priority;
        }

        public void Open(string filename, UInt16 nChannels, UInt32 nSamplesPerSec, UInt16 wBitsPerSample, UInt32 bitrate)
        {
            WAVEFORMATEX wfx = new WAVEFORMATEX();

            // Bytes per sample are made whole by integer division before multiplying: 16 bits and
            // 2 channels give nBlockAlign 4, and at 44100 Hz nAvgBytesPerSec becomes 176400.
            wfx.nBlockAlign = (UInt16)(wBitsPerSample / 8 * nChannels);
            wfx.nChannels = nChannels;
            wfx.nSamplesPerSec = nSamplesPerSec;
            wfx.nAvgBytesPerSec = wfx.nBlockAlign * wfx.nSamplesPerSec;
            wfx.wBitsPerSample = wBitsPerSample;
            // Tag 1 is PCM in the WAVEFORMATEX convention, and PCM carries no extra format bytes,
            // hence cbSize 0.
            wfx.wFormatTag = 1;
            wfx.cbSize = 0;

            Open(filename, ref wfx, bitrate);
        }

        /// <summary>
        /// The extension is compared lower-cased, so "Song.WAV" opens as WAV; any other extension
        /// still records the name and start time but calls no native open.
        /// </summary>
        public void Open(string filename, ref WAVEFORMATEX wfx, UInt32 bitrate)
        {
            this.OpenFileName = filename;
            this.mark = DateTime.Now;
            if (Path.GetExtension(filename).ToLower() == ".wav")
            {
                opened = File.FileWriteOpenWaveFile(filename, wfx);
            }
            else if (Path.GetExtension(filename).ToLower() == ".mp3")
            {
                opened = File.FileWriteOpenMP3File(filename, wfx, bitrate);
            }
            else if (Path.GetExtension(filename).ToLower() == ".wma")
            {
                // Bitrates missing from the table, such as 100, fall through with quality 0, the
                // same as bitrate 0; for example, 128 maps to 5 and 32 to 11.
                UInt32 quality = 0;
                //http://www.extremetech.com/computing/47937-the-wmaifier-how-to-make-wma3-and-wma3pro-files-using-windows-media-player-11/1
                switch (bitrate)
                {
                    case   0: quality =  0; break;
                    case 320: quality =  1; break;
                    case 256: quality =  2; break;
                    case 192: quality =  3; break;
                    case 160: quality =  4; break;
                    case 128: quality =  5; break;
                    case  96: quality =  6; break;
                    case  80: quality =  7; break;
                    case  64: quality =  8; break;
                    case  48: quality =  9; break;
                    case  32: quality = 11; break;
                    case  20: quality = 13; break;
                    case  16: quality = 16; break;
                    case  12: quality = 19; break;
                    case  10: quality = 23; break;
                    case   8: quality = 25; break;
                    case   5: quality = 27; break;
                    case   4: quality = 28; break;
                }
                opened = File.FileWriteOpenWMAFile(filename, ref wfx, quality);
            }
        }

        public String GetOpenFileName()
        {
            return OpenFileName;
        }
        
        /// <summary>
        /// Calls the native close even when nothing was opened, then truncates the elapsed
        /// milliseconds through the int cast, e.g. 1234.9 becomes 1234.
        /// </summary>
        public Int32 Close()
        {
            opened = false;
            File.FileWriteCloseFile();
            OpenFileName = "";
            return (int)DateTime.Now.Subtract(mark).TotalMilliseconds;
        }

        /// <summary>
        /// Silently drops the buffer when no successful open is in effect; size is passed along
        /// unchanged with the array.
        /// </summary>
        public void Write(Byte[] data, int size)
        {
            if (opened)
            {
                File.FileWriteDataFunc(data, size);
            }
        }

        public string GetCurrentTime()
        {
            return "FileWrite OK: " + DateTime.Now.ToLongTimeString();
        }
    }

    /// <summary>
    /// Mirrors FileWrite but derives from MarshalByRefObject so it can be reached through remoting,
    /// and it keeps no opened flag, so open results are discarded.
    /// </summary>
    public class FileWrite1: MarshalByRefObject
    {
        private string OpenFileName;
        protected DateTime mark = DateTime.Now;

        /// <summary>
        /// A null lease tells remoting never to expire this object, so a remote proxy stays valid
        /// while the host runs.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Priority(ProcessPriorityClass priority)
        {
            Process proc = System.Diagnostics.Process.GetCurrentProcess();
            proc.PriorityClass = priority;
        }

        public void Open(string filename, UInt16 nChannels, UInt32 nSamplesPerSec, UInt16 wBitsPerSample, UInt32 bitrate)
        {
            WAVEFORMATEX wfx = new WAVEFORMATEX();

            wfx.nBlockAlign = (UInt16)(wBitsPerSample / 8 * nChannels);
            wfx.nChannels = nChannels;
            wfx.nSamplesPerSec = nSamplesPerSec;
            wfx.nAvgBytesPerSec = wfx.nBlockAlign * wfx.nSamplesPerSec;
            wfx.wBitsPerSample = wBitsPerSample;
            wfx.wFormatTag = 1;
            wfx.cbSize = 0;

            Open(filename, ref wfx, bitrate);
        }

        public void Open(string filename, ref WAVEFORMATEX wfx, UInt32 bitrate)
        {
            this.OpenFileName = filename;
            this.mark = DateTime.Now;
            if (Path.GetExtension(filename).ToLower() == ".wav")
            {
                File.FileWriteOpenWaveFile(filename, wfx);
            }
            else if (Path.GetExtension(filename).ToLower() == ".mp3")
            {
                File.FileWriteOpenMP3File(filename, wfx, bitrate);
            }
            else if (Path.GetExtension(filename).ToLower() == ".wma")
            {
                UInt32 quality = 0;
                //http://www.extremetech.com/computing/47937-the-wmaifier-how-to-make-wma3-and-wma3pro-files-using-windows-media-player-11/1
                switch (bitrate)
                {
                    case   0: quality =  0; break;
                    case 320: quality =  1; break;
                    case 256: quality =  2; break;
                    case 192: quality =  3; break;
                    case 160: quality =  4; break;
                    case 128: quality =  5; break;
                    case  96: quality =  6; break;
                    case  80: quality =  7; break;
                    case  64: quality =  8; break;
                    case  48: quality =  9; break;
                    case  32: quality = 11; break;
                    case  20: quality = 13; break;
                    case  16: quality = 16; break;
                    case  12: quality = 19; break;
                    case  10: quality = 23; break;
                    case   8: quality = 25; break;
                    case   5: quality = 27; break;
                    case   4: quality = 28; break;
                }
                File.FileWriteOpenWMAFile(filename, ref wfx, quality);
            }
        }

        public String GetOpenFileName()
        {
            return OpenFileName;
        }
        
        public Int32 Close()
        {
            File.FileWriteCloseFile();
            OpenFileName = "";
            return (int)DateTime.Now.Subtract(mark).TotalMilliseconds;
        }

        public void Write(Byte[] data, int size)
        {
            // Forwards every buffer without checking that an Open succeeded.
            File.FileWriteDataFunc(data, size);
        }

        public string GetCurrentTime()
        {
            return "FileWrite OK: " + DateTime.Now.ToLongTimeString();
        }
    }

    /// <summary>
    /// Adds no members; it behaves exactly like FileWrite1 under its own type name.
    /// </summary>
    public class FileWrite2 : FileWrite1
    {
    }

    public class FileWrite3 : FileWrite1
    {
    }
}
