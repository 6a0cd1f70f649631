/*
 * Forwards open, write and close of a wave device, chosen by ID and WAVEFORMATEX, straight to the
 * matching Wave functions.
 */
using System;
using System.Runtime.Remoting;

using QuaviNor.Win32;

namespace QuaviNor
{
    public class WaveFileWrite
    {
        public void Open(UInt32 deviceID, ref WAVEFORMATEX wfx)
        {
            Wave.WaveWrite_Open(deviceID, ref wfx);
        }

        public void Write(Byte[] data, int size)
        {
            Wave.WaveWrite_Write(data, size);
        }

        public void Close()
        {
            Wave.WaveWrite_Close();
        }
    }
}
