/*
 * Offers the same file reading as FileRead, but as a MarshalByRefObject, so another AppDomain can
 * call it through a proxy. The open file stays in the static QuaviNor.Win32.File layer of the
 * object's own domain. Callers open with Open or OpenWMAMP3File, then use Read, GetFileDuration
 * and Close on that file.
 */
using System;
using System.IO;
using QuaviNor.Win32;
using System.Diagnostics;
using System.Runtime.Remoting;

namespace QuaviNor
{
	public class FileRead1 : System.MarshalByRefObject
	{ 
		// Ensure the lifetime of this object acros AppDomains 
		public override object InitializeLifetimeService() 
		{ 
			// A null lease means the remoting lease manager never disconnects the object, so a
			// proxy held in another AppDomain stays valid between calls for as long as this domain
			// lives.
			return null; 
		} 
		/// <summary>
		/// Called through a proxy, this still changes the priority of the whole process, which
		/// every AppDomain in it shares.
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
			// "x.Wav" and "x.wav" both match here, while "x.wav.mp3" yields ".mp3" and goes to the
			// WMA/MP3 opener.
			string Extension=Path.GetExtension(filename).ToLower(); 
			// Open the file with a ".wav" extension as a pcm wav file 
			if(Extension == ".wav") 
			{ 
				QuaviNor.Win32.File.FileReadOpenWAVFile(filename,out format); 
				// One second of audio becomes the buffer size, since the wav opener supplies none:
				// 22050 Hz mono 8-bit gives 22050 bytes.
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
			// Size and pos pass through by reference, so values written back by FileFillDataFunc2
			// reach the remote caller.
			QuaviNor.Win32.File.FileFillDataFunc2(buffer,ref size,ref pos); 
		} 

	} 
} // end namespace QuaviNor
