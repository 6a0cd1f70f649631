using System;
using System.Runtime.InteropServices;
namespace QuaviNor.Win32
{
    /// <summary>
    /// One mixer is open at a time; the Open calls answer 911 for a device without a mixer.
    /// </summary>
    public class Mixer
    {
        private const string dll = "QuaviNor.Mixer.dll";

        [DllImport(dll)]
        public static extern uint MixerGetNumDevs();
        [DllImport(dll)]
        public static extern uint MixerwaveOutGetNumDevs();
        [DllImport(dll)]
        public static extern uint MixerwaveInGetNumDevs();
        [DllImport(dll)]
        public static extern string MixerwaveOutDeviceName(uint deviceID);
        [DllImport(dll)]
        public static extern string MixerwaveInDeviceName(uint deviceID);
        [DllImport(dll)]
        public static extern int MixerOpenFromMixerId(uint mixerID);
        [DllImport(dll)]
        public static extern int MixerOpenFromWaveOutId(uint deviceID);
        [DllImport(dll)]
        public static extern int MixerOpenFromWaveInId(uint deviceID);
        [DllImport(dll)]
        public static extern void MixerClose();
        [DllImport(dll)]
        public static extern string MixerDeviceName();
        [DllImport(dll)]
        public static extern uint MixerNumDestinations();
        [DllImport(dll)]
        public static extern string MixerDestinationName(uint destination);
        [DllImport(dll)]
        public static extern uint MixerDestinationNumConnections(uint destination);
        [DllImport(dll)]
        public static extern uint MixerDestinationNumControls(uint destination);
        [DllImport(dll)]
        public static extern uint MixerDestinationLineID(uint destination);
        [DllImport(dll)]
        public static extern string MixerSourceName2(uint destination, uint source);
        [DllImport(dll)]
        public static extern uint MixerSourceType(uint destination, uint source);
        [DllImport(dll)]
        public static extern uint MixerSourceLineID(uint destination, uint source);
        [DllImport(dll)]
        public static extern uint MixerSourceNumControls(uint destination, uint source);
        [DllImport(dll)]
        public static extern uint MixerControlID(uint lineID, uint numControls, uint index);
        [DllImport(dll)]
        public static extern string MixerControlType(uint controlID);
        [DllImport(dll)]
        public static extern int MixerSelectSourceControl(uint controlID, string source);
    }
}
