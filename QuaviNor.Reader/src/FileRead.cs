/*
 * Wraps the static audio calls in QuaviNor.Win32.File in methods that keep no fields, so the open
 * file is held by that static layer and not by this object. Open or OpenWMAMP3File unpacks the
 * returned WAVEFORMATEX into out values, and Read, GetFileDuration and Close, which take no file
 * argument, then act on the file opened last.
 */
using System;
using System.Diagnostics;
using System.IO;
using QuaviNor.Win32;

namespace QuaviNor
{
	public class FileRead
	{
		/// <summary>
		/// Sets the priority class of the whole process, which affects every thread, not just this
		/// reader.
		/// </summary>
		public void Priority(ProcessPriorityClass priority) 
		{ 
			Process p = Process.GetCurrentProcess(); 
			p.PriorityClass = priority; 
		} 
		public void OpenWMAMP3File(string filename, out uint nAvgBytesPerSec, out ushort nChannels, out uint nSamplesPerSec, out ushort wBitsPerSample, out uint MaxBufferSize)
		{
			QuaviNor.Win32.WAVEFORMATEX format;
			QuaviNor.Win32.File.FileReadOpenWMAMP3File(filename,out format,out MaxBufferSize); 
			nAvgBytesPerSec=format.nAvgBytesPerSec; 
			nChannels=format.nChannels; 
			nSamplesPerSec=format.nSamplesPerSec; 
			wBitsPerSample=format.wBitsPerSample; 
		}
		public void Open(string filename, out uint nAvgBytesPerSec, out ushort nChannels, out uint nSamplesPerSec, out ushort wBitsPerSample, out uint MaxBufferSize) 
		{ 
			QuaviNor.Win32.WAVEFORMATEX format; 
			// The lowercased extension is compared, so "a.WAV" takes the wav path, while a name
			// with no extension gives an empty string and goes to the WMA/MP3 opener.
			string Extension=Path.GetExtension(filename).ToLower(); 
			// Open the file with a ".wav" extension as a pcm wav file 
			if(Extension == ".wav") 
			{ 
				QuaviNor.Win32.File.FileReadOpenWAVFile(filename,out format); 
				// The wav opener returns no buffer size, so one second of audio is used instead:
				// 44100 Hz stereo 16-bit gives 176400 bytes.
				MaxBufferSize=format.nAvgBytesPerSec; 
				nAvgBytesPerSec=format.nAvgBytesPerSec; 
				nChannels=format.nChannels; 
				nSamplesPerSec=format.nSamplesPerSec; 
				wBitsPerSample=format.wBitsPerSample; 
				return; 
			} 
			// Otherwise open the file with the default task based function (can handle mp3s and WMAs). 
			QuaviNor.Win32.File.FileReadOpenWMAMP3File(filename,out format,out MaxBufferSize); 
			nAvgBytesPerSec=format.nAvgBytesPerSec; 
			nChannels=format.nChannels; 
			nSamplesPerSec=format.nSamplesPerSec; 
			wBitsPerSample=format.wBitsPerSample; 
		} 
		public void Close() 
		{ 
			QuaviNor.Win32.File.FileReadCloseFile(); 
		} 
		public ulong GetFileDuration() 
		{ 
			return QuaviNor.Win32.File.FileReadGetFileDuration(); 
		}
		public void Read(ref byte[] buffer, ref int size, ref long pos) 
		{ 
			QuaviNor.Win32.File.FileFillDataFunc2(buffer,ref size,ref pos); 
		} 

	}
} // end  namespace QuaviNor
