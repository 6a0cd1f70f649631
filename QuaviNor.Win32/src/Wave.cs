/*
 * Binds the exports of the native QuaviNor.Wave.dll writer through P/Invoke. None of the calls
 * passes a handle, so every call after WaveWrite_Open acts on whatever output the library itself
 * keeps until WaveWrite_Close.
 */
using System;
using System.Runtime.InteropServices;
namespace QuaviNor.Win32
{
    public class Wave
    {
        private const string dll = "QuaviNor.Wave.dll";

        /// <summary>
        /// wfx goes by ref, so the structure is marshalled as a pointer to the native WAVEFORMATEX.
        /// </summary>
        [DllImport(dll)]
        public static extern void WaveWrite_Open(uint deviceID, ref WAVEFORMATEX wfx);
        [DllImport(dll)]
        public static extern void WaveWrite_UpdateDevice(uint deviceID);
        [DllImport(dll)]
        public static extern void WaveWrite_Write(byte[] data, int size);
        [DllImport(dll)]
        public static extern void WaveWrite_Close();
        [DllImport(dll)]
        public static extern void WaveWrite_GoLive();
        [DllImport(dll)]
        public static extern void WaveWrite_SetBufferCounter(long count);
        /// <summary>
        /// The counter is read and set as a 64-bit value, matching WaveWrite_SetBufferCounter.
        /// </summary>
        [DllImport(dll)]
        public static extern long WaveWrite_GetBufferCounter();
        [DllImport(dll)]
        public static extern void WaveWrite_Pause();
        [DllImport(dll)]
        public static extern void WaveWrite_Restart();
    }
}
