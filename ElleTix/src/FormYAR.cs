/*
 * Runs the skinned main window of an audio recorder and player. It builds the background from an
 * embedded image, lays out custom meters, sliders, buttons and labels on it, and drives Recorder,
 * Player and a FileWrite writer through delegates. Recording goes from RecordStart, which opens a
 * timestamped file and starts input, through RecorderWaveInDataFunc, which meters each buffer and
 * applies channel copy, pause, timed stop, VOX and track splits before writing, and ends in
 * ClickStop and RecordStop. Playback goes from FileOpen and ClickPlay to the WaveOut callbacks,
 * which move the meters, seek bar and seven-segment display. The RECORD, PLAY, OPEN and
 * RecordedButOpenForPlay flags are shared by the UI thread, worker threads and callbacks, and they
 * decide the button layout passed to ButtonStates. Dialogs and mode switches are deferred through
 * menuItemToStart and a one-shot timer, and settings are read from the profile again at the point
 * of use.
 */
using System;
using System.IO;
using System.Drawing;                                           // Bitmap
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QuaviNor.Data;
using QuaviNor.Win32;
using QuaviNor.Reg;
using File = System.IO.File;

namespace QuaviNor
{
    /// <summary>
    /// Summary description for FormMain.
    /// </summary>
    public class FormYAR: System.Windows.Forms.Form
    {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The seek bar. WaveOutFileOpenFunc sets its range, and its position follows playback
		/// except while bUpdateSlider1 is false because the thumb is held.
		/// </summary>
		private QuaviNor.Windows.Forms.yySlider slider1;
		/// <summary>
		/// Sets the VOX threshold on the same 0-100 log scale that the peak label uses. Each move
		/// is written to the profile at once.
		/// </summary>
		private QuaviNor.Windows.Forms.yySlider sliderVOX;
		/// <summary>
		/// Left level meter, fed raw levels by both the recorder data callback and the player done
		/// callback. vuMeter2 below takes the right channel the same way.
		/// </summary>
		private QuaviNor.Windows.Forms.yyVUMeter vuMeter1;
		private QuaviNor.Windows.Forms.yyVUMeter vuMeter2;
        /// <summary>
        /// Shows a time value. While recording, nShowRunningTime picks which counter it gets.
        /// During playback it gets the player position.
        /// </summary>
        private QuaviNor.Windows.Forms.SevenSegment sevenSegment1;

        // Menu
		private QuaviNor.Windows.Forms.yyButton buttonMinimize;
        private QuaviNor.Windows.Forms.yyButton buttonExit;
		private QuaviNor.Windows.Forms.yyButton buttonMenu;
		private QuaviNor.Windows.Forms.yyButton buttonFileOpen;
		private QuaviNor.Windows.Forms.yyButton buttonFileSave;
		private QuaviNor.Windows.Forms.yyButton buttonFileClose;
		private QuaviNor.Windows.Forms.yyButton buttonPlay;
		private QuaviNor.Windows.Forms.yyButton buttonPause;
		private QuaviNor.Windows.Forms.yyButton buttonStop;
		private QuaviNor.Windows.Forms.yyButton buttonRec;
		private System.Windows.Forms.Label labelFormat;
		private System.Windows.Forms.Label labelFilename;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem aboutQuaviNorAudioRecorderToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem onlineHelpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem recordedFilesToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.Label labelInstance;
		private System.Windows.Forms.Label labelPeak;
		private System.Windows.Forms.Label labelVOX;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem modeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem standardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dualMonoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeShiftToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem purchaseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenseeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyEXEToDesktopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startAnotherInstanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem opacityToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_alwaysOnTop;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem20Percent;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem40Percent;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem60Percent;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem80Percent;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem100Percent;
        /// <summary>
        /// One-shot dispatcher. Each starter sets menuItemToStart and starts the timer, and the
        /// tick runs the named action on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer timerMenuItem;

        /// <summary>
        /// Profile registry.
        /// </summary>
        private Profile profile = null;
        /// <summary>
        /// Second profile, read for the title suffix, the reminder box, the registration form and
        /// the purchase link. It is passed on by reference to the registration form.
        /// </summary>
        private Profile profileMain = null;

        /// <summary>
        /// Mouse Point
        /// </summary>
        private Point mouse_offset;
        /// <summary>
        /// X and Y are set once in the constructor from system metrics and are not changed
        /// afterwards.
        /// </summary>
        private int X = 0;
        private int Y = 0;
        /// <summary>
        /// X and Y are the border and border-plus-caption sizes that the window Region clips off.
        /// Drag snapping and the saved-position check depend on them.
        /// </summary>
        private int Y1 = 0;
        private int Y2 = 0;

        /// <summary>
        /// Writer
        /// </summary>
        FileWrite Writer;

        /// <summary>
        /// Reader
        /// </summary>
        FileRead Reader;

        /// <summary>
        /// Track Split
        /// </summary>
        private bool bRecSplit = false;

        /// <summary>
        /// Player flag.
        /// </summary>
        private bool PLAY = false;

        /// <summary>
        /// Open flag.
        /// </summary>
        private bool OPEN = false;

        /// <summary>
        /// Record flag.
        /// </summary>
        private bool RECORD = false;

        /// <summary>
        /// RecordedButOpenForPlay flag.
        /// </summary>
        private bool RecordedButOpenForPlay = false;

        /// <summary>
        /// Update Slider1 Position or not.
        /// </summary>
        private bool bUpdateSlider1 = true;

        /// <summary>
        /// Enable Save button after record or not.
        /// </summary>
        private bool enableSaveAfterRecord = true;

        /// <summary>
        /// Enable Save button while record or not.
        /// </summary>
        private bool enableSaveWhileRecord = true;

        /// <summary>
        /// Settings
        /// </summary>
        Settings settingsPage = null;
        /// <summary>
        /// Thread that hosts the Settings dialog. It is checked with IsAlive so a second click
        /// reuses the running dialog, and it is aborted when the form closes.
        /// </summary>
        System.Threading.Thread threadSettings = null;

        /// <summary>
        /// Show which Running Time
        /// </summary>
        private int nShowRunningTime = 2;  // 0-track01, 1-Session, 2-track
        
        // Main Background
        private Bitmap bitmap;
        /// <summary>
        /// The composed 356 x 230 background. FormYAR_Paint draws it, and each skinned control gets
        /// it as its background image.
        /// </summary>
        private Bitmap bitmapDraw;
        /// <summary>
        /// Destination of the left strip. rectDraw below is the destination of the left bottom
        /// strip. Both keep their constructor values.
        /// </summary>
        private Rectangle rect;
        private Rectangle rectDraw;

        /// <summary>
        /// WaveOutOpen, WaveOutDone, WaveOutClose, WaveOutFileOpen, WaveOutFileClose Functions.
        /// </summary>
        DELEGATE delegateWaveOutOpenFunc;           // Callback: WAVEOUTOPEN
        /// <summary>
        /// Each delegate is stored in a field, so the instance handed to Player in
        /// RecorderPlayerDelegateInit stays referenced by the form for its whole life.
        /// </summary>
        DELEGATE delegateWaveOutDoneFunc;           // Callback: WAVEOUTDONE
        DELEGATE delegateWaveOutCloseFunc;          // Callback: WAVEOUTCLOSE
        DELEGATE dgOutFileOpenFunc;                 // Callback: WAVEOUTFILEOPEN
        DELEGATE delegateWaveOutFileCloseFunc;      // Callback: WAVEOUTFILECLOSE

        /// <summary>
        /// Delegate for GetProfileInt, WriteProfileInt, GetProfileString, WriteProfileString Functions.
        /// </summary>
        GetIntFPTR dgGetInt = null;
        /// <summary>
        /// These wrap the form's own profile methods so Recorder can read and write settings
        /// through the same profile the form uses.
        /// </summary>
        WriteIntFPTR dgWriteInt = null;
        GetStringFPTR dgGetString = null;
        WriteStringFPTR dgWriteString = null;

        /// <summary>
        /// Delegate for Recorder WaveIn Open, Data, Stop Functions.
        /// </summary>
        CALLBACKPROC dgRecorderWaveInOpenFunc;
        /// <summary>
        /// Receives every input buffer with its length and a parameter block that carries levels
        /// and position.
        /// </summary>
        CALLBACKBUFFER dgRecorderWaveInDataFunc;
        CALLBACKPROC dgRecorderWaveInStopFunc;

        /// <summary>
        /// Timed Recording
        /// </summary>
        private long TimedRecordStop;
        /// <summary>
        /// Read from the profile on each Click_Rec. When true, the data callback stops recording
        /// once totalRecordedTime passes TimedRecordStop seconds.
        /// </summary>
        private bool TimedStop = false;

        /// <summary>
        /// VOX
        /// </summary>
        private long TimeConstant = 0;
        /// <summary>
        /// TimeConstant above is the VOX hold still left and TimeConstantValue the full hold, both
        /// in 100-ns units. A negative TimeConstant means the silence has lasted longer than the
        /// hold.
        /// </summary>
        private long TimeConstantValue;
        /// <summary>
        /// VOX threshold on the 0-100 log scale. The data callback compares it with each channel's
        /// level, and either channel reaching it counts as sound.
        /// </summary>
        private int Vox = 0;

        /// <summary>
        /// Recorded But Not Saved Yet
        /// </summary>
        private bool bRecordedButNotSavedYet = false;

        /// <summary>
        /// VOX Track Split
        /// </summary>
        private bool bTrackSplit = false;

        /// <summary>
        /// Recorded Bytes Count, Track 01
        /// </summary>
        private long totalRecordedBytes;
        /// <summary>
        /// Times are in 100-ns units (10,000,000 per second). These two are the session totals; the
        /// track counters follow below.
        /// </summary>
        private long totalRecordedTime;

        /// <summary>
        /// Recorded Bytes Count, current track
        /// </summary>
        private long trackRecordedBytes;
        /// <summary>
        /// Reset by RecordStart and after each split. It drives the timed split limit, the
        /// one-second delete rule and display mode 2.
        /// </summary>
        private long trackRecordedTime;

        /// <summary>
        /// One Time Out Second
        /// </summary>
        uint every1Sec = 0;
        /// <summary>
        /// Shared by the recorder and player callbacks.
        /// </summary>
        int peakLevel = 0;
        /// <summary>
        /// Counts buffers without a new peak, modulo 55, and is never reset. When it wraps to 0 the
        /// held peak falls to the current level.
        /// </summary>
        int peakLevelDelayCount = 0;

        /// <summary>
        /// Bitrate
        /// </summary>
        private uint nBitrate = 0;

        /// <summary>
        /// Bitrate
        /// </summary>
        private long nAvgBytesPerSec = 176400;
        /// <summary>
        /// The defaults match 44100 Hz, 16-bit stereo: 2 * 44100 * 2 = 176400 bytes/s.
        /// </summary>
        private ushort nChannels = 2;
        /// <summary>
        /// Set by RecordStart from the chosen format. RecorderWaveInDataFunc reads nBit to choose
        /// between 4-byte and 2-byte frames when copying a channel.
        /// </summary>
        private uint nHz = 44100;
        private ushort nBit = 16;

        // Record Memory to Disk Pause
        private bool RECORDPAUSE = false;

        /// <summary>
        /// Allow File Save
        /// </summary>
        string AllowManualSaveFileName = String.Empty;

        /// <summary>
        /// menuItem to Auto Start
        /// </summary>
        string menuItemToStart = String.Empty;

        /// <summary>
        /// Close the main form after a child mode exits.
        /// </summary>
        private bool bClose = false;

