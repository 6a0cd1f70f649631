/*
 * Edits the recorder's settings in a three-tab dialog and keeps them in a Profile store under
 * string keys. Settings_Load reads each value from the profile into its control. Assigning a
 * control's value raises its change handler whenever the value differs, so many values are written
 * straight back while loading. Afterwards each handler writes its one key as soon as the user
 * changes it, and FormClosing saves the window position and calls StoreProfile. The device tab
 * lists wave-in and wave-out devices through the static Mixer class, matches them to mixer devices
 * by name and drives the recording source multiplexer. The VOX, top-most and format handlers also
 * raise public events so the owner can react at once, and the two volume buttons run the system
 * mixer program on a worker thread.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using QuaviNor.Win32;
using System.Threading;
using QuaviNor.Data;
using System.IO;

namespace QuaviNor
{
	/// <summary>
	/// Dialog form that reads and writes only the Profile given to its constructor.
	/// </summary>
	public class Settings : System.Windows.Forms.Form
	{
		/// <summary>
		/// Raised after the VOX checkbox, the VOX level, the top-most checkbox or either format
		/// list changes; each is raised only when a handler is attached, with EventArgs.Empty.
		/// </summary>
		public event EventHandler VOXSelectChanged;
		public event EventHandler VOXLevelChanged;
		/// <summary>
		/// Cleared by UpdateVOXLevelChange so a level set from outside is stored without raising
		/// VOXLevelChanged back to the caller; it starts true, so user changes and the first load
		/// do raise it.
		/// </summary>
		private bool UpdatingVOXLevelChanged = true;
		public event EventHandler TopMostChecked;
		public event EventHandler RecordingFormatChanged;

		/// <summary>
		/// Win32 values passed to ShowWindow and SetWindowPos to restore a mixer window and raise
		/// it without moving or resizing it.
		/// </summary>
		private const int SW_RESTORE = 9;
		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		/// <summary>
		/// Line component type compared with MixerSourceType to find the wave-out source when
		/// setting the recording multiplexer.
		/// </summary>
		private const uint MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT = 0x1008;
		private const ushort WAVE_FORMAT_PCM = 1;
		/// <summary>
		/// Result of MixerOpenFromWaveInId that FillWaveInDeviceList treats as a failed open,
		/// leaving that device out of the list.
		/// </summary>
		private const int MixerOpenError = 911;

		/// <summary>
		/// Frame border and caption sizes taken in Settings_Load; Y is the border height plus the
		/// caption height.
		/// </summary>
		private int X;
		private int Y;
		private int Y1;
		private int Y2;

		private Profile profile;
		private System.Windows.Forms.TabPage tabSave;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.TabPage tabPreferences;
		private System.Windows.Forms.NumericUpDown numericUpDownTimedStopss;
		private System.Windows.Forms.NumericUpDown numericUpDownTimedStopmm;
		private System.Windows.Forms.NumericUpDown numericUpDownTimedStophh;
		private System.Windows.Forms.CheckBox checkBoxTimedStop;
		private System.Windows.Forms.CheckBox checkBoxAutoStart;
		private System.Windows.Forms.CheckBox checkBoxLoopPlay;
		private System.Windows.Forms.TabPage tabDevice;
		private System.Windows.Forms.GroupBox groupBoxPlayback;
		private System.Windows.Forms.ComboBox comboBoxInputSource;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.ComboBox comboBoxInputDevice;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.CheckBox checkBoxTopMost;
		private System.Windows.Forms.CheckBox checkBoxAlarmOnLoad;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxFileSave;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.NumericUpDown numericUpDownVOXLevel;
		private System.Windows.Forms.ComboBox comboBoxVOXDuration;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox checkBoxVOX;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox comboBoxOutputDevice;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonPlaybackVolume;
		private System.Windows.Forms.Button buttonRecordingVolume;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.CheckBox checkBoxTimedTrackSplit;
		private System.Windows.Forms.ComboBox comboBoxFormat;
		private System.Windows.Forms.ComboBox comboBoxFormatType;
		private System.Windows.Forms.CheckBox checkBoxVOXTrackSplit;
		/// <summary>
		/// Control ids of the VOLUME FADER controls found on speaker-destination sources (P) and on
		/// wave-in sources (R), rebuilt each time an input device is chosen.
		/// </summary>
		private ArrayList alPControlID;
		private ArrayList alRControlID;
		private System.Windows.Forms.ComboBox comboBoxInputChannel;
		private System.Windows.Forms.Label label9;
        private CheckBox checkBoxEnableSaveAfterRecord;
        private CheckBox checkBoxEnableSaveWhileRecord;
		private FolderBrowserDialog folderBrowserDialog1;
		/// <summary>
		/// Each mixer program process and the thread that waits on it; a live thread means that
		/// mixer window is still open, so a second click raises it instead of starting another.
		/// </summary>
		private System.Diagnostics.Process processMixerRecord;
		private Thread threadMixerRecord;
		private System.Diagnostics.Process processMixerPlay;
		private Thread threadMixerPlay;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Wave format filled in by FillFormat while it builds the WAV list; once that list is
		/// built it holds the last combination computed, 4000 Hz, 8-bit, mono, with nBlockAlign 1
		/// and nAvgBytesPerSec 4000.
		/// </summary>
		public WAVEFORMATEX fmtex;
		/// <summary>
		/// Keeps the given profile for all reads and writes; no values are loaded into the controls
		/// until the Load event.
		/// </summary>
		public Settings(ref Profile profile)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			this.profile = profile;
			this.Opacity = 1.0f;
		}

		private void Settings_Load(object sender, System.EventArgs e)
		{
			Y1 = SystemInformation.FixedFrameBorderSize.Height;
			Y2 = SystemInformation.CaptionHeight;
			Y = Y1 + Y2;
			X = SystemInformation.FixedFrameBorderSize.Width;

			// A missing position reads as -1 and centres the form, as does one that would put it
			// past the working area. Example: a working area 1920 wide and a form 400 wide give
			// maxWidth 1520, so a saved x of 1600 centres the form while 1500 is used as is.
			int x = profile.GetProfileInt("SettingsX", -1);
			int y = profile.GetProfileInt("SettingsY", -1);
			int maxWidth = SystemInformation.WorkingArea.Width - this.Size.Width;
			int maxHeight = SystemInformation.WorkingArea.Height - this.Size.Height;
			if ((x < 0 || y < 0) || (x > maxWidth || y > maxHeight))
			{
				this.StartPosition = FormStartPosition.CenterScreen;
			}
			else
			{
				this.StartPosition = FormStartPosition.Manual;
				this.Location = new Point(x, y);
			}
            // Devices load first, then the file-save and preference controls; each fill assigns
            // control values, so the change handlers run here and write the loaded values back to
            // the profile.
            Load_Device();
            Load_FileSave();
            Load_Preference();
            // The tab is restored last; selecting it raises tabControl1_SelectedIndexChanged,
            // which writes the same index back.
            this.tabControl1.SelectedIndex = profile.GetProfileInt("SettingsSelectedTabIndex", 0);
        }

		/// <summary>
		/// Closes the dialog; the position is saved by Settings_FormClosing.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
            this.Close();
		}

		private void Settings_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The position is written just before StoreProfile, so it is part of what that call
			// stores, together with the keys written by the change handlers.
			profile.WriteProfileInt("SettingsX", this.Location.X);
			profile.WriteProfileInt("SettingsY", this.Location.Y);
			profile.StoreProfile();
		}

		private void Settings_FormClosed(object sender, FormClosedEventArgs e)
		{
		}

		#region component designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Settings));
            this.tabSave = new System.Windows.Forms.TabPage();
            this.checkBoxEnableSaveAfterRecord = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.comboBoxFormatType = new System.Windows.Forms.ComboBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxFileSave = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.tabPreferences = new System.Windows.Forms.TabPage();
            this.label7 = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.checkBoxTimedTrackSplit = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxVOXTrackSplit = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxVOXDuration = new System.Windows.Forms.ComboBox();
            this.numericUpDownVOXLevel = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBoxVOX = new System.Windows.Forms.CheckBox();
            this.checkBoxAlarmOnLoad = new System.Windows.Forms.CheckBox();
            this.checkBoxTopMost = new System.Windows.Forms.CheckBox();
            this.numericUpDownTimedStopss = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownTimedStopmm = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownTimedStophh = new System.Windows.Forms.NumericUpDown();
            this.checkBoxTimedStop = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoStart = new System.Windows.Forms.CheckBox();
            this.checkBoxLoopPlay = new System.Windows.Forms.CheckBox();
            this.tabDevice = new System.Windows.Forms.TabPage();
            this.groupBoxPlayback = new System.Windows.Forms.GroupBox();
            this.buttonPlaybackVolume = new System.Windows.Forms.Button();
            this.comboBoxOutputDevice = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.comboBoxInputChannel = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.buttonRecordingVolume = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxInputSource = new System.Windows.Forms.ComboBox();
            this.comboBoxInputDevice = new System.Windows.Forms.ComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.button1 = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.checkBoxEnableSaveWhileRecord = new System.Windows.Forms.CheckBox();
            this.tabSave.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabPreferences.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVOXLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimedStopss)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimedStopmm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimedStophh)).BeginInit();
            this.tabDevice.SuspendLayout();
            this.groupBoxPlayback.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabSave
            // 
            this.tabSave.BackColor = System.Drawing.Color.Transparent;
            this.tabSave.Controls.Add(this.checkBoxEnableSaveWhileRecord);
            this.tabSave.Controls.Add(this.checkBoxEnableSaveAfterRecord);
            this.tabSave.Controls.Add(this.groupBox5);
            this.tabSave.Controls.Add(this.textBox2);
            this.tabSave.Controls.Add(this.label6);
            this.tabSave.Controls.Add(this.textBoxFileSave);
            this.tabSave.Controls.Add(this.label5);
            this.tabSave.Controls.Add(this.button3);
            this.tabSave.Controls.Add(this.button5);
            resources.ApplyResources(this.tabSave, "tabSave");
            this.tabSave.Name = "tabSave";
            this.tabSave.UseVisualStyleBackColor = true;
            // 
            // checkBoxEnableSaveAfterRecord
            // 
            resources.ApplyResources(this.checkBoxEnableSaveAfterRecord, "checkBoxEnableSaveAfterRecord");
            this.checkBoxEnableSaveAfterRecord.Name = "checkBoxEnableSaveAfterRecord";
            this.checkBoxEnableSaveAfterRecord.UseVisualStyleBackColor = true;
            this.checkBoxEnableSaveAfterRecord.CheckedChanged += new System.EventHandler(this.checkBoxEnableSaveAfterRecord_CheckedChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.comboBoxFormat);
            this.groupBox5.Controls.Add(this.comboBoxFormatType);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFormat.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxFormat, "comboBoxFormat");
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxFormat_SelectedIndexChanged);
            // 
            // comboBoxFormatType
            // 
            this.comboBoxFormatType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFormatType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxFormatType, "comboBoxFormatType");
            this.comboBoxFormatType.Name = "comboBoxFormatType";
            this.comboBoxFormatType.SelectedIndexChanged += new System.EventHandler(this.comboBoxFormatType_SelectedIndexChanged);
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, "textBox2");
            this.textBox2.Name = "textBox2";
            this.textBox2.TextChanged += new System.EventHandler(this.textBox2_TextChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // textBoxFileSave
            // 
            resources.ApplyResources(this.textBoxFileSave, "textBoxFileSave");
            this.textBoxFileSave.Name = "textBoxFileSave";
            this.textBoxFileSave.ReadOnly = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // tabPreferences
            // 
            this.tabPreferences.BackColor = System.Drawing.Color.Transparent;
            this.tabPreferences.Controls.Add(this.label7);
            this.tabPreferences.Controls.Add(this.textBox3);
            this.tabPreferences.Controls.Add(this.checkBoxTimedTrackSplit);
            this.tabPreferences.Controls.Add(this.groupBox1);
            this.tabPreferences.Controls.Add(this.checkBoxVOX);
            this.tabPreferences.Controls.Add(this.checkBoxAlarmOnLoad);
            this.tabPreferences.Controls.Add(this.checkBoxTopMost);
            this.tabPreferences.Controls.Add(this.numericUpDownTimedStopss);
            this.tabPreferences.Controls.Add(this.numericUpDownTimedStopmm);
            this.tabPreferences.Controls.Add(this.numericUpDownTimedStophh);
            this.tabPreferences.Controls.Add(this.checkBoxTimedStop);
            this.tabPreferences.Controls.Add(this.checkBoxAutoStart);
            this.tabPreferences.Controls.Add(this.checkBoxLoopPlay);
            resources.ApplyResources(this.tabPreferences, "tabPreferences");
            this.tabPreferences.Name = "tabPreferences";
            this.tabPreferences.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBox3
            // 
            resources.ApplyResources(this.textBox3, "textBox3");
            this.textBox3.Name = "textBox3";
            this.textBox3.TextChanged += new System.EventHandler(this.textBox3_TextChanged);
            // 
            // checkBoxTimedTrackSplit
            // 
            resources.ApplyResources(this.checkBoxTimedTrackSplit, "checkBoxTimedTrackSplit");
            this.checkBoxTimedTrackSplit.Name = "checkBoxTimedTrackSplit";
            this.checkBoxTimedTrackSplit.UseVisualStyleBackColor = true;
            this.checkBoxTimedTrackSplit.CheckedChanged += new System.EventHandler(this.checkBoxTimedTrackSplit_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxVOXTrackSplit);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboBoxVOXDuration);
            this.groupBox1.Controls.Add(this.numericUpDownVOXLevel);
            this.groupBox1.Controls.Add(this.label4);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxVOXTrackSplit
            // 
            resources.ApplyResources(this.checkBoxVOXTrackSplit, "checkBoxVOXTrackSplit");
            this.checkBoxVOXTrackSplit.Name = "checkBoxVOXTrackSplit";
            this.checkBoxVOXTrackSplit.UseVisualStyleBackColor = true;
            this.checkBoxVOXTrackSplit.CheckedChanged += new System.EventHandler(this.checkBoxVOXTrackSplit_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxVOXDuration
            // 
            this.comboBoxVOXDuration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxVOXDuration.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxVOXDuration, "comboBoxVOXDuration");
            this.comboBoxVOXDuration.Name = "comboBoxVOXDuration";
            this.comboBoxVOXDuration.SelectedIndexChanged += new System.EventHandler(this.comboBoxVOXDuration_SelectedIndexChanged);
            // 
            // numericUpDownVOXLevel
            // 
            resources.ApplyResources(this.numericUpDownVOXLevel, "numericUpDownVOXLevel");
            this.numericUpDownVOXLevel.Name = "numericUpDownVOXLevel";
            this.numericUpDownVOXLevel.ValueChanged += new System.EventHandler(this.numericUpDownVOXLevel_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // checkBoxVOX
            // 
            resources.ApplyResources(this.checkBoxVOX, "checkBoxVOX");
            this.checkBoxVOX.Name = "checkBoxVOX";
            this.checkBoxVOX.UseVisualStyleBackColor = true;
            this.checkBoxVOX.CheckedChanged += new System.EventHandler(this.checkBoxVOX_CheckedChanged);
            // 
            // checkBoxAlarmOnLoad
            // 
            resources.ApplyResources(this.checkBoxAlarmOnLoad, "checkBoxAlarmOnLoad");
            this.checkBoxAlarmOnLoad.Name = "checkBoxAlarmOnLoad";
            this.checkBoxAlarmOnLoad.UseVisualStyleBackColor = true;
            this.checkBoxAlarmOnLoad.CheckedChanged += new System.EventHandler(this.checkBoxAlarmOnLoad_CheckedChanged);
            // 
            // checkBoxTopMost
            // 
            resources.ApplyResources(this.checkBoxTopMost, "checkBoxTopMost");
            this.checkBoxTopMost.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxTopMost.Name = "checkBoxTopMost";
            this.checkBoxTopMost.UseVisualStyleBackColor = false;
            this.checkBoxTopMost.CheckedChanged += new System.EventHandler(this.checkBoxTopMost_CheckedChanged);
            // 
            // numericUpDownTimedStopss
            // 
            resources.ApplyResources(this.numericUpDownTimedStopss, "numericUpDownTimedStopss");
            this.numericUpDownTimedStopss.Name = "numericUpDownTimedStopss";
            this.numericUpDownTimedStopss.ValueChanged += new System.EventHandler(this.numericUpDownTimedStopss_ValueChanged);
            // 
            // numericUpDownTimedStopmm
            // 
            resources.ApplyResources(this.numericUpDownTimedStopmm, "numericUpDownTimedStopmm");
            this.numericUpDownTimedStopmm.Name = "numericUpDownTimedStopmm";
            this.numericUpDownTimedStopmm.ValueChanged += new System.EventHandler(this.numericUpDownTimedStopmm_ValueChanged);
            // 
            // numericUpDownTimedStophh
            // 
            resources.ApplyResources(this.numericUpDownTimedStophh, "numericUpDownTimedStophh");
            this.numericUpDownTimedStophh.Name = "numericUpDownTimedStophh";
            this.numericUpDownTimedStophh.ValueChanged += new System.EventHandler(this.numericUpDownTimedStophh_ValueChanged);
            // 
            // checkBoxTimedStop
            // 
            resources.ApplyResources(this.checkBoxTimedStop, "checkBoxTimedStop");
            this.checkBoxTimedStop.Name = "checkBoxTimedStop";
            this.checkBoxTimedStop.CheckedChanged += new System.EventHandler(this.checkBoxTimedStop_CheckedChanged);
            // 
            // checkBoxAutoStart
            // 
            resources.ApplyResources(this.checkBoxAutoStart, "checkBoxAutoStart");
            this.checkBoxAutoStart.Name = "checkBoxAutoStart";
            this.checkBoxAutoStart.CheckedChanged += new System.EventHandler(this.checkBoxAutoStart_CheckedChanged);
            // 
            // checkBoxLoopPlay
            // 
            this.checkBoxLoopPlay.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.checkBoxLoopPlay, "checkBoxLoopPlay");
            this.checkBoxLoopPlay.Name = "checkBoxLoopPlay";
            this.checkBoxLoopPlay.UseVisualStyleBackColor = false;
            this.checkBoxLoopPlay.CheckedChanged += new System.EventHandler(this.checkBoxLoopPlay_CheckedChanged);
            // 
            // tabDevice
            // 
            this.tabDevice.BackColor = System.Drawing.Color.Transparent;
            this.tabDevice.Controls.Add(this.groupBoxPlayback);
            this.tabDevice.Controls.Add(this.groupBox7);
            resources.ApplyResources(this.tabDevice, "tabDevice");
            this.tabDevice.Name = "tabDevice";
            this.tabDevice.UseVisualStyleBackColor = true;
            // 
            // groupBoxPlayback
            // 
            this.groupBoxPlayback.Controls.Add(this.buttonPlaybackVolume);
            this.groupBoxPlayback.Controls.Add(this.comboBoxOutputDevice);
            this.groupBoxPlayback.Controls.Add(this.label8);
            resources.ApplyResources(this.groupBoxPlayback, "groupBoxPlayback");
            this.groupBoxPlayback.Name = "groupBoxPlayback";
            this.groupBoxPlayback.TabStop = false;
            // 
            // buttonPlaybackVolume
            // 
            resources.ApplyResources(this.buttonPlaybackVolume, "buttonPlaybackVolume");
            this.buttonPlaybackVolume.Name = "buttonPlaybackVolume";
            this.buttonPlaybackVolume.UseVisualStyleBackColor = true;
            this.buttonPlaybackVolume.Click += new System.EventHandler(this.buttonPlaybackVolume_Click);
            // 
            // comboBoxOutputDevice
            // 
            this.comboBoxOutputDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOutputDevice.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxOutputDevice, "comboBoxOutputDevice");
            this.comboBoxOutputDevice.Name = "comboBoxOutputDevice";
            this.comboBoxOutputDevice.SelectedIndexChanged += new System.EventHandler(this.comboBoxOutputDevice_SelectedIndexChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.comboBoxInputChannel);
            this.groupBox7.Controls.Add(this.label9);
            this.groupBox7.Controls.Add(this.buttonRecordingVolume);
            this.groupBox7.Controls.Add(this.label2);
            this.groupBox7.Controls.Add(this.label1);
            this.groupBox7.Controls.Add(this.comboBoxInputSource);
            this.groupBox7.Controls.Add(this.comboBoxInputDevice);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // comboBoxInputChannel
            // 
            this.comboBoxInputChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInputChannel.FormattingEnabled = true;
            this.comboBoxInputChannel.Items.AddRange(new object[] {
            resources.GetString("comboBoxInputChannel.Items"),
            resources.GetString("comboBoxInputChannel.Items1"),
            resources.GetString("comboBoxInputChannel.Items2")});
            resources.ApplyResources(this.comboBoxInputChannel, "comboBoxInputChannel");
            this.comboBoxInputChannel.Name = "comboBoxInputChannel";
            this.comboBoxInputChannel.SelectedIndexChanged += new System.EventHandler(this.comboBoxInputChannel_SelectedIndexChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // buttonRecordingVolume
            // 
            resources.ApplyResources(this.buttonRecordingVolume, "buttonRecordingVolume");
            this.buttonRecordingVolume.Name = "buttonRecordingVolume";
            this.buttonRecordingVolume.UseVisualStyleBackColor = true;
            this.buttonRecordingVolume.Click += new System.EventHandler(this.buttonRecordingVolume_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxInputSource
            // 
            this.comboBoxInputSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInputSource.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInputSource, "comboBoxInputSource");
            this.comboBoxInputSource.Name = "comboBoxInputSource";
            this.comboBoxInputSource.SelectedIndexChanged += new System.EventHandler(this.comboBoxInputSource_SelectedIndexChanged);
            // 
            // comboBoxInputDevice
            // 
            this.comboBoxInputDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInputDevice.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInputDevice, "comboBoxInputDevice");
            this.comboBoxInputDevice.Name = "comboBoxInputDevice";
            this.comboBoxInputDevice.SelectedIndexChanged += new System.EventHandler(this.comboBoxInputDevice_SelectedIndexChanged);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabDevice);
            this.tabControl1.Controls.Add(this.tabSave);
            this.tabControl1.Controls.Add(this.tabPreferences);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.DesktopDirectory;
            resources.ApplyResources(this.folderBrowserDialog1, "folderBrowserDialog1");
            // 
            // checkBoxEnableSaveWhileRecord
            // 
            resources.ApplyResources(this.checkBoxEnableSaveWhileRecord, "checkBoxEnableSaveWhileRecord");
            this.checkBoxEnableSaveWhileRecord.Name = "checkBoxEnableSaveWhileRecord";
            this.checkBoxEnableSaveWhileRecord.UseVisualStyleBackColor = true;
            this.checkBoxEnableSaveWhileRecord.CheckedChanged += new System.EventHandler(this.checkBoxEnableSaveWhileRecord_CheckedChanged);
            // 
            // Settings
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.tabControl1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Settings_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Settings_FormClosing);
            this.LocationChanged += new System.EventHandler(this.Settings_LocationChanged);
            this.Load += new System.EventHandler(this.Settings_Load);
            this.tabSave.ResumeLayout(false);
            this.tabSave.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.tabPreferences.ResumeLayout(false);
            this.tabPreferences.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVOXLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimedStopss)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimedStopmm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimedStophh)).EndInit();
            this.tabDevice.ResumeLayout(false);
            this.groupBoxPlayback.ResumeLayout(false);
            this.groupBoxPlayback.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Disposes the designer component container along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		private void Load_FileSave()
		{
			// The folder box is read-only and changes only through button5_Click; assigning
			// textBox2 raises textBox2_TextChanged, which stores the prefix trimmed.
			textBoxFileSave.Text = profile.GetProfileString("dMyDoc");
			textBox2.Text = profile.GetProfileString("SettingsFileSaveFileNamePrefix", "QuaviNor");
            this.checkBoxEnableSaveWhileRecord.Checked = profile.GetProfileBool("EnableSaveWhileRecord", true);
            this.checkBoxEnableSaveAfterRecord.Checked = profile.GetProfileBool("EnableSaveAfterRecord", true);

			// FillType selects the stored encoding, and that selection's handler fills the quality
			// list through FillFormat.
			FillType();
		}

		/// <summary>
		/// Opens the save folder in Explorer; the path is quoted so a folder name with spaces stays
		/// one argument, and any failure to start Explorer is ignored.
		/// </summary>
		private void button3_Click(object sender, System.EventArgs e)
		{
			string strPath = profile.GetProfileString("dMyDoc");
			try
			{
				System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("explorer.exe");
				psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				psi.Arguments = "\"" + strPath + "\"";
				System.Diagnostics.Process.Start(psi);
			}
			catch
			{
			}

		}

		/// <summary>
		/// Lets the user pick the save folder starting from the stored one; the profile and the
		/// text box change only when the dialog returns OK.
		/// </summary>
		private void button5_Click(object sender, System.EventArgs e)
		{
			string strPath = profile.GetProfileString("dMyDoc");
			folderBrowserDialog1.RootFolder = Environment.SpecialFolder.Desktop;
			folderBrowserDialog1.Description = "Select a folder for File Save";
			folderBrowserDialog1.SelectedPath = strPath;
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				strPath = folderBrowserDialog1.SelectedPath;

				profile.WriteProfileString("dMyDoc", strPath);
				textBoxFileSave.Text = strPath;
			}
		}

		/// <summary>
		/// Stores the file name prefix on each keystroke with surrounding spaces removed, so "  Rec
		/// " is stored as "Rec" while the box keeps the spaces.
		/// </summary>
		private void textBox2_TextChanged(object sender, System.EventArgs e)
		{
			string strBuf = this.textBox2.Text.Trim();
			this.profile.WriteProfileString("SettingsFileSaveFileNamePrefix", strBuf);
		}
		
		/// <summary>
		/// Maps the chosen type name to an Encode value and stores it before FillFormat runs,
		/// because FillFormat and comboBoxFormat_SelectedIndexChanged both read the encoding back
		/// from the profile to decide which list and key to use.
		/// </summary>
		private void comboBoxFormatType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string strBuf = comboBoxFormatType.SelectedItem.ToString();
			switch (strBuf)
			{
				case "WAV":
					profile.WriteProfileInt("Encode", (int)Encode.PCM);
					break;
				case "WMA":
					profile.WriteProfileInt("Encode", (int)Encode.WMA);
					break;
				case "MP3":
					profile.WriteProfileInt("Encode", (int)Encode.MP3);
					break;
			}
			// When the stored quality is in the refilled list, selecting it raises
			// comboBoxFormat_SelectedIndexChanged and its RecordingFormatChanged before this
			// handler raises the event again, so listeners can receive it twice for one type
			// change.
			FillFormat();

			if (this.RecordingFormatChanged != null)
				this.RecordingFormatChanged(this, EventArgs.Empty );
		}

		/// <summary>
		/// Stores the chosen quality text under the key of the encoding now in the profile, so each
		/// encoding keeps its own choice: picking "128 kbps, stereo" while Encode is MP3 writes
		/// sMP3Format and leaves sWAVFormat as it was.
		/// </summary>
		private void comboBoxFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int enc = profile.GetProfileInt("Encode", (int)Encode.PCM);
			switch ((Encode)enc)
			{
				case Encode.PCM:
					profile.WriteProfileString("sWAVFormat", comboBoxFormat.SelectedItem.ToString());
					break;
				case Encode.WMA:
					profile.WriteProfileString("sWMAFormat", comboBoxFormat.SelectedItem.ToString());
					break;
				case Encode.MP3:
					profile.WriteProfileString("sMP3Format", comboBoxFormat.SelectedItem.ToString());
					break;
			}

			if (this.RecordingFormatChanged != null)
				this.RecordingFormatChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Rebuilds the three type names and selects the one for the stored encoding, PCM by
		/// default; that selection raises comboBoxFormatType_SelectedIndexChanged, which rewrites
		/// Encode and fills the quality list.
		/// </summary>
		private void FillType()
		{
			this.comboBoxFormatType.Items.Clear();
			this.comboBoxFormatType.BeginUpdate();
			this.comboBoxFormatType.Items.Add("WAV");
			this.comboBoxFormatType.Items.Add("WMA");
			this.comboBoxFormatType.Items.Add("MP3");
			this.comboBoxFormatType.EndUpdate();
			Encode encode = (Encode)(this.profile.GetProfileInt("Encode", (int)Encode.PCM));
			string strFormat = string.Empty;
			switch (encode)
			{
				case Encode.PCM:
					strFormat = "WAV";
					break;
				case Encode.WMA:
					strFormat = "WMA";
					break;
				case Encode.MP3:
					strFormat = "MP3";
					break;
			}
			comboBoxFormatType.SelectedItem = strFormat;
		}

		/// <summary>
		/// Fills the quality list for the stored encoding and selects the stored quality for it; a
		/// stored text that is not among the items is not selected.
		/// </summary>
		private void FillFormat()
		{
			Encode encode =(Encode)(this.profile.GetProfileInt("Encode", (int)Encode.PCM));
			string strFormat = string.Empty;
			switch (encode)
			{
				case Encode.PCM:
					strFormat = "WAV";
					break;
				case Encode.WMA:
					strFormat = "WMA";
					break;
				case Encode.MP3:
					strFormat = "MP3";
					break;
			}
			string strMsg="";
			comboBoxFormat.Items.Clear();
			if (strFormat == "WMA")
			{
				// Eighteen WMA choices with Lossless first, which is also the default.
				string[] strWMAQuality = new string[]{
														 "Lossless",
														 "320 kbps, stereo",
														 "256 kbps, stereo",
														 "192 kbps, stereo",
														 "160 kbps, stereo",
														 "128 kbps, stereo",
														 "96 kbps, stereo",
														 "80 kbps, stereo",
														 "64 kbps, stereo",
														 "48 kbps, stereo",
														 "32 kbps, stereo",
														 "20 kbps, stereo",
														 "16 kbps, stereo",
														 "12 kbps, stereo",
														 "10 kbps, mono",
														 "8 kbps, mono",
														 "5 kbps, mono",
														 "4 kbps, mono"
													 };
				comboBoxFormat.Items.AddRange(strWMAQuality);
				comboBoxFormat.SelectedItem = profile.GetProfileString("sWMAFormat", "Lossless");
			}
			else if (strFormat == "MP3")
			{
				// Thirty-four MP3 choices, each bit rate listed in stereo and then mono; the
				// default is 320 kbps stereo.
				string[] strMP3Quality = new string[] { 
														  "320 kbps, stereo",
														  "320 kbps, mono",
														  "256 kbps, stereo",
														  "256 kbps, mono",
														  "224 kbps, stereo",
														  "224 kbps, mono",
														  "192 kbps, stereo",
														  "192 kbps, mono",
														  "160 kbps, stereo",
														  "160 kbps, mono",
														  "128 kbps, stereo",
														  "128 kbps, mono",
														  "112 kbps, stereo",
														  "112 kbps, mono",
														  "96 kbps, stereo",
														  "96 kbps, mono",
														  "80 kbps, stereo",
														  "80 kbps, mono",
														  "64 kbps, stereo",
														  "64 kbps, mono",
														  "56 kbps, stereo",
														  "56 kbps, mono",
														  "48 kbps, stereo",
														  "48 kbps, mono",
														  "40 kbps, stereo",
														  "40 kbps, mono",
														  "32 kbps, stereo",
														  "32 kbps, mono",
														  "24 kbps, stereo",
														  "24 kbps, mono",
														  "16 kbps, stereo",
														  "16 kbps, mono",
														  "8 kbps, stereo",
														  "8 kbps, mono"
													  };

				comboBoxFormat.Items.AddRange(strMP3Quality);
				comboBoxFormat.SelectedItem = profile.GetProfileString("sMP3Format", "320 kbps, stereo");
			}
			else if (strFormat == "WAV")
			{
				// Seven sample rates, each listed with 16-bit and 8-bit samples in stereo and
				// mono, giving 28 entries in the order 44100 Hz 16-bit stereo, 44100 Hz 16-bit
				// mono, 44100 Hz 8-bit stereo, and so on.
				int[] samples_per = new int[]{
												  44100,
												  32000,
												  22050,
												  16000,
												  11025,
												  8000,
												  4000
											  };
				int i, j, sampleRate, channels;
				int bits;
				int size = samples_per.Length;
				for (i = 0; i < size; i++)
				{
					// bits counts bytes per sample, so 2 gives 16-bit and 1 gives 8-bit.
					for (bits = 2; bits >= 1; bits--)
					{
						for (channels = 2; channels >= 1; channels--)
						{
							fmtex.wBitsPerSample = (ushort)(bits * 8);
							fmtex.wFormatTag = WAVE_FORMAT_PCM;
							fmtex.nChannels = (ushort)channels;			// 1=mono 2=stereo
							fmtex.cbSize = 0;

							sampleRate = samples_per[i];
							fmtex.nSamplesPerSec = (uint)sampleRate;
							// Bytes per sample frame and per second: 44100 Hz, 16-bit, stereo
							// gives nBlockAlign 2*16/8 = 4 and nAvgBytesPerSec 44100*4 = 176400.
							fmtex.nBlockAlign = (ushort)((fmtex.nChannels * fmtex.wBitsPerSample) / 8);	// nBlockAlign = nChannels * 16/8
							fmtex.nAvgBytesPerSec = fmtex.nSamplesPerSec * fmtex.nBlockAlign;			// nSamplesPerSec * nBlockAlign

							if (channels == 2)
							{
								// This label is the text sWAVFormat stores, so it must keep the
								// exact form "44100 Hz, 16-bit, stereo" for a stored choice to be
								// found again.
								strMsg = samples_per[i].ToString() + " Hz, " + bits * 8  + "-bit, stereo";
							}
							else
							{
								strMsg = samples_per[i].ToString() + " Hz, " + bits * 8 + "-bit, mono";
							}
							comboBoxFormat.Items.Add(strMsg);
						}
					}
				}
				comboBoxFormat.SelectedItem = profile.GetProfileString("sWAVFormat", "44100 Hz, 16-bit, stereo");
			}
		}

		/// <summary>
		/// Loads the preference tab. Each chained assignment puts the profile value into Checked
		/// first and then uses it to enable the dependent controls, so they start in step with
		/// their checkbox.
		/// </summary>
		private void Load_Preference()
		{
			checkBoxTopMost.Checked = profile.GetProfileBool("SettingsPreferenceTopMost",false);

			// The alarm checkbox is hidden and disabled, but its stored value is still loaded into
			// it.
			checkBoxAlarmOnLoad.Enabled = false;
			checkBoxAlarmOnLoad.Visible = false;
			checkBoxAlarmOnLoad.Checked = profile.GetProfileBool("SettingsPreferenceAlarmOnLoad", false);

			checkBoxLoopPlay.Checked = profile.GetProfileBool("SettingsPreferenceLoopPlay", false);

			groupBox1.Enabled = checkBoxVOX.Checked = profile.GetProfileBool("SettingsPreferenceVOX", false);
			comboBoxVOXDuration.Items.Clear();
			// VOX durations as text: 0.2 to 4.0 in steps of 0.2, then 5.0 to 30.0 in whole steps;
			// comboBoxVOXDuration_SelectedIndexChanged parses the chosen text.
			string[] strBuf = new string[]{
											  "0.2",
											  "0.4",
											  "0.6",
											  "0.8",
											  "1.0",
											  "1.2",
											  "1.4",
											  "1.6",
											  "1.8",
											  "2.0",
											  "2.2",
											  "2.4",
											  "2.6",
											  "2.8",
											  "3.0",
											  "3.2",
											  "3.4",
											  "3.6",
											  "3.8",
											  "4.0",
											  "5.0",
											  "6.0",
											  "7.0",
											  "8.0",
											  "9.0",
											  "10.0",
											  "11.0",
											  "12.0",
											  "13.0",
											  "14.0",
											  "15.0",
											  "16.0",
											  "17.0",
											  "18.0",
											  "19.0",
											  "20.0",
											  "21.0",
											  "22.0",
											  "23.0",
											  "24.0",
											  "25.0",
											  "26.0",
											  "27.0",
											  "28.0",
											  "29.0",
											  "30.0"
										  };
			comboBoxVOXDuration.Items.AddRange(strBuf);
			comboBoxVOXDuration.SelectedItem = profile.GetProfileString("SettingsPreferenceComboBoxVOXDuration", "1.0");
			checkBoxVOXTrackSplit.Checked = profile.GetProfileBool("SettingsPreferenceVOXTrackSplit", false);

			checkBoxAutoStart.Checked = profile.GetProfileBool("SettingsPreferenceCheckBoxAutoStart", false);
			numericUpDownTimedStophh.Enabled =
				numericUpDownTimedStopmm.Enabled =
				numericUpDownTimedStopss.Enabled =
				checkBoxTimedStop.Checked = profile.GetProfileBool("SettingsPreferenceCheckBoxTimedStop", false);


			// NumericUpDown throws ArgumentOutOfRangeException for a value outside its Minimum and
			// Maximum, which come from the form resources, so stored values must stay within them.
			// The VOX level defaults to 10 and the timed stop to 0 h 1 min 0 s.
			numericUpDownVOXLevel.Value = (decimal)(profile.GetProfileInt("SettingsPreferenceNumericUpDownVOXLevel", 10));
			numericUpDownTimedStophh.Value = (decimal)(profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStophh", 0));
			numericUpDownTimedStopmm.Value = (decimal)(profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStopmm", 1));
			numericUpDownTimedStopss.Value = (decimal)(profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStopss", 0));

			label7.Enabled =
				textBox3.Enabled =
				checkBoxTimedTrackSplit.Checked = profile.GetProfileBool("SettingsPreferenceTimedTrackSplit", false);

			// The split time is kept as text, default "60", and textBox3_TextChanged stores it
			// back trimmed without checking that it is a number.
			this.textBox3.Text =profile.GetProfileString("SettingsPreferenceTimedTrackSplitTime", "60");

		}
		/// <summary>
		/// Applies top-most to this dialog at once, stores it and tells the owner through
		/// TopMostChecked.
		/// </summary>
		private void checkBoxTopMost_CheckedChanged(object sender, System.EventArgs e)
		{
			this.TopMost = checkBoxTopMost.Checked;
			this.profile.WriteProfileBool("SettingsPreferenceTopMost", this.TopMost );
			if (TopMostChecked != null)
				TopMostChecked(this, EventArgs.Empty );
		}

		private void checkBoxLoopPlay_CheckedChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileBool("SettingsPreferenceLoopPlay", checkBoxLoopPlay.Checked);
		}

		private void checkBoxAlarmOnLoad_CheckedChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileBool("SettingsPreferenceAlarmOnLoad", checkBoxAlarmOnLoad.Checked);
		}

		/// <summary>
		/// The VOX group, which holds the level, duration and VOX split controls, can be used only
		/// while VOX is checked.
		/// </summary>
		private void checkBoxVOX_CheckedChanged(object sender, System.EventArgs e)
		{
			profile.WriteProfileBool("SettingsPreferenceVOX", checkBoxVOX.Checked);
			this.groupBox1.Enabled = checkBoxVOX.Checked;

			if (VOXSelectChanged != null)
				VOXSelectChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The level is always stored; the event is raised only for changes not made through
		/// UpdateVOXLevelChange.
		/// </summary>
		private void numericUpDownVOXLevel_ValueChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileInt("SettingsPreferenceNumericUpDownVOXLevel", (int)(this.numericUpDownVOXLevel.Value));

			if (UpdatingVOXLevelChanged)
			{
				if (VOXLevelChanged != null)
					VOXLevelChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sets the VOX level from outside this form. The flag is cleared around the assignment so
		/// the ValueChanged handler stores the value without raising VOXLevelChanged back to the
		/// caller; the value must lie within the control's range.
		/// </summary>
		public void UpdateVOXLevelChange(int val)
		{
			UpdatingVOXLevelChanged = false;
			numericUpDownVOXLevel.Value = val;
			UpdatingVOXLevelChanged = true;
		}

		/// <summary>
		/// Stores the chosen duration as its text and as tenths of a second: "1.0" gives 10, "0.2"
		/// gives 2, "30.0" gives 300. The invariant culture makes '.' parse as the decimal point
		/// whatever the user's locale.
		/// </summary>
		private void comboBoxVOXDuration_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileString("SettingsPreferenceComboBoxVOXDuration", this.comboBoxVOXDuration.SelectedItem.ToString());
			int val = (int)(10M * decimal.Parse(this.comboBoxVOXDuration.SelectedItem.ToString(), System.Globalization.CultureInfo.InvariantCulture));
			this.profile.WriteProfileInt("SettingsPreferenceTimeConstant", val);
		}

		private void checkBoxVOXTrackSplit_CheckedChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileBool("SettingsPreferenceVOXTrackSplit", this.checkBoxVOXTrackSplit.Checked);
		}

		private void checkBoxAutoStart_CheckedChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileBool("SettingsPreferenceCheckBoxAutoStart", this.checkBoxAutoStart.Checked);
		}

		/// <summary>
		/// The three time fields are editable only while timed stop is checked.
		/// </summary>
		private void checkBoxTimedStop_CheckedChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileBool("SettingsPreferenceCheckBoxTimedStop", this.checkBoxTimedStop.Checked);

			this.numericUpDownTimedStophh.Enabled =
				numericUpDownTimedStopmm.Enabled =
				numericUpDownTimedStopss.Enabled = checkBoxTimedStop.Checked;		
		}

		/// <summary>
		/// Each part of the stop time is stored as its own whole number.
		/// </summary>
		private void numericUpDownTimedStophh_ValueChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileInt("SettingsPreferenceNumericUpDownTimedStophh", (int)(this.numericUpDownTimedStophh.Value));
		}

		private void numericUpDownTimedStopmm_ValueChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileInt("SettingsPreferenceNumericUpDownTimedStopmm", (int)(this.numericUpDownTimedStopmm.Value));
		}

		private void numericUpDownTimedStopss_ValueChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileInt("SettingsPreferenceNumericUpDownTimedStopss", (int)(this.numericUpDownTimedStopss.Value));
		}

		/// <summary>
		/// The label and the split time box follow the timed split checkbox.
		/// </summary>
		private void checkBoxTimedTrackSplit_CheckedChanged(object sender, System.EventArgs e)
		{
			this.profile.WriteProfileBool("SettingsPreferenceTimedTrackSplit", this.checkBoxTimedTrackSplit.Checked);

			this.label7.Enabled =
				textBox3.Enabled =
				checkBoxTimedTrackSplit.Checked;
		}

		private void textBox3_TextChanged(object sender, System.EventArgs e)
		{
			string strBuf = this.textBox3.Text.Trim();
			this.profile.WriteProfileString("SettingsPreferenceTimedTrackSplitTime", strBuf);
			
		}

		/// <summary>
		/// Snaps the form to the working area edges when it comes within 5 pixels of them or past
		/// them. Example: a right edge of 1920 and a form width of 400 move any X above 1515 to
		/// 1520, and any X below 5, negatives included, to 0. Setting Location can raise this
		/// handler again, but the snapped point then stays the same.
		/// </summary>
		private void Settings_LocationChanged(object sender, System.EventArgs e)
		{
			Point pt = this.Location;
			if (pt.X > SystemInformation.WorkingArea.Right-this.Size.Width-5) pt.X = SystemInformation.WorkingArea.Right - this.Size.Width;
			if (pt.Y > SystemInformation.WorkingArea.Bottom-this.Size.Height-5) pt.Y = SystemInformation.WorkingArea.Bottom - this.Size.Height;
			if (pt.X < 5) pt.X = 0;
			if (pt.Y < 5) pt.Y = 0;
			this.Location = pt;
		}

		/// <summary>
		/// Remembers the open tab so Settings_Load can reopen it.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			profile.WriteProfileInt("SettingsSelectedTabIndex", this.tabControl1.SelectedIndex);
		}

		/// <summary>
		/// Selects the stored input channel, the first of the three resource items by default; its
		/// handler writes the index back.
		/// </summary>
		void SelectInputChannel()
		{
			int iChannel = profile.GetProfileInt("waveInDeviceInputChannel", (int)(0));
			this.comboBoxInputChannel.SelectedIndex = iChannel;
		}
		/// <summary>
		/// Input devices are filled and selected before the channel and the output devices;
		/// selecting the input device raises comboBoxInputDevice_SelectedIndexChanged, which fills
		/// the input source list.
		/// </summary>
		void Load_Device()
		{
			FillWaveInDeviceList();
			SelectWaveInDevice();
			SelectInputChannel();
			FillWaveOutDeviceList();
			SelectWaveOutDevice();
		}
		/// <summary>
		/// Lists each wave-out device by name in device id order, so a list index equals the
		/// wave-out device id, which comboBoxOutputDevice_SelectedIndexChanged relies on.
		/// </summary>
		void FillWaveOutDeviceList()
		{
			this.comboBoxOutputDevice.Items.Clear();
			uint ulNumDevs = Mixer.MixerwaveOutGetNumDevs();
			uint ulDeviceId = 0;
			for (ulDeviceId = 0; ulDeviceId < ulNumDevs; ulDeviceId++)
			{
				Mixer.MixerOpenFromWaveOutId(ulDeviceId);
				comboBoxOutputDevice.Items.Add(Mixer.MixerwaveOutDeviceName(ulDeviceId));
				Mixer.MixerClose();
			}
		}
		/// <summary>
		/// Finds the stored output device by name, defaulting to device 0's name, and uses id 0
		/// when no device has that name. Selecting the item can raise
		/// comboBoxOutputDevice_SelectedIndexChanged, which saves the name and ids; the id and the
		/// mixer id are also written here.
		/// </summary>
		void SelectWaveOutDevice()
		{
			Mixer.MixerOpenFromWaveOutId(0);
			string strName = this.profile.GetProfileString("waveOutDeviceName", Mixer.MixerwaveOutDeviceName(0));
			Mixer.MixerClose();
			uint ulDeviceId0;
			uint ulNumDevs = Mixer.MixerwaveOutGetNumDevs();
			uint ulDeviceId = 0;
			string strName2;
			for (ulDeviceId0 = 0; ulDeviceId0 < ulNumDevs; ulDeviceId0++)
			{
				Mixer.MixerOpenFromWaveOutId(ulDeviceId0);
				strName2 = Mixer.MixerwaveOutDeviceName(ulDeviceId0);
				Mixer.MixerClose();
				if (strName.Equals(strName2))
				{
					ulDeviceId = ulDeviceId0;
					break;
				}
			}

			comboBoxOutputDevice.SelectedItem = Mixer.MixerwaveOutDeviceName(ulDeviceId);
			profile.WriteProfileInt("waveOutDeviceId", (int)ulDeviceId);

			// Mixer devices are numbered apart from wave-out devices, so the mixer is matched by
			// name, staying 0 when none matches.
			uint ulNumDevsMixer = Mixer.MixerGetNumDevs();
			uint ulDeviceIdMixer = 0;
			for (uint ulDeviceIdMixer0 = 0; ulDeviceIdMixer0 < ulNumDevsMixer; ulDeviceIdMixer0++)
			{
				Mixer.MixerOpenFromMixerId(ulDeviceIdMixer0);
				string strNameMixer = Mixer.MixerDeviceName();
				Mixer.MixerClose();
				if (strName.Equals(strNameMixer))
				{
					ulDeviceIdMixer = ulDeviceIdMixer0;
					break;
				}
			}
			profile.WriteProfileInt("waveOutMixerId", (int)ulDeviceIdMixer);

		}
		/// <summary>
		/// Lists only wave-in devices whose mixer opens, so list indexes can differ from wave-in
		/// device ids.
		/// </summary>
		void FillWaveInDeviceList()
		{
			this.comboBoxInputDevice.Items.Clear();
			uint ulNumDevs = Mixer.MixerwaveInGetNumDevs();
			uint ulDeviceId = 0;
			for (ulDeviceId = 0; ulDeviceId < ulNumDevs; ulDeviceId++)
			{
				if (Mixer.MixerOpenFromWaveInId(ulDeviceId) != MixerOpenError)
				{
					comboBoxInputDevice.Items.Add(Mixer.MixerwaveInDeviceName(ulDeviceId));
					Mixer.MixerClose();
				}
			}
		}
		/// <summary>
		/// Same name search as SelectWaveOutDevice but for input, defaulting to device 0's name;
		/// waveInDeviceId falls back to 0 when no device has the name.
		/// </summary>
		void SelectWaveInDevice()
		{
			Mixer.MixerOpenFromWaveInId(0);
			string strName = this.profile.GetProfileString("waveInDeviceName", Mixer.MixerwaveInDeviceName(0));
			Mixer.MixerClose();
			uint ulDeviceId0;
			uint ulNumDevs = Mixer.MixerwaveInGetNumDevs();
			uint ulDeviceId = 0;
			string strName2;
			for (ulDeviceId0 = 0; ulDeviceId0 < ulNumDevs; ulDeviceId0++)
			{
				Mixer.MixerOpenFromWaveInId(ulDeviceId0);
				strName2 = Mixer.MixerwaveInDeviceName(ulDeviceId0);
				Mixer.MixerClose();
				if (strName.Equals(strName2))
				{
					ulDeviceId = ulDeviceId0;
					break;
				}
			}

			// The box is set to the stored name itself; when that name is in the list, the
			// selection raises comboBoxInputDevice_SelectedIndexChanged, which saves the device
			// and fills the source list.
			comboBoxInputDevice.SelectedItem = strName;
			profile.WriteProfileInt("waveInDeviceId", (int)ulDeviceId);

			uint ulNumDevsMixer = Mixer.MixerGetNumDevs();
			uint ulDeviceIdMixer = 0;
			for (uint ulDeviceIdMixer0 = 0; ulDeviceIdMixer0 < ulNumDevsMixer; ulDeviceIdMixer0++)
			{
				Mixer.MixerOpenFromMixerId(ulDeviceIdMixer0);
				string strNameMixer = Mixer.MixerDeviceName();
				Mixer.MixerClose();
				if (strName.Equals(strNameMixer))
				{
					ulDeviceIdMixer = ulDeviceIdMixer0;
					break;
				}
			}
			profile.WriteProfileInt("waveInMixerId", (int)ulDeviceIdMixer);

		}
		/// <summary>
		/// Rebuilds both control id lists and saves the device id, name and mixer id. It then opens
		/// the device's mixer once and walks its destinations: speaker destinations give playback
		/// faders, and the wave-in destination gives the recording sources, their faders and the
		/// multiplexer.
		/// </summary>
		private void comboBoxInputDevice_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.alPControlID = new ArrayList() ;
			this.alRControlID = new ArrayList() ;

			int iInputDeviceId = comboBoxInputDevice.SelectedIndex;
			string strName = comboBoxInputDevice.SelectedItem.ToString();
			// The list leaves out devices whose mixer does not open, so the device id is found by
			// name, as SelectWaveInDevice finds it.
			for (uint ulDeviceId0 = 0; ulDeviceId0 < Mixer.MixerwaveInGetNumDevs(); ulDeviceId0++)
			{
				Mixer.MixerOpenFromWaveInId(ulDeviceId0);
				string strName2 = Mixer.MixerwaveInDeviceName(ulDeviceId0);
				Mixer.MixerClose();
				if (strName.Equals(strName2))
				{
					iInputDeviceId = (int)ulDeviceId0;
					break;
				}
			}
			// Both are stored. The name is what later loads use to find the device again, and the
			// id is passed to MixerOpenFromWaveInId.
			profile.WriteProfileInt("waveInDeviceId", iInputDeviceId );
			profile.WriteProfileString("waveInDeviceName", strName);

			// The mixer id stays 0 when no mixer has the device's name.
			uint ulNumDevsMixer = Mixer.MixerGetNumDevs();
			int iInputMixerId = 0;
			for (uint ulDeviceIdMixer0 = 0; ulDeviceIdMixer0 < ulNumDevsMixer; ulDeviceIdMixer0++)
			{
				Mixer.MixerOpenFromMixerId(ulDeviceIdMixer0);
				string strNameMixer = Mixer.MixerDeviceName();
				Mixer.MixerClose();
				if (strName.Equals(strNameMixer))
				{
					iInputMixerId = (int)ulDeviceIdMixer0;
					break;
				}
			}
			this.profile.WriteProfileInt("waveInMixerId", iInputMixerId);

			// The mixer stays open through the whole walk and is closed once at the end.
			Mixer.MixerOpenFromWaveInId((uint)iInputDeviceId);
			uint ulDestinations = Mixer.MixerNumDestinations();
			uint ulDestinationIndex = 0;

			uint ulControlID;

			for (ulDestinationIndex = 0; ulDestinationIndex < ulDestinations; ulDestinationIndex++)
			{
				// Gathers the VOLUME FADER control of each source line feeding the speakers into
				// alPControlID.
				if (Mixer.MixerDestinationName(ulDestinationIndex) == "DST_SPEAKERS")
				{
					uint ulInputConnections = Mixer.MixerDestinationNumConnections(ulDestinationIndex);
					uint ulDestinationControls = Mixer.MixerDestinationNumControls(ulDestinationIndex);
					uint ulDestinationLineID = Mixer.MixerDestinationLineID(ulDestinationIndex);
					for (uint i = 0; i < ulInputConnections; i++)
					{
						// list through the other connections to that destination, output #1...
						uint ulSourceControls = Mixer.MixerSourceNumControls(ulDestinationIndex, i);
						uint ulSourceLineID = Mixer.MixerSourceLineID(ulDestinationIndex, i);

						for (uint j = 0; j < ulSourceControls; j++)
						{
							ulControlID = Mixer.MixerControlID(ulSourceLineID, ulSourceControls, j);	// get the mixer connection's control id
							if (Mixer.MixerControlType(ulControlID) == "VOLUME FADER")
							{
								this.alPControlID.Add(ulControlID);
							}
							else if (Mixer.MixerControlType(ulControlID) == "MUTE SWITCH")
							{
							}
						}
					}
				}
				else if (Mixer.MixerDestinationName(ulDestinationIndex) == "DST_WAVEIN")
				{
					uint lDestinationConnections = Mixer.MixerDestinationNumConnections(ulDestinationIndex);
					uint ulDestinationControls = Mixer.MixerDestinationNumControls(ulDestinationIndex);
					uint ulDestinationLineID = Mixer.MixerDestinationLineID(ulDestinationIndex);
					for (uint ulDestinationControlIndex = 0; ulDestinationControlIndex < ulDestinationControls; ulDestinationControlIndex++)
					{
						ulControlID = Mixer.MixerControlID(
							ulDestinationLineID,
							ulDestinationControls,
							ulDestinationControlIndex);	// get the mixer connection's control id

						// On the multiplexer control, selects by name each source whose component
						// type is wave-out.
						if (Mixer.MixerControlType(ulControlID) == "MUX LIST")
						{
							// choose an input source with a muxbox
							for (uint i = 0; i < lDestinationConnections; i++)
							{
								string strBuf = Mixer.MixerSourceName2(ulDestinationIndex, i);
								if (Mixer.MixerSourceType(ulDestinationIndex, i) == MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT)
								{
									Mixer.MixerSelectSourceControl(ulControlID, strBuf);
								}
							}
						}
					}
					// The source list is rebuilt in connection order, so a stored source index
					// stands for the same connection on the same device.
					comboBoxInputSource.Items.Clear();
					for (uint i = 0; i < lDestinationConnections; i++)
					{
						this.comboBoxInputSource.Items.Add(Mixer.MixerSourceName2(ulDestinationIndex, i));
						uint ulSourceControls = Mixer.MixerSourceNumControls(ulDestinationIndex, i);	// list through the other connections to that destination, output #1...
						uint ulSourceLineID = Mixer.MixerSourceLineID(ulDestinationIndex, i);
						for (uint j = 0; j < ulSourceControls; j++)
						{
							ulControlID = Mixer.MixerControlID(ulSourceLineID, ulSourceControls, j);	// get the mixer connection's control id
							if (Mixer.MixerControlType(ulControlID) == "VOLUME FADER")
							{
								this.alRControlID.Add(ulControlID);
							}
						}
					}
					// The source index is stored per device, under "waveInDeviceSource_" followed
					// by the device name. Assigning it raises
					// comboBoxInputSource_SelectedIndexChanged, which selects that source on the
					// multiplexer. The stored index must lie within the list just filled.
					string strKey = "waveInDeviceSource_" + profile.GetProfileString("waveInDeviceName");
					int iDeviceSource = profile.GetProfileInt(strKey, (int)(0));
					comboBoxInputSource.SelectedIndex = iDeviceSource;
				}
			}
			Mixer.MixerClose();

		}

		/// <summary>
		/// Opens the mixer of the stored wave-in device, finds the multiplexer on its wave-in
		/// destination, selects the chosen source by name and stores its index under the per-device
		/// key.
		/// </summary>
		private void comboBoxInputSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int iInputDeviceId = profile.GetProfileInt("waveInDeviceId", 0);

			Mixer.MixerOpenFromWaveInId((uint)iInputDeviceId);
			uint ulDestinations = Mixer.MixerNumDestinations();
			uint ulDestinationIndex = 0;

			uint ulControlID;

			for (ulDestinationIndex = 0; ulDestinationIndex < ulDestinations; ulDestinationIndex++)
			{
				if (Mixer.MixerDestinationName(ulDestinationIndex) == "DST_WAVEIN")
				{
					uint lDestinationConnections = Mixer.MixerDestinationNumConnections(ulDestinationIndex);
					uint ulDestinationControls = Mixer.MixerDestinationNumControls(ulDestinationIndex);
					uint ulDestinationLineID = Mixer.MixerDestinationLineID(ulDestinationIndex);
					for (uint ulDestinationControlIndex = 0; ulDestinationControlIndex < ulDestinationControls; ulDestinationControlIndex++)
					{
						ulControlID = Mixer.MixerControlID(
							ulDestinationLineID,
							ulDestinationControls,
							ulDestinationControlIndex);	// get the mixer connection's control id

						if (Mixer.MixerControlType(ulControlID) == "MUX LIST")
						{
							string strBuf = this.comboBoxInputSource.SelectedItem.ToString();
							Mixer.MixerSelectSourceControl(ulControlID, strBuf);
							string strKey = "waveInDeviceSource_" + profile.GetProfileString("waveInDeviceName");
							profile.WriteProfileInt(strKey, this.comboBoxInputSource.SelectedIndex);
						}
					}
				}
			}
			Mixer.MixerClose();

		}

		/// <summary>
		/// If the recording mixer is already open, restores and raises its window instead of
		/// starting another copy; otherwise starts a thread that runs it and waits.
		/// </summary>
		private void buttonRecordingVolume_Click(object sender, System.EventArgs e)
		{

			if (threadMixerRecord != null && threadMixerRecord.IsAlive)
			{
				if (processMixerRecord != null)
				{
					IntPtr hwnd = processMixerRecord.MainWindowHandle;
					User32.ShowWindow(
						hwnd,
						SW_RESTORE);
					// A zero insert-after handle with SWP_NOMOVE and SWP_NOSIZE only brings the
					// window to the top of the Z order.
					User32.SetWindowPos(
						hwnd,
						IntPtr.Zero,
						0, 0, 0, 0,
						SWP_NOMOVE | SWP_NOSIZE);
				}
				return;
			}

			this.threadMixerRecord = new Thread(new ThreadStart(this.StartMixerRecord));
			this.threadMixerRecord.Start();
		}
		/// <summary>
		/// Runs on the worker thread. It tries sndvol32.exe and, if that cannot be started
		/// (Win32Exception), sndvol.exe, passing -R and -D with the stored input mixer id, e.g. "-R
		/// -D 1" for mixer 1. WaitForExit keeps the thread alive while the window is open, which is
		/// what the button checks; other failures are ignored and the process handle is closed at
		/// the end.
		/// </summary>
		private void StartMixerRecord()
		{
			System.Diagnostics.ProcessStartInfo psiRMixer;
			try
			{
				psiRMixer = new System.Diagnostics.ProcessStartInfo("sndvol32.exe");
				psiRMixer.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				psiRMixer.Arguments = "-R -D " + profile.GetProfileInt("waveInMixerId", 0);
				processMixerRecord = System.Diagnostics.Process.Start(psiRMixer);
				processMixerRecord.WaitForExit();
			}
			catch (System.ComponentModel.Win32Exception)
			{
				psiRMixer = new System.Diagnostics.ProcessStartInfo("sndvol.exe");
				psiRMixer.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				psiRMixer.Arguments = "-R -D " + profile.GetProfileInt("waveInMixerId", 0);
				try
				{
					processMixerRecord = System.Diagnostics.Process.Start(psiRMixer);
					processMixerRecord.WaitForExit();
				}
				catch
				{
				}
				finally
				{
					if (processMixerRecord != null) processMixerRecord.Close();
				}
			}
			catch
			{
			}
			finally
			{
				if (processMixerRecord != null) processMixerRecord.Close();
			}
		}

		/// <summary>
		/// Same as buttonRecordingVolume_Click, for the playback mixer.
		/// </summary>
		private void buttonPlaybackVolume_Click(object sender, System.EventArgs e)
		{

			if (threadMixerPlay != null && threadMixerPlay.IsAlive)
			{
				if (processMixerPlay != null)
				{
					IntPtr hwnd = processMixerPlay.MainWindowHandle;
					User32.ShowWindow(
						hwnd,
						SW_RESTORE);
					User32.SetWindowPos(
						hwnd,
						IntPtr.Zero,
						0, 0, 0, 0,
						SWP_NOMOVE | SWP_NOSIZE);
				}
				return;
			}

			this.threadMixerPlay = new Thread(new ThreadStart(this.StartMixerPlay));
			this.threadMixerPlay.Start();
		}
		/// <summary>
		/// Same as StartMixerRecord but passes only -D with the output mixer id, e.g. "-D 0".
		/// </summary>
		private void StartMixerPlay()
		{
			System.Diagnostics.ProcessStartInfo psiRMixer;
			try
			{
				psiRMixer = new System.Diagnostics.ProcessStartInfo("sndvol32.exe");
				psiRMixer.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				psiRMixer.Arguments = "-D " + profile.GetProfileInt("waveOutMixerId", 0);
				processMixerPlay = System.Diagnostics.Process.Start(psiRMixer);
				processMixerPlay.WaitForExit();
			}
			catch (System.ComponentModel.Win32Exception)
			{
				psiRMixer = new System.Diagnostics.ProcessStartInfo("sndvol.exe");
				psiRMixer.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				psiRMixer.Arguments = "-D " + profile.GetProfileInt("waveOutMixerId", 0);
				try
				{
					processMixerPlay = System.Diagnostics.Process.Start(psiRMixer);
					processMixerPlay.WaitForExit();
				}
				catch
				{
				}
				finally
				{
					if (processMixerPlay != null) processMixerPlay.Close();
				}
			}
			catch
			{
			}
			finally
			{
				if (processMixerPlay != null) processMixerPlay.Close();
			}
		}

		/// <summary>
		/// The list index is used as the wave-out device id, which holds because
		/// FillWaveOutDeviceList lists each device in id order; the mixer id is found by name and
		/// is 0 when none matches.
		/// </summary>
		private void comboBoxOutputDevice_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int iDeviceId = comboBoxOutputDevice.SelectedIndex;
			string strName = comboBoxOutputDevice.SelectedItem.ToString();

			uint ulNumDevs = Mixer.MixerGetNumDevs();
			uint ulDeviceIdMixer = 0;
			for (uint ulDeviceIdMixer0 = 0; ulDeviceIdMixer0 < ulNumDevs; ulDeviceIdMixer0++)
			{
				Mixer.MixerOpenFromMixerId(ulDeviceIdMixer0);
				string strName2 = Mixer.MixerDeviceName();
				Mixer.MixerClose();
				if (strName.Equals(strName2))
				{
					ulDeviceIdMixer = ulDeviceIdMixer0;
					break;
				}
			}

			profile.WriteProfileInt("waveOutMixerId", (int)ulDeviceIdMixer);
			profile.WriteProfileInt("waveOutDeviceId", iDeviceId);
			profile.WriteProfileString("waveOutDeviceName", strName);

		}

		/// <summary>
		/// Stores the channel as its position among the three resource items.
		/// </summary>
		private void comboBoxInputChannel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			profile.WriteProfileInt("waveInDeviceInputChannel", comboBoxInputChannel.SelectedIndex);
		}

        /// <summary>
        /// Each save option checkbox stores its own key; both default to true on load.
        /// </summary>
        private void checkBoxEnableSaveWhileRecord_CheckedChanged(object sender, EventArgs e)
        {
			profile.WriteProfileBool("EnableSaveWhileRecord", this.checkBoxEnableSaveWhileRecord.Checked);
        }

        private void checkBoxEnableSaveAfterRecord_CheckedChanged(object sender, EventArgs e)
        {
			profile.WriteProfileBool("EnableSaveAfterRecord", this.checkBoxEnableSaveAfterRecord.Checked);
        }
	}
}
