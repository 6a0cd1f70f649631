using System;
using System.IO;
using QuaviNor.Win32;

namespace QuaviNor
{
	/// <summary>
	/// Reader without the priority and direct MP3/WMA entry points; still falls back to MP3/WMA for
	/// non-wave extensions.
	/// </summary>
	public class WaveFileRead
	{
		public void Open(string filename, out uint nAvgBytesPerSec, out ushort nChannels, out uint nSamplesPerSec, out ushort wBitsPerSample, out uint MaxBufferSize) 
		{ 
			QuaviNor.Win32.WAVEFORMATEX format; 
			string Extension=Path.GetExtension(filename).ToLower(); 
			// Open the file with a ".wav" extension as a pcm wav file 
			if(Extension == ".wav") 
			{ 
				QuaviNor.Win32.File.FileReadOpenWAVFile(filename,out format); 
				// Largest buffer is one second of audio, e.g. 8000 Hz mono 16-bit gives 16000
				// bytes.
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
		/// <summary>
		/// Requires a prior Open; size and pos are updated in place.
		/// </summary>
		public void Read(ref byte[] buffer, ref int size, ref long pos) 
		{ 
			QuaviNor.Win32.File.FileFillDataFunc2(buffer,ref size,ref pos); 
		} 

	} 
} // end  namespace QuaviNor
