/*
 * Loads the settings form without showing it, by invoking its load handler through reflection on a
 * profile with a unique name, and then reads the profile keys its controls write. Each profile
 * value is asserted right after a control changes, so the form's change handlers write to the
 * profile at once, with no OK step. A default of -1 separates a missing key from a stored one.
 */
using System;
using System.Windows.Forms;
using QuaviNor.Data;
using QuaviNor.Win32;
using Xunit;

namespace QuaviNor.Tests
{
    public class SettingsTests
    {
        private static Settings Open(out Profile profile)
        {
            profile = new Profile("SettingsTest" + Guid.NewGuid().ToString("N"), 1, 1);
            Settings settings = new Settings(ref profile);
            Helpers.Call(settings, "Settings_Load", settings, EventArgs.Empty);
            return settings;
        }

        [Fact]
        public void FormatChoiceReachesEncodeAndTheFormatKey()
        {
            Profile profile;
            Settings settings = Open(out profile);
            ComboBox type = (ComboBox)Helpers.Field(settings, "comboBoxFormatType");
            ComboBox format = (ComboBox)Helpers.Field(settings, "comboBoxFormat");
            // A fresh profile starts out as WAV.
            Assert.Equal((int)Encode.WAV, profile.GetProfileInt("Encode", -1));

            type.SelectedItem = "MP3";
            format.SelectedItem = "128 kbps, mono";
            // Each type keeps its own format string, sMP3Format or sWAVFormat.
            Assert.Equal((int)Encode.MP3, profile.GetProfileInt("Encode", -1));
            Assert.Equal("128 kbps, mono", profile.GetProfileString("sMP3Format"));

            type.SelectedItem = "WAV";
            format.SelectedItem = "22050 Hz, 8-bit, mono";
            Assert.Equal((int)Encode.WAV, profile.GetProfileInt("Encode", -1));
            Assert.Equal("22050 Hz, 8-bit, mono", profile.GetProfileString("sWAVFormat"));
        }

        [Fact]
        public void DeviceTabStoresTheMixerDevicesAndChannel()
        {
            Profile profile;
            Settings settings = Open(out profile);
            // On load the input defaults to mixer device 0 and its name, with input mixer id 1 and
            // output mixer id 0.
            Assert.Equal(Mixer.MixerwaveInDeviceName(0), profile.GetProfileString("waveInDeviceName"));
            Assert.Equal(1, profile.GetProfileInt("waveInMixerId", -1));
            Assert.Equal(0, profile.GetProfileInt("waveOutMixerId", -1));
            ComboBox source = (ComboBox)Helpers.Field(settings, "comboBoxInputSource");
            // Microphone and Stereo Mix are the first two input sources.
            Assert.Equal(new[] { "Microphone", "Stereo Mix" }, new[] { (string)source.Items[0], (string)source.Items[1] });
            ((ComboBox)Helpers.Field(settings, "comboBoxInputChannel")).SelectedIndex = 2;
            Assert.Equal(2, profile.GetProfileInt("waveInDeviceInputChannel", -1));
        }
    }
}
