/*
 * Wraps the Wave functions for a wave output device: open by device ID and format, switch device,
 * write buffers, pause, restart, go live, and read or set a buffer counter. Each call is forwarded
 * unchanged, and no state is kept in this class.
 */
using System;
using System.Runtime.Remoting;

using QuaviNor.Win32;

namespace QuaviNor
{
    public class WaveOutWrite
    {
        public void Open(UInt32 deviceID, ref WAVEFORMATEX wfx)
        {
            Wave.WaveWrite_Open(deviceID, ref wfx);
        }

        public void UpdateDevice(UInt32 deviceID)
        {
            Wave.WaveWrite_UpdateDevice(deviceID);
        }

        public void Write(Byte[] data, int size)
        {
            Wave.WaveWrite_Write(data, size);
        }

        public void Close()
        {
            Wave.WaveWrite_Close();
        }

        public void GoLive()
        {
            Wave.WaveWrite_GoLive();
        }

        public void SetBufferCounter(Int64 count)
        {
            Wave.WaveWrite_SetBufferCounter(count);
        }

        public Int64 GetBufferCounter()
        {
            return Wave.WaveWrite_GetBufferCounter();
        }

        public void Pause()
        {
            Wave.WaveWrite_Pause();
        }

        public void Restart()
        {
            Wave.WaveWrite_Restart();
        }
    }
}