        /// <summary>
        /// Builds the skinned window and hands startup to timerMenuItem with "Load". The form stays
        /// hidden and minimized until StartStandard shows it.
        /// </summary>
        public FormYAR(ref Profile profile, ref Profile profileMain)
        {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            //
            this.profile = profile;
            // Both profiles are held for the form's lifetime. The Settings dialog and the mode
            // forms receive profile again by reference, so they share one set of settings.
            this.profileMain = profileMain;

            // FormText
            string productVersion = Application.ProductVersion;
            int pos = productVersion.LastIndexOf('.');
            // Drops the last version part, so "a.b.c.d" becomes "a.b.c". ProductVersion must
            // contain a dot, or Remove(-1) throws.
            string version = productVersion.Remove(pos);
            this.Text = string.Format("{0} {1}", Application.ProductName, version);
            // An instance number above 1 is added to the title and also shown in labelInstance.
            int nInstance = profile.GetProfileInt("nInstance", 1);
            if (nInstance > 1)
            {
                this.Text = string.Format("{0} ({1})", this.Text, nInstance);
            }
            // The same title rule is rebuilt in LicenseKey after the registration form closes, so
            // a change to these entries shows there too.
            if ((profileMain.GetProfileString("t3").Equals("t3")) && (profileMain.GetProfileString("s4") != "s4"))
            {
                this.Text += ": Trial Expired!";
            }

            // Load Main background
            TopMost = profile.GetProfileBool("SettingsPreferenceTopMost", false);
            // Bitmap(Type, string) loads the image as an embedded resource found next to this
            // form's type.
            bitmap = new Bitmap(this.GetType(), "YAR.png");
            // The window is 356 x 230. It holds the leftmost and rightmost 178 x 220 strips of the
            // image side by side, with the bottom 10 rows of each side below them, so the source
            // image may be wider or taller than the window.
            rect = new Rectangle(0, 0, 178, 220);
            Rectangle rect2 = new Rectangle(178, 0, 178, 220);
            bitmapDraw = new Bitmap(356, 230);
            Graphics g = Graphics.FromImage(bitmapDraw);
            g.DrawImage(bitmap, rect, 0, 0, 178, 220, GraphicsUnit.Pixel);
            // The source x is bitmap.Width - 178, so the right strip always comes from the image's
            // right edge. With a 400-pixel-wide image it starts at x 222.
            g.DrawImage(bitmap, rect2, bitmap.Width-178, 0, 178, 220, GraphicsUnit.Pixel);

            rectDraw = new Rectangle(0, 220, 178, 10);
            Rectangle rect2Draw = new Rectangle(178, 220, 178, 10);
            // The bottom rows come from bitmap.Height - 10. With a 240-pixel-tall image that is
            // row 230, placed at row 220 of the composed bitmap.
            g.DrawImage(bitmap, rectDraw, 0, bitmap.Height - 10, 178, 10, GraphicsUnit.Pixel);
            g.DrawImage(bitmap, rect2Draw, bitmap.Width - 178, bitmap.Height - 10, 178, 10, GraphicsUnit.Pixel);

            g.Dispose();

            //
            Y1 = SystemInformation.FixedFrameBorderSize.Height;
            Y2 = SystemInformation.CaptionHeight;
            // Y is the distance from the window's top edge to the client area. With a border of 3
            // and a caption of 22, Y is 25 and the window is 356 + 6 wide and 230 + 25 + 3 tall.
            Y = Y1 + Y2;
            X = SystemInformation.FixedFrameBorderSize.Width;
            // The window grows by both side borders, the caption and the bottom border, so the
            // client area fits the image exactly.
            Size = bitmapDraw.Size + new Size(2 * X, Y + Y1);

            // Attain WindowRectangle Region for clipping
            Rectangle rd = new Rectangle(X, Y, ClientSize.Width, ClientSize.Height);
            // The region is given in window coordinates and starts at (X, Y), so everything
            // outside the client area, border and caption included, is cut away and the window
            // shows only the image.
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.AddRectangle(rd);

            bool bClip = true;
            if (bClip)
            {
                Region = new Region(gp);
            }
            Opacity = 1.0;

            // Delete System Menu: Size and Maximize
            IntPtr hMenu = User32.GetSystemMenu(this.Handle, false);
            User32.DeleteMenu(hMenu, 0xF000, MENU.MF_BYCOMMAND);       // SC_SIZE
            User32.DeleteMenu(hMenu, 0xF030, MENU.MF_BYCOMMAND);       // SC_MAXIMIZE

            // Writer
            Writer = new FileWrite();

            // Reader
            Reader = new FileRead();

            // yyVUMeter
            vuMeter1 = new QuaviNor.Windows.Forms.yyVUMeter();
            vuMeter1  .Level = 0;
            vuMeter1  .Name = "vuMeter1";
            vuMeter1  .Location = new Point(30, 50);
            // The meter's size comes from its own image. vuMeter2 below reuses the same size.
            vuMeter1  .Size = new Size(vuMeter1.ImageWidth, vuMeter1.ImageHeight);
            vuMeter1  .TimerOn = true;
            // Each skinned control gets the composed background, so its transparent parts show the
            // matching piece of the image.
            vuMeter1  .SetBackGroundImage(bitmapDraw);

            vuMeter2 = new QuaviNor.Windows.Forms.yyVUMeter();
            vuMeter2  .Level = 0;
            vuMeter2  .Name = "vuMeter2";
            vuMeter2  .Location = new Point(30, 65);
            // vuMeter2 takes vuMeter1's image size; both meters share one skin.
            vuMeter2  .Size = new Size(vuMeter1.ImageWidth, vuMeter1.ImageHeight);
            vuMeter2  .TimerOn = true;
            vuMeter2.SetBackGroundImage(bitmapDraw);

            // SevenSegment[6]
            sevenSegment1 = new QuaviNor.Windows.Forms.SevenSegment();
            sevenSegment1.DisplayMode = 0;
            sevenSegment1.Name = "sevenSegment1";
            sevenSegment1.SetValue = 0;
            sevenSegment1.TabIndex = 10;
            sevenSegment1.TotalPosition = 0;
            sevenSegment1.TotalTime = 0;
            sevenSegment1.DisplayMode = 0;
            sevenSegment1.Location = new System.Drawing.Point(208, 57);
            sevenSegment1.Size = new System.Drawing.Size(102, 23);
            sevenSegment1.SetBackGroundImage(bitmapDraw);
            //
            sevenSegment1.BackColor = Color.Navy;
            sevenSegment1.ForeColor = Color.MistyRose;

            // yySlider1
            slider1 = new QuaviNor.Windows.Forms.yySlider();
            slider1.Maximum = 100;
            slider1.Minimum = 0;
            slider1.Name = "slider1";
            slider1.PlusMinus = false;
            slider1.Position = 0;
            slider1.TabIndex = 13;
            slider1.Location = new System.Drawing.Point(176, 90);
            slider1.SetBackGroundImage(bitmapDraw);
            slider1.PositionGrabbed += new EventHandler(slider1_PositionGrabbed);
            slider1.PositionChanged += new EventHandler(slider1_PositionChanged);
            slider1.PositionReleased += new EventHandler(slider1_PositionReleased);

            // yySliderVOX
            sliderVOX = new QuaviNor.Windows.Forms.yySlider();
            // Only this slider is given separate channel and thumb images here.
            sliderVOX.LoadSliderImage("VOXChannel.png", "VOXThumb.png");
            sliderVOX.Maximum = 100;
            sliderVOX.Minimum = 0;
            sliderVOX.Name = "sliderVOX";
            sliderVOX.PlusMinus = false;
            // The VOX slider and label start from the stored level and stay in step with it
            // through the profile.
            sliderVOX.Position = profile.GetProfileInt("SettingsPreferenceNumericUpDownVOXLevel",0);
            sliderVOX.TabIndex = 14;
            sliderVOX.Location = new System.Drawing.Point(20, 78);
            sliderVOX.SetBackGroundImage(bitmapDraw);
            sliderVOX.PositionGrabbed += new EventHandler(sliderVOX_PositionGrabbed);
            sliderVOX.PositionChanged += new EventHandler(sliderVOX_PositionChanged);
            sliderVOX.PositionReleased += new EventHandler(sliderVOX_PositionReleased);
            // Hidden unless VOX is enabled. settingsPage_VOXSelectChanged shows or hides it
            // together with labelVOX.
            sliderVOX.Visible = profile.GetProfileBool("SettingsPreferenceVOX", false);

            // Minimize
            buttonMinimize = new QuaviNor.Windows.Forms.yyButton();
            buttonMinimize.ButtonClick += new System.EventHandler(Click_Minimize);
            buttonMinimize.Location = new System.Drawing.Point(302, 9);
            buttonMinimize.Size = new System.Drawing.Size(15, 10);
            buttonMinimize.yyButtonType = 1;

            // Exit
            buttonExit = new QuaviNor.Windows.Forms.yyButton();
            buttonExit.ButtonClick += new System.EventHandler(Click_Exit);
            buttonExit.Location = new System.Drawing.Point(325, 9);
            buttonExit.Size = new System.Drawing.Size(15, 10);
            buttonExit.yyButtonType = 2;

            // Menu
            buttonMenu = new QuaviNor.Windows.Forms.yyButton();
            buttonMenu.ButtonClick += new System.EventHandler(Click_Menu);
            buttonMenu.Location = new System.Drawing.Point(20, 9);
            buttonMenu.Size = new System.Drawing.Size(20, 20);
            buttonMenu.yyButtonType = 0;

            // FileOpen
            buttonFileOpen = new QuaviNor.Windows.Forms.yyButton();
            buttonFileOpen.ButtonClick += new System.EventHandler(Click_FileOpen);
            buttonFileOpen.Size = new System.Drawing.Size(40, 25);
            buttonFileOpen.yyButtonType = 9;

            // FileSave
            buttonFileSave = new QuaviNor.Windows.Forms.yyButton();
            buttonFileSave.ButtonClick += new System.EventHandler(Click_FileSave);
            buttonFileSave.Size = new System.Drawing.Size(40, 25);
            buttonFileSave.yyButtonType = 10;

            // FileClose
            buttonFileClose = new QuaviNor.Windows.Forms.yyButton();
            buttonFileClose.ButtonClick += new System.EventHandler(Click_FileClose);
            buttonFileClose.Size = new System.Drawing.Size(40, 25);
            buttonFileClose.yyButtonType = 11;

            // Play
            buttonPlay = new QuaviNor.Windows.Forms.yyButton();
            buttonPlay.ButtonClick += new System.EventHandler(Click_Play);
            buttonPlay.Size = new System.Drawing.Size(40, 25);
            buttonPlay.yyButtonType = 4;

            // Pause
            buttonPause = new QuaviNor.Windows.Forms.yyButton();
            buttonPause.ButtonClick += new System.EventHandler(Click_Pause);
            buttonPause.Size = new System.Drawing.Size(40, 25);
            buttonPause.yyButtonType = 7;

            // Stop
            buttonStop = new QuaviNor.Windows.Forms.yyButton();
            buttonStop.ButtonClick += new System.EventHandler(Click_Stop);
            buttonStop.Size = new System.Drawing.Size(40, 25);
            buttonStop.yyButtonType = 12;

            // yyButtonRec
            buttonRec = new QuaviNor.Windows.Forms.yyButton();
            buttonRec.ButtonClick += new System.EventHandler(Click_Rec);
            buttonRec.Size = new System.Drawing.Size(40, 25);
            buttonRec.yyButtonType = 3;

            // All to Controls
            this.Controls.Add(this.vuMeter1);
            this.Controls.Add(this.vuMeter2);
            this.Controls.Add(this.sevenSegment1);
            this.Controls.Add(this.slider1);
            this.Controls.Add(this.sliderVOX);

            this.Controls.Add(this.buttonFileSave);
            this.Controls.Add(this.buttonRec);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonPause);
            this.Controls.Add(this.buttonPlay);
            this.Controls.Add(this.buttonFileClose);
            this.Controls.Add(this.buttonFileOpen);
            this.Controls.Add(this.buttonMenu);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonMinimize);

            // yyButton
            int Y22 = 135;
            int Y42 = 175;
            int X2 = 10;
            // The transport buttons sit on one row 70 pixels apart: Rec at 50, Play 120, Pause 190
            // and Stop 260. The file buttons sit on a second row at 80, 150 and 220.
            buttonRec.Location = new Point(X2 + 40, Y22);
            buttonPlay.Location = new Point(X2 + 110, Y22);
            buttonPause.Location = new Point(X2 + 180, Y22);
            buttonStop.Location = new Point(X2 + 250, Y22);
            buttonFileOpen.Location = new Point(X2 + 70, Y42);
            buttonFileSave.Location = new Point(X2 + 140, Y42);
            buttonFileClose.Location = new Point(X2 + 210, Y42);

            // Label
            labelTitle.Location = new System.Drawing.Point(85, 14);
            labelTitle.BackColor = Color.Transparent;
            labelTitle.ForeColor = Color.Blue;
            labelTitle.Font = new Font("Verdana", 14, FontStyle.Bold, GraphicsUnit.Pixel);
            labelTitle.Text = Application.ProductName;

            labelInstance.Location = new System.Drawing.Point(315, 39);
            labelInstance.BackColor = Color.Transparent;
            labelInstance.ForeColor = Color.Indigo;
            labelInstance.Font = new Font("Verdana", 14, FontStyle.Bold, GraphicsUnit.Pixel);
            labelInstance.Text = "";
            if (nInstance > 1)
            {
                labelInstance.Text = String.Format("{0}", nInstance);
            }

            labelFormat.Location = new System.Drawing.Point(23, 90);
            labelFormat.BackColor = Color.Transparent;
            labelFormat.ForeColor = Color.DarkGray;
            labelFormat.Font = new Font("Verdana", 10, FontStyle.Regular, GraphicsUnit.Pixel);
            labelFormat.Text = "";

            labelFilename.Location = new System.Drawing.Point(23, 108);
            // The width is fixed from the client width less 33. With AutoSize off and AutoEllipsis
            // on, a long file name is cut with an ellipsis.
            labelFilename.Size = new System.Drawing.Size(ClientSize.Width-33, 16);
            labelFilename.BackColor = Color.Transparent;
            labelFilename.ForeColor = Color.DarkBlue;
            labelFilename.Font = new Font("Verdana", 12, FontStyle.Regular, GraphicsUnit.Pixel);
            labelFilename.Text = "";
            labelFilename.AutoSize = false;
            labelFilename.AutoEllipsis = true;

            labelPeak.Location = new Point(140, 56);
            labelPeak.BackColor = Color.Transparent;
            labelPeak.ForeColor = Color.DarkGray;
            labelPeak.Font = new Font("Verdana", 11, FontStyle.Regular, GraphicsUnit.Pixel);
            labelPeak.Text = "";
            labelPeak.Visible = true;

            labelVOX.Location = new Point(140, 76);
            labelVOX.BackColor = Color.Transparent;
            labelVOX.ForeColor = Color.DarkBlue;
            labelVOX.Font = new Font("Verdana", 11, FontStyle.Regular, GraphicsUnit.Pixel);
            labelVOX.Text = "";
            labelVOX.Visible = profile.GetProfileBool("SettingsPreferenceVOX", false);

            // Vox and the label start from the stored level, the same value the VOX slider was
            // given above.
            Vox = profile.GetProfileInt("SettingsPreferenceNumericUpDownVOXLevel", 0);
            labelVOX.Text = Vox.ToString();

            // CreateMyDoc
            string myDoc = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string defaultMyDoc = Path.Combine(myDoc, Application.ProductName);
            // A stored folder wins over the default under Documents. RecordStart, RecordedFiles
            // and the data path read dMyDoc again later.
            string dMyDoc = profile.GetProfileString("dMyDoc", defaultMyDoc);

            // The folder read (the stored one, or the default) is left in the profile for the later
            // readers. If it is missing, the default folder under Documents is stored and created
            // instead. The stored folder itself is not recreated.
            profile.WriteProfileString("dMyDoc", dMyDoc);
            DirectoryInfo dirToWrite = new DirectoryInfo(dMyDoc);
            if (!dirToWrite.Exists)
            {
                profile.WriteProfileString("dMyDoc", defaultMyDoc);

                DirectoryInfo diMyDoc = new DirectoryInfo(defaultMyDoc);
                if (!diMyDoc.Exists)
                {
                    diMyDoc.Create();
                    diMyDoc.Refresh();
                }
            }

            // Player and Recorder
            Player.PlayerCreate();
            // Both engines are created here, but they get their callbacks only when StartStandard
            // calls RecorderPlayerDelegateInit.
            Recorder.RecorderCreate();

            // Delegate of CallBack Functions
            delegateWaveOutOpenFunc = new DELEGATE(WaveOutOpenFunc);
            delegateWaveOutDoneFunc = new DELEGATE(WaveOutDoneFunc);
            delegateWaveOutCloseFunc = new DELEGATE(WaveOutCloseFunc);
            dgOutFileOpenFunc = new DELEGATE(WaveOutFileOpenFunc);
            delegateWaveOutFileCloseFunc = new DELEGATE(WaveOutFileCloseFunc);

            // Get and Write Profile
            dgGetInt = new GetIntFPTR(GetProfileInt);
            // These four delegates are passed to Recorder, so its reads and writes of settings
            // reach this profile.
            dgWriteInt = new WriteIntFPTR(WriteProfileInt);
            dgGetString = new GetStringFPTR(GetProfileString);
            dgWriteString = new WriteStringFPTR(WriteProfileString);

            // Delegate for Recorder WaveIn Open, Data, Stop Functions.
            dgRecorderWaveInOpenFunc = new CALLBACKPROC(RecorderWaveInOpenFunc);
            dgRecorderWaveInDataFunc = new CALLBACKBUFFER(RecorderWaveInDataFunc);
            dgRecorderWaveInStopFunc = new CALLBACKPROC(RecorderWaveInStopFunc);

            // Set Opacity
            HandleOpacity();

            // EnableSaveButton
            HandleEnableSaveButton();

            // ShowWindow
            ShowInTaskbar = false;
            // Starts minimized and off the taskbar. FormYAR_Load hides it, and StartStandard later
            // shows it, restores Normal state and puts it back on the taskbar.
            WindowState = FormWindowState.Minimized;

            //
            menuItemToStart = "Load";
            // The first tick runs HandleLoad after the constructor and Load have returned, so the
            // mode dialogs open from the running message loop.
            timerMenuItem.Start();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormYAR));
            this.labelFormat = new System.Windows.Forms.Label();
            this.labelFilename = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.modeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.standardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dualMonoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeShiftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recordedFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.onlineHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.purchaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutQuaviNorAudioRecorderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.opacityToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem20Percent = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem40Percent = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem60Percent = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem80Percent = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem100Percent = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_alwaysOnTop = new System.Windows.Forms.ToolStripMenuItem();
            this.startAnotherInstanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyEXEToDesktopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.labelInstance = new System.Windows.Forms.Label();
            this.labelPeak = new System.Windows.Forms.Label();
            this.labelVOX = new System.Windows.Forms.Label();
            this.timerMenuItem = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelFormat
            // 
            this.labelFormat.AutoSize = true;
            this.labelFormat.Location = new System.Drawing.Point(12, 38);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Size = new System.Drawing.Size(61, 13);
            this.labelFormat.TabIndex = 0;
            this.labelFormat.Text = "labelFormat";
            // 
            // labelFilename
            // 
            this.labelFilename.AutoEllipsis = true;
            this.labelFilename.Location = new System.Drawing.Point(12, 67);
            this.labelFilename.Name = "labelFilename";
            this.labelFilename.Size = new System.Drawing.Size(71, 13);
            this.labelFilename.TabIndex = 1;
            this.labelFilename.Text = "labelFilename";
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelTitle.Location = new System.Drawing.Point(12, 9);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(49, 13);
            this.labelTitle.TabIndex = 2;
            this.labelTitle.Text = "labelTitle";
            this.labelTitle.MouseLeave += new System.EventHandler(this.labelTitle_MouseLeave);
            this.labelTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelTitle_MouseDown);
            this.labelTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.labelTitle_MouseMove);
            this.labelTitle.MouseEnter += new System.EventHandler(this.labelTitle_MouseEnter);
            this.labelTitle.MouseHover += new System.EventHandler(this.labelTitle_MouseHover);
            this.labelTitle.MouseUp += new System.Windows.Forms.MouseEventHandler(this.labelTitle_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.modeToolStripMenuItem,
            this.recordedFilesToolStripMenuItem,
            this.toolStripMenuItem1,
            this.checkForUpdatesToolStripMenuItem,
            this.onlineHelpToolStripMenuItem,
            this.licenseToolStripMenuItem,
            this.aboutQuaviNorAudioRecorderToolStripMenuItem,
            this.toolStripMenuItem2,
            this.optionsToolStripMenuItem,
            this.toolStripMenuItem3,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(215, 242);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.settingsToolStripMenuItem.Text = "Settings...";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // modeToolStripMenuItem
            // 
            this.modeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.standardToolStripMenuItem,
            this.dualMonoToolStripMenuItem,
            this.timeShiftToolStripMenuItem});
            this.modeToolStripMenuItem.Name = "modeToolStripMenuItem";
            this.modeToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.modeToolStripMenuItem.Text = "Recorder Mode";
            // 
            // standardToolStripMenuItem
            // 
            this.standardToolStripMenuItem.Name = "standardToolStripMenuItem";
            this.standardToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.standardToolStripMenuItem.Text = "Audio Recorder";
            this.standardToolStripMenuItem.Click += new System.EventHandler(this.standardToolStripMenuItem_Click_1);
            // 
            // dualMonoToolStripMenuItem
            // 
            this.dualMonoToolStripMenuItem.Name = "dualMonoToolStripMenuItem";
            this.dualMonoToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.dualMonoToolStripMenuItem.Text = "Dual Mono";
            this.dualMonoToolStripMenuItem.Click += new System.EventHandler(this.dualMonoToolStripMenuItem_Click);
            // 
            // timeShiftToolStripMenuItem
            // 
            this.timeShiftToolStripMenuItem.Name = "timeShiftToolStripMenuItem";
            this.timeShiftToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.timeShiftToolStripMenuItem.Text = "Time Shift";
            this.timeShiftToolStripMenuItem.Click += new System.EventHandler(this.timeShiftToolStripMenuItem_Click);
            // 
            // recordedFilesToolStripMenuItem
            // 
            this.recordedFilesToolStripMenuItem.Name = "recordedFilesToolStripMenuItem";
            this.recordedFilesToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.recordedFilesToolStripMenuItem.Text = "Recorded Files...";
            this.recordedFilesToolStripMenuItem.Click += new System.EventHandler(this.recordedFilesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(211, 6);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check for Updates";
            this.checkForUpdatesToolStripMenuItem.Visible = false;
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // onlineHelpToolStripMenuItem
            // 
            this.onlineHelpToolStripMenuItem.Name = "onlineHelpToolStripMenuItem";
            this.onlineHelpToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.onlineHelpToolStripMenuItem.Text = "Online Support...";
            this.onlineHelpToolStripMenuItem.Click += new System.EventHandler(this.onlineHelpToolStripMenuItem_Click);
            // 
            // licenseToolStripMenuItem
            // 
            this.licenseToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.licenseeToolStripMenuItem,
            this.purchaseToolStripMenuItem});
            this.licenseToolStripMenuItem.Name = "licenseToolStripMenuItem";
            this.licenseToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.licenseToolStripMenuItem.Text = "License";
            // 
            // licenseeToolStripMenuItem
            // 
            this.licenseeToolStripMenuItem.Name = "licenseeToolStripMenuItem";
            this.licenseeToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.licenseeToolStripMenuItem.Text = "License Key";
            this.licenseeToolStripMenuItem.Click += new System.EventHandler(this.licenseeToolStripMenuItem_Click);
            // 
            // purchaseToolStripMenuItem
            // 
            this.purchaseToolStripMenuItem.Name = "purchaseToolStripMenuItem";
            this.purchaseToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.purchaseToolStripMenuItem.Text = "Buy Now";
            this.purchaseToolStripMenuItem.Click += new System.EventHandler(this.purchaseToolStripMenuItem_Click);
            // 
            // aboutQuaviNorAudioRecorderToolStripMenuItem
            // 
            this.aboutQuaviNorAudioRecorderToolStripMenuItem.Name = "aboutQuaviNorAudioRecorderToolStripMenuItem";
            this.aboutQuaviNorAudioRecorderToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.aboutQuaviNorAudioRecorderToolStripMenuItem.Text = "About QuaviNor Audio Recorder";
            this.aboutQuaviNorAudioRecorderToolStripMenuItem.Click += new System.EventHandler(this.aboutQuaviNorAudioRecorderToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(211, 6);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.opacityToolStripMenuItem1,
            this.ToolStripMenuItem_alwaysOnTop,
            this.startAnotherInstanceToolStripMenuItem,
            this.copyEXEToDesktopToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.optionsToolStripMenuItem.Text = "Options";
            // 
            // opacityToolStripMenuItem1
            // 
            this.opacityToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem20Percent,
            this.toolStripMenuItem40Percent,
            this.toolStripMenuItem60Percent,
            this.toolStripMenuItem80Percent,
            this.toolStripMenuItem100Percent});
            this.opacityToolStripMenuItem1.Name = "opacityToolStripMenuItem1";
            this.opacityToolStripMenuItem1.Size = new System.Drawing.Size(233, 22);
            this.opacityToolStripMenuItem1.Text = "Opacity";
            // 
            // toolStripMenuItem20Percent
            // 
            this.toolStripMenuItem20Percent.Name = "toolStripMenuItem20Percent";
            this.toolStripMenuItem20Percent.Size = new System.Drawing.Size(106, 22);
            this.toolStripMenuItem20Percent.Text = "20 %";
            this.toolStripMenuItem20Percent.Click += new System.EventHandler(this.toolStripMenuItem20Percent_Click);
            // 
            // toolStripMenuItem40Percent
            // 
            this.toolStripMenuItem40Percent.Name = "toolStripMenuItem40Percent";
            this.toolStripMenuItem40Percent.Size = new System.Drawing.Size(106, 22);
            this.toolStripMenuItem40Percent.Text = "40 %";
            this.toolStripMenuItem40Percent.Click += new System.EventHandler(this.toolStripMenuItem40Percent_Click);
            // 
            // toolStripMenuItem60Percent
            // 
            this.toolStripMenuItem60Percent.Name = "toolStripMenuItem60Percent";
            this.toolStripMenuItem60Percent.Size = new System.Drawing.Size(106, 22);
            this.toolStripMenuItem60Percent.Text = "60 %";
            this.toolStripMenuItem60Percent.Click += new System.EventHandler(this.toolStripMenuItem60Percent_Click);
            // 
            // toolStripMenuItem80Percent
            // 
            this.toolStripMenuItem80Percent.Name = "toolStripMenuItem80Percent";
            this.toolStripMenuItem80Percent.Size = new System.Drawing.Size(106, 22);
            this.toolStripMenuItem80Percent.Text = "80 %";
            this.toolStripMenuItem80Percent.Click += new System.EventHandler(this.toolStripMenuItem80Percent_Click);
            // 
            // toolStripMenuItem100Percent
            // 
            this.toolStripMenuItem100Percent.Name = "toolStripMenuItem100Percent";
            this.toolStripMenuItem100Percent.Size = new System.Drawing.Size(106, 22);
            this.toolStripMenuItem100Percent.Text = "100 %";
            this.toolStripMenuItem100Percent.Click += new System.EventHandler(this.toolStripMenuItem100Percent_Click);
            // 
            // ToolStripMenuItem_alwaysOnTop
            // 
            this.ToolStripMenuItem_alwaysOnTop.CheckOnClick = true;
            this.ToolStripMenuItem_alwaysOnTop.Name = "ToolStripMenuItem_alwaysOnTop";
            this.ToolStripMenuItem_alwaysOnTop.Size = new System.Drawing.Size(233, 22);
            this.ToolStripMenuItem_alwaysOnTop.Text = "Always On Top";
            this.ToolStripMenuItem_alwaysOnTop.CheckedChanged += new System.EventHandler(this.alwaysOnTopToolStripMenuItem1_CheckedChanged);
            // 
            // startAnotherInstanceToolStripMenuItem
            // 
            this.startAnotherInstanceToolStripMenuItem.Name = "startAnotherInstanceToolStripMenuItem";
            this.startAnotherInstanceToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
            this.startAnotherInstanceToolStripMenuItem.Text = "Start Another Instance";
            this.startAnotherInstanceToolStripMenuItem.Visible = false;
            this.startAnotherInstanceToolStripMenuItem.Click += new System.EventHandler(this.startAnotherInstanceToolStripMenuItem_Click);
            // 
            // copyEXEToDesktopToolStripMenuItem
            // 
            this.copyEXEToDesktopToolStripMenuItem.Name = "copyEXEToDesktopToolStripMenuItem";
            this.copyEXEToDesktopToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
            this.copyEXEToDesktopToolStripMenuItem.Text = "Copy AudioMagic.exe to Desktop";
            this.copyEXEToDesktopToolStripMenuItem.Click += new System.EventHandler(this.copyEXEToDesktopToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(211, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4;
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // labelInstance
            // 
            this.labelInstance.AutoSize = true;
            this.labelInstance.Location = new System.Drawing.Point(99, 9);
            this.labelInstance.Name = "labelInstance";
            this.labelInstance.Size = new System.Drawing.Size(70, 13);
            this.labelInstance.TabIndex = 3;
            this.labelInstance.Text = "labelInstance";
            // 
            // labelPeak
            // 
            this.labelPeak.AutoSize = true;
            this.labelPeak.Location = new System.Drawing.Point(19, 110);
            this.labelPeak.Name = "labelPeak";
            this.labelPeak.Size = new System.Drawing.Size(54, 13);
            this.labelPeak.TabIndex = 4;
            this.labelPeak.Text = "labelPeak";
            // 
            // labelVOX
            // 
            this.labelVOX.AutoSize = true;
            this.labelVOX.Location = new System.Drawing.Point(22, 138);
            this.labelVOX.Name = "labelVOX";
            this.labelVOX.Size = new System.Drawing.Size(51, 13);
            this.labelVOX.TabIndex = 5;
            this.labelVOX.Text = "labelVOX";
            // 
            // timerMenuItem
            // 
            this.timerMenuItem.Tick += new System.EventHandler(this.timerMenuItem_Tick);
            // 
            // FormYAR
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(385, 307);
            this.Controls.Add(this.labelVOX);
            this.Controls.Add(this.labelPeak);
            this.Controls.Add(this.labelInstance);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelFormat);
            this.Controls.Add(this.labelFilename);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormYAR";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QuaviNor Audio Recorder";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormYAR_FormClosed);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FormYAR_DragDrop);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormYAR_Paint);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.FormYAR_DragOver);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormYAR_FormClosing);
            this.Load += new System.EventHandler(this.FormYAR_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Delegate for Recorder Player CallBack Functions.
        /// </summary>
        private void RecorderPlayerDelegateInit()
        {
            // Delegate of Recorder and Player CallBack Functions
            Recorder.RecorderGetProfileIntCallBack(dgGetInt);
            // Called from StartStandard, so the callbacks are registered again each time standard
            // mode is entered, also after returning from a mode dialog.
            Recorder.RecorderGetProfileStringCallBack(dgGetString);
            Recorder.RecorderWriteProfileIntCallBack(dgWriteInt);
            Recorder.RecorderWriteProfileStringCallBack(dgWriteString);

            // Delegate for Recorder wavein open, data, stop Functions.
            Recorder.RecorderWaveInOpenCallBack(dgRecorderWaveInOpenFunc);
            // The data callback is where every recorded buffer is metered and written. The open
            // and stop callbacks are empty.
            Recorder.RecorderWaveInDataCallBack(dgRecorderWaveInDataFunc);
            Recorder.RecorderWaveInStopCallBack(dgRecorderWaveInStopFunc);

            // waveOut Open, Done, Close, File Open, File Close
            Player.PlayerWaveOutOpenCallBack(delegateWaveOutOpenFunc);
            // Done reports levels and position, file open reports the length, and close ends
            // playback or restarts it for loop play.
            Player.PlayerWaveOutDoneCallBack(delegateWaveOutDoneFunc);
            Player.PlayerWaveOutCloseCallBack(delegateWaveOutCloseFunc);
            Player.PlayerWaveOutFileOpenCallBack(dgOutFileOpenFunc);
            Player.PlayerWaveOutFileCloseCallBack(delegateWaveOutFileCloseFunc);
        }

        /// <summary>
        /// Override Form Load Event.
        /// </summary>
        private void FormYAR_Load(object sender, EventArgs e)
        {
            // Hide Window (Show it later)
            Hide();
        }

        /// <summary>
        /// Runs once, from the first timer tick. The stored RecordingMode picks the start screen,
        /// and an unknown value falls back to standard through StartMode's default case.
        /// </summary>
        private void HandleLoad()
        {
            int mode = profile.GetProfileInt("RecordingMode", FormMainMode.StartStandard);
            StartMode(mode);

            // Auto start applies only to standard mode. In the other modes StartMode returns only
            // after their dialogs have closed.
            if ((mode == FormMainMode.StartStandard) && (profile.GetProfileBool("SettingsPreferenceCheckBoxAutoStart", false)))
            {
                // Start Recorder
                Click_Rec(this, EventArgs.Empty);
            }
        }



        private void HandleEnableSaveButton()
        {
            // Click_FileSave tests enableSaveAfterRecord, and ClickStop reads it again from the
            // profile, so the value read here counts only until the first stop.
            enableSaveAfterRecord = profile.GetProfileBool("EnableSaveAfterRecord", true);
            enableSaveWhileRecord = profile.GetProfileBool("EnableSaveWhileRecord", true);
        }


        private void HandleOpacity()
        {
            // Opacity*10 is stored in tenths. The default 10 gives a fully opaque window.
            int opacity10 = profile.GetProfileInt("Opacity*10", 10);
            OpacitySet(opacity10);
        }

        /// <summary>
        /// opacity10 is in tenths, so 6 gives 0.6. Values other than 2, 4, 6, 8 and 10 leave the
        /// menu checks unchanged but still set Opacity.
        /// </summary>
        private void OpacitySet(int opacity10)
        {
            // opacity
            switch (opacity10)
            {
                case 2:
                    // 20 %
                    toolStripMenuItem20Percent.Checked = true;
                    toolStripMenuItem40Percent.Checked = false;
                    toolStripMenuItem60Percent.Checked = false;
                    toolStripMenuItem80Percent.Checked = false;
                    toolStripMenuItem100Percent.Checked = false;
                    break;
                case 4:
                    // 40 %
                    toolStripMenuItem20Percent.Checked = false;
                    toolStripMenuItem40Percent.Checked = true;
                    toolStripMenuItem60Percent.Checked = false;
                    toolStripMenuItem80Percent.Checked = false;
                    toolStripMenuItem100Percent.Checked = false;
                    break;
                case 6:
                    // 60 %
                    toolStripMenuItem20Percent.Checked = false;
                    toolStripMenuItem40Percent.Checked = false;
                    toolStripMenuItem60Percent.Checked = true;
                    toolStripMenuItem80Percent.Checked = false;
                    toolStripMenuItem100Percent.Checked = false;
                    break;
                case 8:
                    // 80 %
                    toolStripMenuItem20Percent.Checked = false;
                    toolStripMenuItem40Percent.Checked = false;
                    toolStripMenuItem60Percent.Checked = false;
                    toolStripMenuItem80Percent.Checked = true;
                    toolStripMenuItem100Percent.Checked = false;
                    break;
                case 10:
                    // 100 %
                    toolStripMenuItem20Percent.Checked = false;
                    toolStripMenuItem40Percent.Checked = false;
                    toolStripMenuItem60Percent.Checked = false;
                    toolStripMenuItem80Percent.Checked = false;
                    toolStripMenuItem100Percent.Checked = true;
                    break;
            }

            // The division is done in double, so 6 becomes 0.6 and not integer 0.
            Opacity = (double)opacity10 / 10;
        }

        /// <summary>
        /// Cancels any close of this form while recording or playing, including Close calls from
        /// the mode paths and the timer, unless the flags were cleared first, as StopAndClose does.
        /// </summary>
        private void FormYAR_FormClosing(object sender, FormClosingEventArgs e)
        {
            // at play, Cannot Close
            if (RECORD || PLAY)
            {
                e.Cancel = true;
                MessageBox.Show("Please stop recorder first.", this.Text);
            }
        }

        /// <summary>
        /// Runs once a close has gone through. It ends the helper dialog threads, deletes the
        /// recorder, closes and deletes the player, and then stores the profile.
        /// </summary>
        private void FormYAR_FormClosed(object sender, FormClosedEventArgs e)
        {
            // clean up
            IsAliveThreadAbort();

            // Recorder Delete and Player
            Recorder.RecorderDelete();
            // The player is closed before it is deleted.
            if (OPEN)
            {
                Player.PlayerClose();       
            }
            Player.PlayerDelete();

            // StoreProfile Only
            profile.StoreProfile();
        }

        /// <summary>
        /// Aborts the About and Settings threads if they are still alive. A thread that was never
        /// started or has ended is left alone.
        /// </summary>
        private void IsAliveThreadAbort()
        {
            if (threadAbout != null)
            {
                if (threadAbout.IsAlive)
                {
                    threadAbout.Abort();
                }
            }

            if (threadSettings != null)
            {
                if (threadSettings.IsAlive)
                {
                    threadSettings.Abort();
                }
            }
        }

        /// <summary>
        /// position Changed
        /// </summary>
        private void slider1_PositionReleased(object sender, EventArgs e)
        {
            // Seeks by stopping and then restarting from the thumb position. bUpdateSlider1 is set
            // back only after PlayerStart2, so a close during the restart is ignored.
            try
            {
                // Only when Open, or Play
                if (OPEN)
                {
                    // Playback is stopped before the restart. If nothing is playing, the open file
                    // simply starts from the thumb position.
                    if (PLAY)
                    {
                        Player.PlayerStop();
                    }

                    QuaviNor.Windows.Forms.yySlider work = (QuaviNor.Windows.Forms.yySlider)sender;
                    sevenSegment1.SetValue = work.Position;
                    // The thumb value goes to PlayerStart2 unchanged. Its range came from
                    // WaveOutFileOpenFunc, so both use the player's position units.
                    UInt64 pos = (UInt64)work.Position;

                    // waveOutDeviceId
                    int id = profile.GetProfileInt("waveOutDeviceId", 0);
                    // The device is resolved by its stored name, and the index read from the
                    // profile does not decide it.
                    uint nDevID = ValidateWaveOutDevice(id);

                    // PlayerStart2
                    Player.PlayerStart2(nDevID, pos, 0);         // nDevID, Start Position, End Position

                    // 
                    bUpdateSlider1 = true;
                    PLAY = true;
                    // Pause and Stop get Enable. Rec, Play, Open, Save and Close get Disable, as
                    // in ClickPlay.
                    ButtonStates(ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable);
                }
            }
            catch
            {
            }
        }

        private void slider1_PositionChanged(object sender, EventArgs e)
        {
            // Moving the thumb only previews the target on the display. The seek happens on
            // release.
            QuaviNor.Windows.Forms.yySlider work = (QuaviNor.Windows.Forms.yySlider)sender;
            sevenSegment1.SetValue = work.Position;
        }

        private void slider1_PositionGrabbed(object sender, EventArgs e)
        {
            // Stays false from grab until release, which stops playback callbacks from moving the
            // thumb under the mouse.
            bUpdateSlider1 = false;
        }

        /// <summary>
        /// Stores the final level and mirrors it into an open Settings dialog, just as each move
        /// does.
        /// </summary>
        private void sliderVOX_PositionReleased(object sender, EventArgs e)
        {
            try
            {
                QuaviNor.Windows.Forms.yySlider work = (QuaviNor.Windows.Forms.yySlider)sender;

                profile.WriteProfileInt("SettingsPreferenceNumericUpDownVOXLevel", (int)work.Position);
                if (settingsPage != null)
                {
                    settingsPage.UpdateVOXLevelChange((int)work.Position);
                }
            }
            catch
            {
            }
        }

        private void sliderVOX_PositionChanged(object sender, EventArgs e)
        {
            try
            {
                QuaviNor.Windows.Forms.yySlider work = (QuaviNor.Windows.Forms.yySlider)sender;

                // Stored on every move, so the data callback, which reads the level from the
                // profile on each buffer, picks it up at once.
                profile.WriteProfileInt("SettingsPreferenceNumericUpDownVOXLevel", (int)work.Position);
                if (settingsPage != null)
                {
                    settingsPage.UpdateVOXLevelChange((int)work.Position);
                }
                //
                Vox = profile.GetProfileInt("SettingsPreferenceNumericUpDownVOXLevel", 0);
                // The label shows the level read back from the profile, not the thumb value, so it
                // matches what the data callback will read.
                labelVOXSetText(Vox.ToString());
            }
            catch
            {
            }
        }

        private void sliderVOX_PositionGrabbed(object sender, EventArgs e)
        {
            try
            {
                QuaviNor.Windows.Forms.yySlider work = (QuaviNor.Windows.Forms.yySlider)sender;
            }
            catch
            {
            }
        }
	
        /******************************************************/
        //Delegate Functions

        /// <summary>
        /// Read Registry.
        /// </summary>
        public int GetProfileInt(string s1, int i)
        {
            // These forward straight to profile with no locking. Recorder calls them through the
            // delegates registered in RecorderPlayerDelegateInit.
            return profile.GetProfileInt(s1, i);
        }

        /// <summary>
        /// Write Registry.
        /// </summary>
        public void WriteProfileInt(string s1, int i)
        {
            profile.WriteProfileInt(s1, i);
        }

        /// <summary>
        /// Read Registry - string
        /// </summary>
        public string GetProfileString(string s1, string s2)
        {
            return profile.GetProfileString(s1, s2);
        }

        /// <summary>
        /// Write Registry - string
        /// </summary>
        public void WriteProfileString(string s1, string s2)
        {
            profile.WriteProfileString(s1, s2);
        }

        /// <summary>
        /// To Show... If GUI component running on different thread.
        /// </summary>
        private delegate void SetTextCallback(string text);
        private delegate void SetVisibleCallback(bool visible);
        private delegate void ThreadDelegate();
 
        /// <summary>
        /// Each setter calls itself again through Invoke when it runs off the UI thread. Any
        /// exception from Invoke is swallowed, so that update is silently lost.
        /// </summary>
        private void labelFormatSetText(string text)
        {
            if (this.labelFormat.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(labelFormatSetText);
                try
                {
                    this.Invoke(d, new object[] { text });
                }
                catch
                {
                }
            }
            else
            {
                this.labelFormat.Text = text;
            }
        }

        private void labelFilenameSetText(string text)
        {
            if (this.labelFilename.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(labelFilenameSetText);
                try
                {
                    this.Invoke(d, new object[] { text });
                }
                catch
                {
                }
            }
            else
            {
                this.labelFilename.Text = text;
            }
        }

        private void labelPeakSetText(string text)
        {
            if (this.labelPeak.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(labelPeakSetText);
                try
                {
                    this.Invoke(d, new object[] { text });
                }
                catch
                {
                }
            }
            else
            {
                this.labelPeak.Text = text;
            }
        }

        /// <summary>
        /// This one tests the form's InvokeRequired rather than the label's. Both were created on
        /// the same thread, so the answer is the same.
        /// </summary>
        private void labelVOXSetText(string text)
        {
            if (this.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(labelVOXSetText);
                try
                {
                    this.Invoke(d, new object[] { text });
                }
                catch
                {
                }
            }
            else
            {
                this.labelVOX.Text = text;
            }
        }

        private void labelVOXSetVisible(bool visible)
        {
            if (this.InvokeRequired)
            {
                SetVisibleCallback d = new SetVisibleCallback(labelVOXSetVisible);
                try
                {
                    this.Invoke(d, new object[] { visible });
                }
                catch
                {
                }
            }
            else
            {
                this.labelVOX.Visible = visible;
            }
        }
        
        private void sliderVOXSetVisible(bool visible)
        {
            if (this.InvokeRequired)
            {
                SetVisibleCallback d = new SetVisibleCallback(sliderVOXSetVisible);
                try
                {
                    this.Invoke(d, new object[] { visible });
                }
                catch
                {
                }
            }
            else
            {
                this.sliderVOX.Visible = visible;
            }
        }

        /// <summary>
        /// Recorder Delegate CallBack Functions.
        /// </summary>
        void RecorderWaveInOpenFunc(ref CallBackParam p)
        {
        }

        /// <summary>
        /// Called by Recorder once per input buffer. The steps run in a fixed order: channel copy;
        /// metering and display; the pause, timed-stop and VOX gates; write and counters; the timed
        /// split check; and last the split under the Writer lock. It returns without writing when
        /// not recording, when paused, or once the timed stop has fired.
        /// </summary>
        void RecorderWaveInDataFunc(byte[] lpWaveData, Int32 dwDataLength, ref CallBackParam p)
        {
            byte[] waveData = lpWaveData;
            // Read on every buffer, so a change made in Settings takes effect during a recording.
            int mono = profile.GetProfileInt("waveInDeviceInputChannel",0);
            // A non-zero waveInDeviceInputChannel copies one input channel into both output
            // channels. RecordStart starts this mode only with nChannels 2, so frames are 4 bytes at 16
            // bits and 2 bytes at 8 bits.
            if (mono != 0)
            {
                // A fresh buffer of the same length, so lpWaveData is left untouched. With 0 the
                // incoming buffer is written as it is.
                waveData = new byte[dwDataLength];
                           
                // 1 takes the left sample (frame bytes 0-1, or byte 0 at 8 bits). Any other
                // non-zero value takes the right one (bytes 2-3, or byte 1).
                if (mono == 1)
                {
                    // Left Channel
                    if (nBit == 16)
                    {
                        // 16-bit example: source frame bytes L0 L1 R0 R1 become L0 L1 L0 L1. The
                        // loop steps one 4-byte frame at a time in both arrays.
                        for (int srcIndex = 0, dstIndex = 0;
                            srcIndex < dwDataLength;
                            srcIndex += 4, dstIndex += 4)
                        {
                            // Left
                            waveData[dstIndex + 0] = lpWaveData[srcIndex + 0];
                            waveData[dstIndex + 1] = lpWaveData[srcIndex + 1];

                            // Right
                            waveData[dstIndex + 2] = lpWaveData[srcIndex + 0];
                            waveData[dstIndex + 3] = lpWaveData[srcIndex + 1];
                        }
                    }
                    else // nBit == 8)
                    {
                        // 8-bit example: source frame bytes L R become L L, one 2-byte frame per
                        // step.
                        for (int srcIndex = 0, dstIndex = 0;
                            srcIndex < dwDataLength;
                            srcIndex += 2, dstIndex += 2)
                        {
                            // Left
                            waveData[dstIndex + 0] = lpWaveData[srcIndex + 0];

                            // Right
                            waveData[dstIndex + 1] = lpWaveData[srcIndex + 0];
                        }
                    }
                }
                else
                {
                    // Right Channel
                    if (nBit == 16)
                    {
                        // Right-channel copy: bytes R0 R1 R0 R1 fill each 16-bit frame, and an
                        // 8-bit frame becomes R R.
                        for (int srcIndex = 0, dstIndex = 0;
                            srcIndex < dwDataLength;
                            srcIndex += 4, dstIndex += 4)
                        {
                            // Left
                            waveData[dstIndex + 0] = lpWaveData[srcIndex + 2];
                            waveData[dstIndex + 1] = lpWaveData[srcIndex + 3];

                            // Right
                            waveData[dstIndex + 2] = lpWaveData[srcIndex + 2];
                            waveData[dstIndex + 3] = lpWaveData[srcIndex + 3];
                        }
                    }
                    else // nBit == 8)
                    {
                        for (int srcIndex = 0, dstIndex = 0;
                            srcIndex < dwDataLength;
                            srcIndex += 2, dstIndex += 2)
                        {
                            // Left
                            waveData[dstIndex + 0] = lpWaveData[srcIndex + 1];

                            // Right
                            waveData[dstIndex + 1] = lpWaveData[srcIndex + 1];
                        }
                    }
                }
            }
            
            // RECORD           what we have recorded, max
            // RECORDPAUSE      what we have recorded but under RECORDPAUSE, was not written to disk
            // bRecordedButNotSavedYet  what we have recorded, not what we write to disk

            if (RECORD == true)
            {
                // in recording
                vuMeter1.Level = p.left;
                vuMeter2.Level = p.right;

                // Peak with Attack
                int LevelL = (int) (100 * (Math.Log10((double)(p.left + 1)) / Math.Log10(32768)));
                // Maps a level from 0 to 32767 onto 0-100 on a log scale. 0 gives 0, 1023 gives
                // 100 * log10(1024) / log10(32768) = 66.7, truncated to 66, and 32767 gives 100.
                int LevelR = (int) (100 * (Math.Log10((double)(p.right + 1)) / Math.Log10(32768)));
                // The louder channel decides the displayed peak.
                if (LevelL < LevelR)
                {
                    LevelL = LevelR;
                }

                // Attack
                if (peakLevel < LevelL)
                {
                    // The peak jumps up at once to any louder reading.
                    peakLevel = LevelL;
                }
                else
                {
                    // Decay
                    peakLevelDelayCount = (peakLevelDelayCount + 1) % 55;
                    // Otherwise it holds. Each 55th buffer without a rise, counted across rises
                    // because the counter is never reset, drops it straight to the current level.
                    if (peakLevelDelayCount == 0)
                    {
                        peakLevel = LevelL;
                    }
                }
                //
                labelPeakSetText(peakLevel.ToString());

                // one 100 msec
                if (++every1Sec % (1000 / 100) == 0)
                {
                    // 0 shows the recorder's own position p.pos, 1 the session total, and 2 (the
                    // default) the current track.
                    switch (nShowRunningTime)
                    {
                        case 0: // 0-Track01
                            sevenSegment1.SetValue = p.pos;
                            break;
                        case 1: // 1-session
                            sevenSegment1.SetValue = totalRecordedTime;
                            break;
                        case 2: // 2-track
                            sevenSegment1.SetValue = trackRecordedTime;
                            break;
                    }
                }
            }
            else
            {
                // not in recording
                labelPeakSetText("");
                // Leaves before any gate or write. Buffers that still arrive after ClickStop has
                // cleared RECORD are dropped here.
                return;
            }

            // RECORD case only, pause, Timed Record Stop, VOX
            if (RECORDPAUSE == true)
            {
                // ignore write
                return;
            }

            // Timed Record Stop
            if ((TimedStop == true) && (totalRecordedTime > (TimedRecordStop * 1000 * 10000)))
            {
                // The limit is in seconds, converted to 100-ns units: 3723 s becomes
                // 37,230,000,000. ClickStop is called directly from this callback, not through
                // Invoke.
                if (RECORD == true)
                {
                    ClickStop();
                }
                return;
            }

            // VOX collect
            if (profile.GetProfileBool("SettingsPreferenceVOX") == true)
            {
                // Start 
                if (TimeConstant < 0)
                {
                    // The first buffer after the hold has run out clears the negative value. With
                    // VOX track split on and something written since the last split, it asks for a
                    // new track.
                    TimeConstant = 0;

                    bTrackSplit = profile.GetProfileBool("SettingsPreferenceVOXTrackSplit");
                    if ((bTrackSplit == true) && (bRecordedButNotSavedYet))
                    {
                        bRecSplit = true;
                    }
                }

                // VOX Level
                Vox = profile.GetProfileInt("SettingsPreferenceNumericUpDownVOXLevel", 0);
                // Read again on each buffer, so moving the slider changes the threshold at once.
                labelVOXSetText(Vox.ToString());
 
                // Attack
                TimeConstantValue = (profile.GetProfileInt("SettingsPreferenceTimeConstant", 2) * 1000L * 10000L) / 10;

                // VOX
                int LevelL = (int)(100 * (Math.Log10((double)(p.left + 1)) /
                                      Math.Log10(32768)));
                // Same 0-100 scale as the peak, but here either channel reaching Vox counts as
                // sound, not just the louder one.
                int LevelR = (int)(100 * (Math.Log10((double)(p.right + 1)) /
                                      Math.Log10(32768)));

                // sound over
                if ((LevelL >= Vox) || (LevelR >= Vox))
                {
                    // SettingsPreferenceTimeConstant is in tenths of a second. The default 2 gives
                    // 2 * 10,000,000 / 10 = 2,000,000 units, or 0.2 s. A loud buffer reloads the
                    // full hold.
                    TimeConstant = TimeConstantValue;
                }

                // sound below
                TimeConstant -= (long)dwDataLength * 1000 * 10000 / nAvgBytesPerSec;

                // Write
                if (TimeConstant > 0)
                {
                    // Example at 176400 bytes/s with 17640-byte buffers, each worth 1,000,000
                    // units, and a hold of 2,000,000. A loud buffer leaves 1,000,000 and is
                    // written. The next quiet one reaches 0 and is not written, and the one after
                    // goes to -1,000,000. With a hold setting of 0, no buffer is ever written.
                    totalRecordedBytes += dwDataLength;
                    // Converts bytes to 100-ns units: 176400 bytes at 176400 bytes/s gives
                    // 10,000,000, one second. nAvgBytesPerSec must be non-zero; RecordStart sets it
                    // before input starts.
                    totalRecordedTime = totalRecordedBytes * 1000 * 10000 / nAvgBytesPerSec;

                    trackRecordedBytes += dwDataLength;
                    trackRecordedTime = trackRecordedBytes * 1000 * 10000 / nAvgBytesPerSec;

                    bRecordedButNotSavedYet = true;
                    Writer.Write(waveData, dwDataLength);
                }
            }
            else
            {
                // Without VOX every buffer is counted and written.
                totalRecordedBytes += dwDataLength;
                totalRecordedTime = totalRecordedBytes * 1000 * 10000 / nAvgBytesPerSec;

                trackRecordedBytes += dwDataLength;
                trackRecordedTime = trackRecordedBytes * 1000 * 10000 / nAvgBytesPerSec;

                // Marks the current file as holding unsaved audio. The VOX split request and the
                // split itself depend on this flag.
                bRecordedButNotSavedYet = true;
                Writer.Write(waveData, dwDataLength);
            }

            // time split 
            if (profile.GetProfileBool("SettingsPreferenceTimedTrackSplit") == true)
            {
                String sTSplitTime = profile.GetProfileString("SettingsPreferenceTimedTrackSplitTime");
                // The stored text must parse as a decimal. The cast drops the fraction, so "90.5"
                // splits after 90 s (900,000,000 units). The check runs after the write, so a
                // track ends on the first buffer past the limit.
                Int64 TSplitTime = ((Int64)(decimal.Parse(sTSplitTime))) * 1000 * 10000;

                if (trackRecordedTime > TSplitTime)
                {
                    bRecSplit = true;
                }
            }

            // by track split, under the lock that Stop takes, so a stop cannot come between the
            // close and the next open, and no file is opened once recording has stopped
            lock (Writer)
            if (bRecSplit == true && RECORD == true)
            {
                // <1 second, erase it
                if (trackRecordedTime > 10000000)
                {
                    // 10,000,000 units is one second. A longer track is kept. A track of exactly
                    // one second or less is deleted after its file is closed.
                    Writer.Close();
                }
                else
                {
                    // The name has to be read before Close.
                    String fName = Writer.GetOpenFileName();
                    Writer.Close();
                    File.Delete(fName);
                }

                // Start
                RecordStart();

                // zero
                trackRecordedTime = 0;
                // Track counters restart with the new file. The session totals keep running across
                // the split.
                trackRecordedBytes = 0;

                // bRecSplit is not for play, but for record
                // therefore, it should be false;
                bRecSplit = false;
                // The new file starts with nothing unsaved. This also keeps the VOX block from
                // asking for another split until sound has been written.
                bRecordedButNotSavedYet = false;
            }
        }

        void RecorderWaveInStopFunc(ref CallBackParam p)
        {
        }

        /// <summary>
        /// Player Delegate CallBack Functions.
        /// </summary>
        void WaveOutOpenFunc(Int64 p1, Int64 p2, Int64 p3)
        {
        }

        /// <summary>
        /// Player Delegate CallBack Functions.
        /// </summary>
        void WaveOutDoneFunc(Int64 p1, Int64 p2, Int64 p3)
        {
            // Attack
            int LevelL = (int)(100 * (Math.Log10((double)(p1 + 1)) / Math.Log10(32768)));
            // Same peak logic as the recording path, sharing peakLevel and its counter. p1 and p2
            // are used as the left and right levels and p3 as the play position.
            int LevelR = (int)(100 * (Math.Log10((double)(p2 + 1)) / Math.Log10(32768)));
            if (LevelL < LevelR)
            {
                LevelL = LevelR;
            }

            // Attack
            if (peakLevel < LevelL)
            {
                peakLevel = LevelL;
            }
            else
            {
                // Decay
                peakLevelDelayCount = (peakLevelDelayCount + 1) % 55;
                if (peakLevelDelayCount == 0)
                {
                    peakLevel = LevelL;
                }
            }
            //
            labelPeakSetText(peakLevel.ToString());

            // VUMeter
            vuMeter1.Level = p1;
            // The meters are set straight from this callback, not through Invoke.
            vuMeter2.Level = p2;
            //
            if (bUpdateSlider1 == true)
            {
                slider1.Position = p3;
            }

            // Player: one 100 msec
            if (++every1Sec % (1000 / 100) == 0)
            {
                // Player: 1 sec
                if (bUpdateSlider1 == true)
                {
                    // The display gets the position only on every tenth callback, and every1Sec is
                    // shared with the recorder path.
                    sevenSegment1.SetValue = p3;
                }
            }
        }

        /// <summary>
        /// Player Delegate CallBack Functions.
        /// </summary>
        void WaveOutCloseFunc(Int64 p1, Int64 p2, Int64 p3)
        {
            // bUpdateSlider1 is false while the thumb is held, so a close that arrives during a
            // seek neither stops the UI nor restarts loop play.
            if (bUpdateSlider1 == true)
            {
                sevenSegment1.SetValue = p3;
                slider1.Position = p3;

                // LoopPlay
                if (profile.GetProfileBool("SettingsPreferenceLoopPlay", false) == true)
                {
                    // PLAY == true
                    if (PLAY)
                    {
                        // Both paths go through Invoke, so ClickPlay and ClickStop run on the UI
                        // thread.
                        this.Invoke(new ThreadDelegate(ClickPlay));
                    }
                }
                else
                {
                    // Without loop play the stop is invoked on the UI thread, and ClickStop then
                    // takes its PLAY branch.
                    this.Invoke(new ThreadDelegate(ClickStop));
                }
            }
        }

        /// <summary>
        /// Player Delegate CallBack Functions.
        /// </summary>
        void WaveOutFileOpenFunc(Int64 p1, Int64 p2, Int64 p3)
        {
            // p3 sets the slider range and the total time, so the positions given to
            // WaveOutDoneFunc share its units.
            slider1.Maximum = p3;
            // The minimum is reset to 0 each time a file opens, so every seek range starts at the
            // beginning.
            slider1.Minimum = 0; 

            sevenSegment1.TotalTime = p3;
        }

        /// <summary>
        /// Player Delegate CallBack Functions.
        /// </summary>
        void WaveOutFileCloseFunc(Int64 p1, Int64 p2, Int64 p3)
        {
        }
        

    	/******************************************************/
		//Menu Click Events

		// Minimize
		private void Click_Minimize(object sender, System.EventArgs e)
		{
 			WindowState = FormWindowState.Minimized;
		}

		// Exit
		private void Click_Exit(object sender, System.EventArgs e)
		{
			#region Exit
			{
				StopAndClose();
			}
			#endregion Exit
		}

		// Record
		private void Click_Rec(object sender, System.EventArgs e)
		{
			#region Record
			{
                // Only shows a reminder box. Recording goes ahead either way.
                LicenseExpiredReminder();

				// TimedStop
				TimedStop = profile.GetProfileBool("SettingsPreferenceCheckBoxTimedStop", false);
				// Read again on each start, so the timed stop follows the current settings.
				if (TimedStop == true)
				{
					Int32 th = profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStophh", 0);
					Int32 tm = profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStopmm", 0);
					Int32 ts = profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStopss", 0);
					// In seconds: 1 h 2 min 3 s gives 3723.
					TimedRecordStop = th * 3600 + tm * 60 + ts;
				}

				// Open File in recording directory
				if (RecordStart() == true)
				{
					//
					ButtonStates(ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Enable, ButtonState.Disable, ButtonState.Enable, ButtonState.Disable);
				}
			}
			#endregion Record
		}

        /// <summary>
        /// Opens the next output file under dMyDoc. Only when no recording is running yet does it
        /// also reset the session and start input. Track counters are reset in every case. Returns
        /// false when single-channel input is set and the format is not stereo.
        /// </summary>
        private bool RecordStart()
        {
            // Reset track counters
            trackRecordedTime = 0;
            trackRecordedBytes = 0;

            // CreateFile
            DateTime dt = System.DateTime.Now;
            // Files go to the stored folder, which the constructor writes at startup.
            string dMyDoc = profile.GetProfileString("dMyDoc", "C:");
            string SettingsFileSaveFileNamePrefix = profile.GetProfileString("SettingsFileSaveFileNamePrefix", "QuaviNor");
            // The name pattern is Prefix_yyyyMMdd_HHmmss_fff. The milliseconds keep apart two
            // files opened within the same second, as happens with quick splits.
            string fName = SettingsFileSaveFileNamePrefix + "_" + dt.Year + dt.Month.ToString("00") + dt.Day.ToString("00") + "_" + dt.Hour.ToString("00") + dt.Minute.ToString("00") + dt.Second.ToString("00") + "_" + dt.Millisecond.ToString("000");
            fName = Path.Combine(dMyDoc, fName);

            // Specify File Format
            string sOption = String.Empty;
            string strFileName2 = fName;
            // Encode picks the extension and how nChannels, nHz, nBit and nBitrate are filled
            // before Writer.Open.
            int Encode = profile.GetProfileInt("Encode", (int)QuaviNor.Win32.Encode.WAV);
            switch ((QuaviNor.Win32.Encode)Encode)
            {
                case QuaviNor.Win32.Encode.WAV:
                    //
                    strFileName2 += ".wav";

                    // get format
                    sOption = profile.GetProfileString("sWAVFormat", "44100 Hz, 16-bit, stereo");

                    // string to format
                    String[] wavParts = sOption.Split(new Char[] { ',' });
                    // With fewer than three comma-separated parts, nHz, nBit and nChannels keep
                    // their values from the previous file.
                    if (wavParts.Length >= 3)
                    {
                        // "44100 Hz" [sS]pace [H]ertz
                        nHz = UInt32.Parse(wavParts[0].TrimEnd(new Char[] { ' ', 'H', 'z' }));

                        // "16-bit" [-b][i][t]
                        nBit = UInt16.Parse(wavParts[1].TrimEnd(new Char[] { ' ', '-', 'b', 'i', 't' }));

                        // stereo                    
                        if (wavParts[2].Trim() == "mono")
                            nChannels = 1;
                        else
                            nChannels = 2;
                    }

                    // Example: "22050 Hz, 8-bit, mono" gives nHz 22050, nBit 8 and nChannels 1.
                    // TrimEnd strips the listed characters only from the end, so " 16-bit" becomes
                    // " 16", and the parse accepts the leading space.
                    Writer.Open(strFileName2, nChannels, nHz, nBit, nBitrate);
                    break;

                case QuaviNor.Win32.Encode.WMA:
                    //
                    strFileName2 += ".wma";

                    // get WMA format
                    sOption = profile.GetProfileString("sWMAFormat", "320 kbps, stereo");
                    // Only the exact text Lossless matches. Any other text goes through the kbps
                    // parse.
                    if (sOption.Equals("Lossless"))
                    {
                        // Lossless is passed to the writer as bitrate 0.
                        nBitrate = 0;
                    }
                    else
                    {
                        // "320 kbps" [sS]pace [k]ilo[b]its [p]er [s]econd
                        String[] wmaParts = sOption.Split(new Char[] { ',' });
                        if (wmaParts.Length >= 2)
                        {
                            // "320 kbps" trims to "320", so nBitrate is in kbps. With fewer than
                            // two parts the previous nBitrate stays.
                            nBitrate = UInt32.Parse(wmaParts[0].TrimEnd(new Char[] { ' ', 'k', 'b', 'p', 's' }));
                        }
                    }

                    WAVEFORMATEX format = new WAVEFORMATEX();
                    // For WMA the writer fills in format, and the stream settings are read back
                    // from it instead of from the profile.
                    Writer.Open(strFileName2, ref format, nBitrate);
                    nChannels = format.nChannels;
                    nHz = format.nSamplesPerSec;
                    nBit = format.wBitsPerSample;
                    break;

                case QuaviNor.Win32.Encode.MP3:
                    //
                    strFileName2 += ".mp3";

                    // get MP3 format
                    sOption = profile.GetProfileString("sMP3Format", "320 kbps, stereo");

                    // "320 kbps" [sS]pace [k]ilo[b]its [p]er [s]econd
                    String[] mp3Parts = sOption.Split(new Char[] { ',' });
                    if (mp3Parts.Length >= 2)
                    {
                        // Same trimming as WMA. The channel word decides nChannels; with fewer
                        // than two parts both values stay from before.
                        nBitrate = UInt32.Parse(mp3Parts[0].TrimEnd(new Char[] { ' ', 'k', 'b', 'p', 's' }));
                        if (mp3Parts[1].Trim() == "mono")
                            nChannels = 1;
                        else
                            nChannels = 2;
                    }

                    // wavein only supports 44100/16
                    nHz = 44100;
                    // The recorder input is fixed at 44100 Hz, 16-bit for MP3 whatever the format
                    // text says.
                    nBit = 16;
                    Writer.Open(strFileName2, nChannels, nHz, nBit, nBitrate);
                    break;
            }

            // used at RecordStart AND RecordStop
            AllowManualSaveFileName = strFileName2;

            // Single input channel can be used only for stereo
            int mono = profile.GetProfileInt("waveInDeviceInputChannel", 0);
            // Copying one channel into both needs two output slots per frame. The file is closed
            // before returning, and Click_Rec leaves the button states unchanged on false.
            if ((mono != 0) && (nChannels != 2))
            {
                MessageBox.Show("Save Format must be STEREO.\n\rPlease select stereo file format from Settings->File Save->Save Format.", Application.ProductName);
                Writer.Close();
                return false;
            }

            // Vox, CheckBoxTimedTrackSplit
            if (RECORD == false)
            {
                // Track Split
                bRecSplit = false;
                totalRecordedTime = 0;
                // Session totals are reset only when a recording starts, not on a split. The byte
                // rate set next is channels * Hz * bytes per sample: 2 * 44100 * 2 = 176400, or 1
                // * 22050 * 1 = 22050 for 8-bit mono.
                totalRecordedBytes = 0;

                // Bytes per sec
                nAvgBytesPerSec = nChannels * nHz * (nBit / 8);

                // Pri for faster file writing
                Writer.Priority(System.Diagnostics.ProcessPriorityClass.RealTime);

                // Channel 01
                // Wave In
                Recorder.RecorderRecordMonitorOn(nChannels, (Int32)nHz, nBit);

                // Record Flag
                RECORD = true;
                RECORDPAUSE = false;
                // Flags and input start only on a fresh start. A split reaches RecordStart with
                // RECORD already true and skips this block.
                RecordedButOpenForPlay = false;

                // Display
                ShowCurrentRecordingFormat();
            }

            // return
            return true;
        }

        /// <summary>
        /// Puts the configured format text in labelFormat, and the encoder name with "Recording..."
        /// or "Format" in labelFilename. labelFilename works as a status line until a file is
        /// opened.
        /// </summary>
        private void ShowCurrentRecordingFormat()
        {
            //
            string sOption = string.Empty;
            string status = string.Empty;
            //
            int Encode = profile.GetProfileInt("Encode", (int)QuaviNor.Win32.Encode.WAV);
            //
            switch ((QuaviNor.Win32.Encode)Encode)
            {
                case QuaviNor.Win32.Encode.WAV:
                    status = "WAV";
                    // get format string
                    sOption = profile.GetProfileString("sWAVFormat", "44100 Hz, 16-bit, stereo");       // "44100 Hz, 16-bit, stereo"
                    break;
                case QuaviNor.Win32.Encode.WMA:
                    status = "WMA";
                    // get WMA format
                    sOption = profile.GetProfileString("sWMAFormat", "320 kbps, stereo");               // "320 kbps, stereo"
                    break;
                case QuaviNor.Win32.Encode.MP3:
                    status = "MP3";
                    // get MP3 format
                    sOption = profile.GetProfileString("sMP3Format", "320 kbps, stereo");               // "320 kbps, stereo"
                    break;
            }

            // Display
            if (RECORD)
            {
                status += " Recording...";
            }
            else
            {
                status += " Format";
            }
            // labelFormat gets the raw format text and labelFilename gets the status text.
            labelFormatSetText(sOption);
            labelFilenameSetText(status);
        }

        /// <summary>
        /// The stored device name, not a stored index, picks the device. A name with no match falls
        /// back to index 0, and the result is stored.
        /// </summary>
        private uint ValidateWaveOutDevice(int deviceID)
        {
            // check this ID to see if it exists
            uint cWaveOutDevice = Mixer.MixerwaveOutGetNumDevs();
            // When no name is stored, the name of device 0 is used, so the loop matches index 0.
            string sWaveOutDeviceName = profile.GetProfileString("waveOutDeviceName", Mixer.MixerwaveOutDeviceName(0));
            uint waveOutDeviceId = 0;
            string sWaveOutDeviceName2;
            for (uint i = 0; i < cWaveOutDevice; ++i)
            {
                sWaveOutDeviceName2 = Mixer.MixerwaveOutDeviceName(i);
                if (sWaveOutDeviceName.Equals(sWaveOutDeviceName2))
                {
                    waveOutDeviceId = i;
                    break;
                }
            }
            // The resolved index is written back, even when the search fell back to 0.
            profile.WriteProfileInt("waveOutDeviceId", (int)waveOutDeviceId);
            return waveOutDeviceId;
        }

        private void ClickPlay()
        {
            try
            {
                // Play does nothing without an open file, and it starts from position 0.
                if (OPEN)
                {
                    // waveOutDeviceId
                    int id = profile.GetProfileInt("waveOutDeviceId", 0);
                    uint nDevID = ValidateWaveOutDevice(id);

                    // PlayerStart2
                    Player.PlayerStart2(nDevID, 0, 0);           // nDevID, Start Position, End Position

                    //
                    PLAY = true;
                    // Same layout as a seek restart: Pause and Stop get Enable.
                    ButtonStates(ButtonState.Disable,  ButtonState.Disable,  ButtonState.Enable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable);
                }
            }
            catch
            {
            }
        }

        private void LicenseExpiredReminder()
        {
            if ((profileMain.GetProfileString("t3").Equals("t3")) && (profileMain.GetProfileString("s4") != "s4"))
            {
                // Trial Expired
                MessageBox.Show("Trial Expired!\r\n\r\nPlease buy a license key.", Application.ProductName, 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        // Play
        private void Click_Play(object sender, System.EventArgs e)
        {
            LicenseExpiredReminder();

            ClickPlay();
        }

        // Pause
        private void Click_Pause(object sender, System.EventArgs e)
        {
            #region Pause
            {
                try
                {
                    // 
                    if (PLAY)
                    {
                        Player.PlayerPause();
                    }
                    //
                    else if (RECORD)
                    {
                        // Toggles the pause. Input and meters keep running; only writing stops.
                        RECORDPAUSE = !RECORDPAUSE;
                    }
                }
                catch
                {
                }
            }
            #endregion Pause
        }

        // Stop, ClickStop
        private void ClickStop()
        {
            try
            {
                //
                if (RECORD)
                {
                    // The flags are cleared before RecordStop, so buffers still arriving are ignored
                    // by the data callback. The lock waits out a track split in progress.
                    lock (Writer)
                    {
                        RECORD = false;
                        RECORDPAUSE = false;

                        RecordStop();
                    }
                    // Clears the status text before the recording may be reopened for playback.
                    labelFilenameSetText("");

                    // open for play after record
                    enableSaveAfterRecord = profile.GetProfileBool("EnableSaveAfterRecord", true);
                    if (enableSaveAfterRecord)
                    {
                        RecordedButOpenForPlay = true;
                        // The file just closed is opened for playback, which makes Play and Save
                        // available. Save later moves this same file.
                        FileOpen(AllowManualSaveFileName);

                        // Play, Save and Close get Enable. Rec, Pause, Stop and Open get Disable.
                        ButtonStates(ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Enable);
                    }
                    else
                    {
                        // Rec and Open get Enable. The recording stays in the folder and is not
                        // opened.
                        ButtonStates(ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable);
                    }
                }
                //
                else if (PLAY)
                {
                    PLAY = false;
                    Player.PlayerStop();

                    // After playing back a fresh recording, the Save button stays enabled.
                    if (RecordedButOpenForPlay == true)
                    {
                        ButtonStates(ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Enable);
                    }
                    else
                    {
                        // Play and Close get Enable, and Save stays disabled for a file opened
                        // from disk.
                        ButtonStates(ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable);
                    }
                }
            }
            catch
            {
            }

            // reset to inactive
            labelPeakSetText("");
        }

        // Stop
        private void Click_Stop(object sender, System.EventArgs e)
        {
            #region Stop
            {
                // threading
                System.Threading.Thread threadBt = new System.Threading.Thread(new System.Threading.ThreadStart(ClickStop));
                // ClickStop runs on a new thread, so a wait on the Writer lock does not block the
                // UI thread.
                threadBt.Start();
            }
            #endregion Stop
        }

        // RecordStop
        private void RecordStop()
        {
            // Turns input off before closing the file, then lowers the writer priority from the
            // RealTime that RecordStart set to High.
            try
            {
                // Recorder Stop
                Recorder.RecorderRecordMonitorOff();

                // Close
                Writer.Close();

                // Pri
                Writer.Priority(System.Diagnostics.ProcessPriorityClass.High);
            }
            catch
            {
            }
        }

        // FileOpen
        private void Click_FileOpen(object sender, EventArgs e)
        {
            // Actions that open a dialog or switch mode run from a timer tick, so the click
            // handler returns and the menu closes first.
            timerMenuItem.Start();
            menuItemToStart = "ClickFileOpen";
        }

        private void ClickFileOpen()
        {
            #region FileOpen
            {
                // File Open Dialog
                OpenFileDialog ofd = new OpenFileDialog();
 
                // Filter
                ofd.Filter = "Audio files (*.wav,*.wma,*.mp3)|*.wav;*.wma;*.mp3|WAV files (*.wav)|*.wav|WMA files (*.wma)|*.wma|MP3 files (*.mp3)|*.mp3";
 
                // Filter
                ofd.FilterIndex = 1;
                ofd.RestoreDirectory = true;
 
                // Ok
                ofd.FileOk += new System.ComponentModel.CancelEventHandler(openFileDialog1_FileOk);
                // FileOk opens the chosen file. Cancelling the dialog changes nothing.
                ofd.ShowDialog();
            }
            #endregion FileOpen
        }

		//
		private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//
			FileDialog fd = (FileDialog) sender;
			string fName = fd.FileName;

			try
			{
				FileOpen(fName);
				// Play and Close get Enable. If FileOpen throws, the buttons stay as they were.
				ButtonStates(ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable);
			}
			catch
			{
			}
		}

		/// <summary>
		/// FileOpen
		/// </summary>
		private void FileOpen(string fileName)
		{
			//
			labelFilename.Text = Path.GetFileNameWithoutExtension(fileName);

			// The file name set just above replaces the status text that
			// ShowCurrentRecordingFormat put in labelFilename.
			string extension = Path.GetExtension(fileName);

			// Only .wav and .wma are matched by name, ignoring case. Every other extension goes
			// through the MP3 path.
			if (extension.ToLower().Equals(".wav"))
			{
				Player.PlayerOpenWAVFile(fileName);
				labelFormat.Text = string.Format(@"{0:D} Hz, {1:D}-bit", Player.PlayerGetSamplesPerSec(), Player.PlayerGetBitsPerSample());
			}
			else if (extension.ToLower().Equals(".wma"))
			{
				Player.PlayerOpenWMAMP3File(fileName);
				// The player's bitrate in bit/s is shown as kbps: 320000 shows as 320.
				labelFormat.Text = string.Format(@"WMA, {0:D} kbps", Player.PlayerGetBitrate() / 1000);
			}
			#region mp3
				//MP3File
			else
			{
				Player.PlayerOpenWMAMP3File(fileName);
				labelFormat.Text = string.Format(@"MP3, {0:D} kbps", Player.PlayerGetBitrate() / 1000);
			}
			#endregion mp3

			//
			int ch = Player.PlayerGetChannel();
			// Any channel count other than 2 is shown as mono.
			if (ch == 2)
			{
				labelFormat.Text += ", stereo";
			}
			else
			{
				labelFormat.Text += ", mono";
			}

			//
			OPEN = true;
		}


        /// <summary>
        /// FileClose
        /// </summary>
        private void FileClose()
        {
            // Close
            Player.PlayerStop();
            // Stops before closing. OPEN is cleared only after both calls return.
            Player.PlayerClose();

            // Close
            OPEN = false;
        }

		// FileSave
		private void Click_FileSave(object sender, System.EventArgs e)
		{
			//
            LicenseExpiredReminder();

			//
			if (RECORD == true)
			{
                // While recording, Save asks for a split. The next data callback closes the
                // current file and RecordStart opens a fresh one, so the finished part stays in
                // the recording folder.
                try
                {
                    //
                    bRecSplit = true;

                    //
                    ButtonStates(ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Enable, ButtonState.Disable, ButtonState.Enable, ButtonState.Disable);
                }
                catch
                {
                }
            }
			#region Save
				//
			else if (enableSaveAfterRecord == true)
			{
                string strAllowManualSaveFileNameExt = Path.GetExtension(AllowManualSaveFileName);

                // 
				SaveFileDialog sfd = new SaveFileDialog();
                // The filter uses the recorded file's extension, so the moved file keeps its
                // format.
                sfd.Filter = string.Format(@"Audio file (*{0})|*{1}", strAllowManualSaveFileNameExt, strAllowManualSaveFileNameExt);
				sfd.RestoreDirectory = true;

				// The suggested name is a fixed string, not the recorded file's name.
				sfd.FileName = "QuaviNor";
				sfd.FileOk += new System.ComponentModel.CancelEventHandler(saveFileDialog1_FileOk);
				sfd.ShowDialog();
			}
			#endregion Save
				//
			else
			{
                // Neither recording nor save after record: the buttons return to the idle layout
                // with Rec and Open.
                ButtonStates(ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable);
			}
		}

        private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //
            FileDialog fd = (FileDialog)sender;
            string fName = fd.FileName;

            try
            {                
                // Close if open
                if (OPEN == true)
                {
                    // After ClickStop the recording is open for playback, so it is closed before
                    // the move.
                    FileClose();
                }

                // AllowDelete, unless the target is the recording itself
                if (File.Exists(fName) && !string.Equals(Path.GetFullPath(fName), Path.GetFullPath(AllowManualSaveFileName), StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(fName);
                }

                // Move
                File.Move(AllowManualSaveFileName, fName);
            }
            catch (Exception ex)
            {
                // The recording stays where it was recorded.
                MessageBox.Show(ex.Message, Application.ProductName);
            }

            // Runs even if the move failed.
            ButtonStates(ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable);

            // Display
            RecordedButOpenForPlay = false;
            // labelFilename goes back to the format status once the recording has been handled.
            ShowCurrentRecordingFormat();
        }

        // FileClose
        private void Click_FileClose(object sender, EventArgs e)
        {
            ClickFileClose();
        }

        private void ClickFileClose()
        {
            // Cleared even when nothing is open, so a later stop of playback no longer offers
            // Save.
            RecordedButOpenForPlay = false;

            // Display
            ShowCurrentRecordingFormat();

            try
            {
                // Close
                if (OPEN == true)
                {
                    FileClose();
                    // Idle layout: Rec and Open get Enable.
                    ButtonStates(ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable);
                }
            }
            catch
            {
            }
        }


		// Menu
		private void Click_Menu(object sender, System.EventArgs e)
		{
			// Opens the context menu at the cursor, converted to client coordinates.
			contextMenuStrip1.Show(this, this.PointToClient(Control.MousePosition));
		}

		private void FormYAR_DragDrop(object sender, DragEventArgs e)
		{
			// Dropping a file while idle or playing stops playback, closes what is open, opens the
			// dropped file and plays it at once.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] files = (string[]) e.Data.GetData(DataFormats.FileDrop);
				// Only the first dropped file is used.
				string fName = files[0];

				if (RECORD == true)
				{
					// ignore while recording
					return;
				}
				
				// Stop
				ClickStop();

				// Close if any
				ClickFileClose();

				// Open
				FileOpen(fName);

				// Play
				ClickPlay();
			}
		}

		private void FormYAR_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// Any file drag is accepted. The extension is checked only later, by FileOpen's
				// branches.
				e.Effect = DragDropEffects.All;
			}
		}
	
  #region MOVE, Mouse
		// draw on label
		private void labelTitle_MouseDown(object sender, MouseEventArgs e)
		{
			// Worked example: a press at (5, 3) on the label placed at (85, 14), with X = 3 and Y
			// = 25, gives the offset (-93, -42).
			int x = e.X;
			int y = e.Y;

			x += labelTitle.Location.X;
			y += labelTitle.Location.Y;

			x += X;
			y += Y;

			// The offset from the cursor to the window's top-left corner counts the label position
			// and the clipped border and caption (X, Y).
			mouse_offset = new Point(-x, -y);
		}

		private void labelTitle_MouseMove(object sender, MouseEventArgs e)
		{
			// Move Window
			if (e.Button == MouseButtons.Left)
			{
                // MousePosition is in screen coordinates, and adding the offset gives the window
                // Location that keeps the grabbed point under the cursor.
                System.Drawing.Point mousePos = Control.MousePosition;
                mousePos.Offset(mouse_offset.X, mouse_offset.Y);

                // Within 5 pixels of the left or top edge the window snaps, so the visible area
                // touches the edge instead of the hidden border.
                if (mousePos.X < (5 - X))
                {
                    mousePos.X = -X;
                }
                if (mousePos.Y < (5 - Y))
                {
                    mousePos.Y = -Y;
                }
                // The same snap applies at the right and bottom of the working area. The border
                // sizes are added back because they are clipped off.
                if (mousePos.X > (SystemInformation.WorkingArea.Right - Size.Width + 2 * X - 5))
                {
                    Rectangle r = SystemInformation.WorkingArea;
                    mousePos.X = r.Right - Size.Width + 2 * X;
                }
                if (mousePos.Y > (SystemInformation.WorkingArea.Bottom - Size.Height + Y + Y1 + 1 - 5))
                {
                    mousePos.Y = SystemInformation.WorkingArea.Bottom - Size.Height + Y + Y1 + 1;
                }

                // Each move is stored, so StartStandard restores the last position at the next
                // start.
                Location = mousePos;

                // Save Location
                profile.WriteProfileInt("MainX", Location.X);
                profile.WriteProfileInt("MainY", Location.Y);
			}
		}

		private void labelTitle_MouseUp(object sender, MouseEventArgs e)
		{
		}
	#endregion MOVE, Mouse

		/// <summary>
		/// Paint background
		/// </summary>
		private void FormYAR_Paint(object sender, PaintEventArgs e)
		{
			// Draws the composed image at the client origin. DoubleBuffered, set in
			// InitializeComponent, keeps repaints from flickering.
			e.Graphics.DrawImage(bitmapDraw, new Rectangle(0, 0, bitmapDraw.Width, bitmapDraw.Height));
		}

        //
        private void AboutActivate()
        {
            // Brings an already open About box to the front.
            formAboutBox.Activate();
        }

        //
        private System.Threading.Thread threadAbout = null;
        private AboutBox formAboutBox;

        /// <summary>
        /// A second click while the About thread is alive only activates the existing box.
        /// Otherwise a new thread shows a fresh modal box.
        /// </summary>
        private void aboutQuaviNorAudioRecorderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (threadAbout != null)
            {
                if (threadAbout.IsAlive)
                {
                    this.Invoke(new ThreadDelegate(AboutActivate));
                    return;
                }
            }

            // gives a bit flexibility for condition checking
            threadAbout = new System.Threading.Thread(new System.Threading.ThreadStart(About));
            threadAbout.Start();
        }

        private void About()
        {
            // Assembly as application
            System.Reflection.Assembly Asm = System.Reflection.Assembly.GetEntryAssembly();

            //
            formAboutBox = new AboutBox(Asm);

            // Settings
            formAboutBox.TopMost = profile.GetProfileBool("SettingsPreferenceTopMost", false);
            formAboutBox.ShowInTaskbar = true;
            formAboutBox.StartPosition = FormStartPosition.CenterScreen;

            // ShowDialog runs its own message loop on this worker thread, so the box stays open
            // independently of the main form until it is closed.
            formAboutBox.ShowDialog();
        }


        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (threadSettings != null)
            {
                if (threadSettings.IsAlive)
                {
                    // A second click only brings the running dialog to the front.
                    settingsPage.Activate();
                    return;
                }
            }
            //
            threadSettings = new System.Threading.Thread(new System.Threading.ThreadStart(StartSettings));
            // The settings dialog runs on its own STA thread. Its events arrive on that thread,
            // which is why the handlers use Invoke or the InvokeRequired setters.
            threadSettings.SetApartmentState(System.Threading.ApartmentState.STA);
            threadSettings.Start();
        }

        private void recordedFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // threading
            System.Threading.Thread threadBt = new System.Threading.Thread(new System.Threading.ThreadStart(RecordedFiles));
            threadBt.Start();
        }

        /// <summary>
        /// Opens the recording folder in the file browser on a worker thread, and errors are
        /// ignored. The folder is quoted so a path with spaces stays one argument.
        /// </summary>
        private void RecordedFiles()
        {
            //
            string dMyDoc = profile.GetProfileString("dMyDoc");

            try
            {
                //
                System.Diagnostics.ProcessStartInfo psd = new System.Diagnostics.ProcessStartInfo("explorer.exe");
                psd.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                psd.Arguments = "\"" + dMyDoc + "\"";
                System.Diagnostics.Process.Start(psd);
            }
            catch
            {
            }
        }

        private void onlineHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // threading
            System.Threading.Thread threadBt = new System.Threading.Thread(new System.Threading.ThreadStart(WebSite));
            threadBt.Start();
        }

        /// <summary>
        /// Opens the support page through the shell's default handler, on a worker thread.
        /// </summary>
        private void WebSite()
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/QuaviNorAudioRecorder");
        }

        private void labelTitle_MouseHover(object sender, EventArgs e)
        {
        }

        private void labelTitle_MouseEnter(object sender, EventArgs e)
        {
        }

        private void labelTitle_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs on the settings thread. The dialog shares this form's profile by reference and
        /// raises four events, which the handlers below marshal to the form or answer by reading
        /// the profile.
        /// </summary>
        private void StartSettings()
        {
            settingsPage = new Settings(ref this.profile);
            settingsPage.TopMostChecked += new EventHandler(settingsPage_TopMostChecked);
            settingsPage.RecordingFormatChanged += new EventHandler(settingsPage_RecordingFormatChanged);
            settingsPage.VOXSelectChanged += new EventHandler(settingsPage_VOXSelectChanged);
            settingsPage.VOXLevelChanged += new EventHandler(settingsPage_VOXLevelChanged);
            settingsPage.ShowInTaskbar = true;
            settingsPage.ShowDialog();
        }

        private void settingsPage_VOXLevelChanged(object sender, EventArgs e)
        {
            // Raised on the Settings thread; the slider draws itself, so it is moved on the form's.
            if (InvokeRequired) { Invoke(new EventHandler(settingsPage_VOXLevelChanged), sender, e); return; }
            sliderVOX.Position = profile.GetProfileInt("SettingsPreferenceNumericUpDownVOXLevel", 0);
            Vox = profile.GetProfileInt("SettingsPreferenceNumericUpDownVOXLevel", 0);
            labelVOXSetText(Vox.ToString());
        }

        /// <summary>
        /// Uses the InvokeRequired setters, because the event arrives on the settings thread.
        /// </summary>
        private void settingsPage_VOXSelectChanged(object sender, EventArgs e)
        {
            bool show = profile.GetProfileBool("SettingsPreferenceVOX", false);
            labelVOXSetVisible(show);
            sliderVOXSetVisible(show);
        }

        private void settingsPage_RecordingFormatChanged(object sender, EventArgs e)
        {
            // While a file is open the format labels show that file's details, so they are
            // refreshed only when nothing is open.
            if (OPEN == false)
            {
                // ShowCurrentRecordingFormat is invoked so it runs on the form's thread.
                this.Invoke(new ThreadDelegate(ShowCurrentRecordingFormat));
            }
        }

        private void TopMostChecked()
        {
            // Setting Checked raises CheckedChanged, which applies TopMost and writes it back to
            // the profile.
            ToolStripMenuItem_alwaysOnTop.Checked = profile.GetProfileBool("SettingsPreferenceTopMost");
        }

        private void settingsPage_TopMostChecked(object sender, EventArgs e)
        {
            this.Invoke(new ThreadDelegate(TopMostChecked));
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Refreshed each time the menu opens, so a change made in Settings shows in the menu.
            TopMostChecked();
        }

        #region ButtonStates
        /// <summary>
        /// Arguments are Rec, Play, Pause, Stop, Open, Save, Close. Disable sets state 2 and
        /// Enabled false. The two visibility values only show or hide the button. Any other value
        /// goes to yyButtonState as it is, and Enabled is left alone.
        /// </summary>
        private void ButtonStates(int Rec, int Play, int Pause, int Stop, int Open, int Save, int Close)
        {
            switch (Rec)
            {
                case ButtonState.Disable:
                    buttonRec.yyButtonState = ButtonState.Enable;
                    buttonRec.Enabled = false;
                    break;
                case ButtonState.DisableToHide:
                    buttonRec.Visible = false;
                    break;
                case ButtonState.DisableToShow:
                    buttonRec.Visible = true;
                    break;
                default:
                    buttonRec.yyButtonState = Rec;
                    break;
            }

            switch (Play)
            {
                case ButtonState.Disable:
                    buttonPlay.yyButtonState = ButtonState.Enable;
                    buttonPlay.Enabled = false;
                    break;
                case ButtonState.DisableToHide:
                    buttonPlay.Visible = false;
                    break;
                case ButtonState.DisableToShow:
                    buttonPlay.Visible = true;
                    break;
                default:
                    buttonPlay.yyButtonState = Play;
                    break;
            }

            switch (Pause)
            {
                case ButtonState.Disable:
                    buttonPause.yyButtonState = ButtonState.Enable;
                    buttonPause.Enabled = false;
                    break;
                case ButtonState.DisableToHide:
                    buttonPause.Visible = false;
                    break;
                case ButtonState.DisableToShow:
                    buttonPause.Visible = true;
                    break;
                default:
                    buttonPause.yyButtonState = Pause;
                    break;
            }

            switch (Stop)
            {
                case ButtonState.Disable:
                    buttonStop.yyButtonState = ButtonState.Enable;
                    buttonStop.Enabled = false;
                    break;
                case ButtonState.DisableToHide:
                    buttonStop.Visible = false;
                    break;
                case ButtonState.DisableToShow:
                    buttonStop.Visible = true;
                    break;
                default:
                    buttonStop.yyButtonState = Stop;
                    break;
            }

            switch (Open)
            {
                case ButtonState.Disable:
                    buttonFileOpen.yyButtonState = ButtonState.Enable;
                    buttonFileOpen.Enabled = false;
                    break;
                case ButtonState.DisableToHide:
                    buttonFileOpen.Visible = false;
                    break;
                case ButtonState.DisableToShow:
                    buttonFileOpen.Visible = true;
                    break;
                default:
                    buttonFileOpen.yyButtonState = Open;
                    break;
            }

            switch (Save)
            {
                case ButtonState.Disable:
                    buttonFileSave.yyButtonState = ButtonState.Enable;
                    buttonFileSave.Enabled = false;
                    break;
                case ButtonState.DisableToHide:
                    buttonFileSave.Visible = false;
                    break;
                case ButtonState.DisableToShow:
                    buttonFileSave.Visible = true;
                    break;
                default:
                    buttonFileSave.yyButtonState = Save;
                    break;
            }

            switch (Close)
            {
                case ButtonState.Disable:
                    buttonFileClose.yyButtonState = ButtonState.Enable;
                    buttonFileClose.Enabled = false;
                    break;
                case ButtonState.DisableToHide:
                    buttonFileClose.Visible = false;
                    break;
                case ButtonState.DisableToShow:
                    buttonFileClose.Visible = true;
                    break;
                default:
                    buttonFileClose.yyButtonState = Close;
                    break;
            }
        }
        #endregion ButtonStates

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("This will close the application and check for updates.\nDo you want to continue?",
                Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            if (dr == DialogResult.Yes)
            {
                // threading -- before Stop, not after that
                System.Threading.Thread threadBt = new System.Threading.Thread(new System.Threading.ThreadStart(CheckUpdates));
                // The update link is started on its own thread before StopAndClose ends any
                // recording or playback and closes the form.
                threadBt.Start();

                // and when success
                StopAndClose();
            }
        }

        private void CheckUpdates()
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/QuaviNorAudioRecorder/WebInstall/ElleTix3.application");
        }

        /// <summary>
        /// Stops without reopening the recording for playback, then closes. The flags are cleared
        /// first so FormClosing does not cancel.
        /// </summary>
        private void StopAndClose()
        {
            // Stop
            try
            {
                // Play False, Rec False
                if (RECORD)
                {
                    RECORD = false;
                    RECORDPAUSE = false;

                    RecordStop();
                }
                else if (PLAY)
                {
                    PLAY = false;

                    Player.PlayerStop();
                    Player.PlayerClose();
                }
            }
            catch
            {
            }

            // This is the main form
            Close();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StopAndClose();
        }


        /// <summary>
        /// Stores the mode and leaves exactly one mode item checked. An unknown value checks the
        /// standard item but is stored as given.
        /// </summary>
        private void SetCheckMode(int mode)
        {
            profile.WriteProfileInt("RecordingMode", mode);
            standardToolStripMenuItem.Checked = false;
            dualMonoToolStripMenuItem.Checked = false;
            timeShiftToolStripMenuItem.Checked = false;

            switch (mode)
            {
                case FormMainMode.StartStandard:
                    standardToolStripMenuItem.Checked = true;
                    break;
                case FormMainMode.StartDualMono:
                    dualMonoToolStripMenuItem.Checked = true;
                    break;
                case FormMainMode.StartTimeShift:
                    timeShiftToolStripMenuItem.Checked = true;
                    break;
                default:
                    standardToolStripMenuItem.Checked = true;
                    break;
            }
        }



        /// <summary>
        /// Each mode either shows this form or blocks in a mode dialog. A dialog's chosen Mode
        /// calls StartMode again, so switches nest on the stack until a dialog exits or standard
        /// mode is reached.
        /// </summary>
        private void StartMode(int mode)
        {
            SetCheckMode(mode);

            switch (mode)
            {
                case FormMainMode.StartStandard:
                    StartStandard();
                    break;
                case FormMainMode.StartDualMono:
                    StartDualMono();
                    break;
                case FormMainMode.StartTimeShift:
                    StartTimeShift();
                    break;
                default:
                    StartStandard();
                    break;
            }
        }

        /// <summary>
        /// A mode change needs the recorder idle and no file open. Returns false after telling the
        /// user.
        /// </summary>
        private bool CheckRecordingPlayback()
        {
            // check if recording is on going
            if (RECORD == true)
            {
                MessageBox.Show("Please stop recorder first.", Application.ProductName);
                return false;
            }
            else if (PLAY)
            {
                MessageBox.Show("Please stop recorder first.", Application.ProductName);
                return false;
            }
            else if (OPEN)
            {
                MessageBox.Show("Please close the opened file first.", Application.ProductName);
                return false;
            }
            return true;
        }

        private void dualMonoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Deferred to the timer, so CheckRecordingPlayback runs after the menu has closed.
            timerMenuItem.Start();
            menuItemToStart = "dualMono";
        }

        private void StartStandard()
        {
            //
            Show();
            WindowState = FormWindowState.Normal;
            ShowInTaskbar = true;

            // Delegate of Recorder and Player CallBack Functions
            RecorderPlayerDelegateInit();

            // restore
            int x = profile.GetProfileInt("MainX", (-X - 1));
            int y = profile.GetProfileInt("MainY", (-Y - 1));
            if ((x < -X) && (y < -Y))
            {
                // No saved position, so the window is centred. The drag snap never moves the
                // window left of -X or above -Y, so any saved position fails this test and is
                // restored.
                StartPosition = FormStartPosition.CenterScreen;
            }
            else
            {
                StartPosition = FormStartPosition.Manual;
                Location = new Point(x, y);
            }

            ShowCurrentRecordingFormat();
            // Idle layout: Rec and Open get Enable.
            ButtonStates(ButtonState.Enable, ButtonState.Disable, ButtonState.Disable, ButtonState.Disable, ButtonState.Enable, ButtonState.Disable, ButtonState.Disable);
        }

        private void StartDualMono()
        {
            // Main
            this.Hide();

            // DualMono
            FormDualMono frm = new FormDualMono(ref profile);
            frm.ShowInTaskbar = true;
            frm.WindowState = FormWindowState.Normal;
            // ShowDialog blocks until the dual-mono form closes. Its bExitMainAsWell or Mode then
            // decides what follows, and a mode switch calls StartMode again from here.
            frm.ShowDialog(); 

            //
            if (frm.bExitMainAsWell)
            {
                // bClose makes the timer tick close this form once StartMode has returned.
                bClose = frm.bExitMainAsWell;
            }
            else
            {
                //
                int mode = frm.Mode;
                StartMode(mode);
            }
        }

        private void StartTimeShift()
        {
            // Reached only through StartMode, which has just checked this item, so the value
            // stored here is true.
            Boolean alsoPlayback = timeShiftToolStripMenuItem.Checked;
            profile.WriteProfileBool("TimeShiftRecordPlayback", alsoPlayback);

            // Close MainForm
            this.Hide();

            // Dialog
            FormTimeShift frm = new FormTimeShift(ref profile);
            frm.ShowInTaskbar = true;
            frm.WindowState = FormWindowState.Normal;
            frm.ShowDialog();

            //
            if (frm.bExitMainAsWell)
            {
                // Here the form closes directly, while the dual-mono path goes through bClose.
                Close();
            }
            else
            {
                int mode = frm.Mode;
                StartMode(mode);
            }
        }

        private void timeShiftToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //
            timerMenuItem.Start();
            menuItemToStart = "timeShift";
        }

        private void standardToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            // Only stores the choice and checks the item. Standard mode starts at the next
            // startup, or when a mode dialog returns it.
            SetCheckMode(FormMainMode.StartStandard);
        }

        /// <summary>
        /// TopMost is cleared, so a browser can come in front. The stored TopMost preference is
        /// left as it is.
        /// </summary>
        private void purchaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Remove TopMost
            TopMost = false;

            // threading
            System.Threading.Thread threadBt = new System.Threading.Thread(new System.Threading.ThreadStart(Purchase));
            threadBt.Start();
        }

        private void Purchase()
        {
            // The purchase link is read from the main profile and started through the shell.
            string p = profileMain.GetProfileString("purchaseLink");
            System.Diagnostics.Process.Start(p);
        }

        private void licenseeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            timerMenuItem.Start();
            menuItemToStart = "LicenseKey";
        }

        private void LicenseKey()
        {
            //
            string regMode;
            // The label depends only on whether s4 holds its own key name.
            if (profileMain.GetProfileString("s4") != "s4")
            {
                regMode = "Trial User";
            }
            else
            {
                regMode = "Licensed User";
            }

            // Show registration form
            ClassShowFormReg main = new ClassShowFormReg();
            string strProductCode = profileMain.GetProfileString("productCode");
            // After the registration form returns, the title is rebuilt with the constructor's
            // rule, so any change to t3 or s4 shows there.
            main.Show(ref profileMain, regMode, TopMost, strProductCode, true);      // TopMost

            // FormText
            string productVersion = Application.ProductVersion;
            int pos = productVersion.LastIndexOf('.');
            string version = productVersion.Remove(pos);
            this.Text = string.Format("{0} {1}", Application.ProductName, version);
            int nInstance = profile.GetProfileInt("nInstance", 1);
            if (nInstance > 1)
            {
                this.Text = string.Format("{0} ({1})", this.Text, nInstance);
            }
            if ((profileMain.GetProfileString("t3").Equals("t3")) && (profileMain.GetProfileString("s4") != "s4"))
            {
                this.Text += ": Trial Expired!";
            }
        }

        private void alwaysOnTopToolStripMenuItem1_CheckedChanged(object sender, EventArgs e)
        {
            // Fires on clicks, because of CheckOnClick, and from TopMostChecked, and it stores the
            // state each time.
            TopMost = ToolStripMenuItem_alwaysOnTop.Checked;
            profile.WriteProfileBool("SettingsPreferenceTopMost", TopMost);
        }

        private void copyEXEToDesktopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks first, then copies a helper executable from the application folder to the
            // desktop under another name. An existing copy is overwritten, and failures are
            // ignored.
            DialogResult dr = MessageBox.Show("AudioMagic.exe will be created on the Desktop.\nYou can use it to pass command line arguments to the application.\nDo you want to continue?",
                Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            if (dr == DialogResult.Yes)
            {
                string DesktopDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string ToAudioMagicExe = Path.Combine(DesktopDirectory, "AudioMagic.exe");

                string ApplicationLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string ApplicationLocationDirectory = Path.GetDirectoryName(ApplicationLocation);
                string FromQuaviNorAudioMagicExe = Path.Combine(ApplicationLocationDirectory, "QuaviNorAudioMagic.exe");

                // Copy
                try
                {
                    // An existing copy on the desktop is overwritten.
                    Directory.CreateDirectory(DesktopDirectory);
                    File.Copy(FromQuaviNorAudioMagicExe, ToAudioMagicExe, true);
                }
                catch
                {
                }
            }
        }

        private void startAnotherInstanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // threading
            System.Threading.Thread threadBt = new System.Threading.Thread(new System.Threading.ThreadStart(StartInstance));
            threadBt.Start();
        }

        private void StartInstance()
        {
            try
            {
                // Starts a new process by a relative executable name. Any start failure is
                // ignored.
                System.Diagnostics.ProcessStartInfo psd = new System.Diagnostics.ProcessStartInfo(@"ElleTix.EXE");
                psd.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                System.Diagnostics.Process.Start(psd);
            }
            catch
            {
            }
        }

        private void toolStripMenuItem20Percent_Click(object sender, EventArgs e)
        {
            int opacity10 = 2;
            // Each opacity item stores its tenths value before applying it, so HandleOpacity
            // restores it at the next start.
            profile.WriteProfileInt("Opacity*10", opacity10);
            OpacitySet(opacity10);
        }

        private void toolStripMenuItem40Percent_Click(object sender, EventArgs e)
        {
            int opacity10 = 4;
            profile.WriteProfileInt("Opacity*10", opacity10);
            OpacitySet(opacity10);
        }

        private void toolStripMenuItem60Percent_Click(object sender, EventArgs e)
        {
            int opacity10 = 6;
            profile.WriteProfileInt("Opacity*10", opacity10);
            OpacitySet(opacity10);
        }

        private void toolStripMenuItem80Percent_Click(object sender, EventArgs e)
        {
            int opacity10 = 8;
            profile.WriteProfileInt("Opacity*10", opacity10);
            OpacitySet(opacity10);
        }

        private void toolStripMenuItem100Percent_Click(object sender, EventArgs e)
        {
            int opacity10 = 10;
            profile.WriteProfileInt("Opacity*10", opacity10);
            OpacitySet(opacity10);
        }

        /// <summary>
        /// One-shot: the timer stops at once and menuItemToStart is cleared afterwards, so each
        /// request runs once. The Interval is left at its default of 100 ms.
        /// </summary>
        private void timerMenuItem_Tick(object sender, EventArgs e)
        {
            timerMenuItem.Stop();

            switch (menuItemToStart)
            {
                // Load is requested only by the constructor, so this case runs once.
                case "Load":
                    HandleLoad();
                    break;
                case "dualMono":
                    if (CheckRecordingPlayback() == false)
                    {
                        break;
                    }
                    StartMode(FormMainMode.StartDualMono);
                    break;
                case "timeShift":
                    if (CheckRecordingPlayback() == false)
                    {
                        break;
                    }
                    StartMode(FormMainMode.StartTimeShift);
                    break;
                case "LicenseKey":
                    LicenseKey();
                    break;
                case "ClickFileOpen":
                    ClickFileOpen();
                    break;
            }

            // reset to default[idle]
            menuItemToStart = String.Empty;

            // Dual Mono Close
            if (bClose)
            {
                // After a dual-mono exit this closes the main form, once the tick has finished its
                // other work.
                this.Close();
            }
        }
	}
}
