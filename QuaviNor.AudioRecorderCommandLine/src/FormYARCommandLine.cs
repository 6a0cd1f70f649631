/*
 * Runs one command read from the profile key "sCommandLine" when the form loads, then closes the
 * form. A PROCESS command closes or kills processes and can start a program. A PLAY command opens
 * an audio file in the player library and replays it until a length has passed, or stops after one
 * pass when no length is given. A RECORD command opens a WAV, WMA or MP3 writer and feeds it
 * captured buffers until a length, the timed-stop setting or Cancel ends the run. Command values
 * are stored under "CommandLine…" profile keys and read back by the later steps. The PLAY, RECORD
 * and OPEN flags are shared by the timer, the stop paths and the native callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using QuaviNor.Data;
using QuaviNor.Win32;
using File = System.IO.File;

namespace QuaviNor
{
    /// <summary>
    /// Small fixed dialog that is shown minimized and holds only a cancel button. Its real work is
    /// driven by the command line, a one-second timer and callbacks from the recorder and player
    /// libraries.
    /// </summary>
    public class FormYARCommandLine : Form
    {
        private IContainer components;
        /// <summary>
        /// Drives the run length. ProcessCommandline sets its interval to 1000 ms and enables it
        /// only when the parsed length is nonzero.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private Button buttonCancelAll;

        /// <summary>
        /// Used with Invoke so that callback code can run form methods such as Close, Click_Stop
        /// and Click_Play on the form's thread.
        /// </summary>
        private delegate void ThreadDelegate();
        /// <summary>
        /// Default 44100 Hz × 2 bytes × 2 channels. RecordStart recomputes it from the opened format.
        /// </summary>
        private long nAvgBytesPerSec = 44100 * (16 / 8) * 2; //176400;
        // Mixer Out device
        private Profile profile;
        /// <summary>
        /// Current capture format. RecordStart sets these from the chosen encoder, and the data
        /// callback reads nBit to pick its 4-byte or 2-byte frame stride.
        /// </summary>
        private ushort nChannels = 2;
        private uint nHz = 44100;
        private ushort nBit = 16;
        /// <summary>
        /// Bitrate in kbps as parsed from the WMA or MP3 format string, or 0 for lossless WMA. The
        /// WAV branch passes on whatever value the field already holds.
        /// </summary>
        private uint nBitrate;
        // File Write 
        private FileWrite Writer;
        // File Read
        private FileRead Reader;
        // Ctrl Ctrl
        private bool PLAY;
        /// <summary>
        /// OPEN is true while a file is loaded in the player. RECORD and PLAY mark an active
        /// recording or playback, and each stop path clears them before it stops, so a second stop
        /// does nothing.
        /// </summary>
        private bool OPEN;
        private bool RECORD;
        // dynamic relay function
        private DELEGATE delegateWaveOutOpenFunc;
        /// <summary>
        /// These delegates are passed to the native libraries, which call them later. Keeping them
        /// in fields keeps the delegate objects reachable for as long as the form lives.
        /// </summary>
        private DELEGATE delegateWaveOutDoneFunc;
        private DELEGATE delegateWaveOutCloseFunc;
        private DELEGATE dgOutFileOpenFunc;
        private DELEGATE delegateWaveOutFileCloseFunc;
        /// <summary>
        /// The four profile delegates let the recorder library read and write settings through this
        /// form's profile.
        /// </summary>
        private GetIntFPTR dgGetInt;
        private WriteIntFPTR dgWriteInt;
        private GetStringFPTR dgGetString;
        private WriteStringFPTR dgWriteString;
        /// <summary>
        /// The three recorder delegates are the open, data and stop callbacks. Only the data
        /// callback does any work.
        /// </summary>
        private CALLBACKPROC dgRecorderWaveInOpenFunc;
        private CALLBACKBUFFER dgRecorderWaveInDataFunc;
        private CALLBACKPROC dgRecorderWaveInStopFunc;
        // Timed Recording
        private long TimedRecordStop;
        /// <summary>
        /// TimedStop is copied from the timed-stop preference in Click_Rec, and TimedRecordStop
        /// holds that limit in whole seconds.
        /// </summary>
        private bool TimedStop;
        /// <summary>
        /// Set only by the PLAY command. While it is true, the playback-close callback either
        /// replays the file or ends the run.
        /// </summary>
        private bool bCommandLineTimer;
        /// <summary>
        /// The timer compares the time elapsed since datetimeStartTime with timespanLength.
        /// ProcessCommandline sets both fields.
        /// </summary>
        private DateTime datetimeStartTime = DateTime.Now;
        private TimeSpan timespanLength = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Totals for the whole run. The time values are in 100-ns ticks: bytes × 10,000,000 /
        /// bytes per second. For example, 176400 bytes at 176400 B/s give 10,000,000 ticks, which
        /// is one second.
        /// </summary>
        private long totalRecordedBytes;
        private long totalRecordedTime;
	
        /// <summary>
        /// Same counts as above, but RecordStart resets them for each file it opens.
        /// </summary>
        private long trackRecordedBytes;
        private long trackRecordedTime;
 
        public FormYARCommandLine(ref Profile profile)
        {
            InitializeComponent();
            this.profile = profile;
            // From C# Help File: To activate your application and avoid the flashing taskbar button
            // Set the WindowState property of the Form to Minimized
            WindowState = FormWindowState.Minimized;
            this.Text = "QuaviNor Audio Recorder Command Line Mode";
            // Instance numbers above 1 are added to the caption; for instance, 3 gives "… Command
            // Line Mode (3)".
            int profileInt = profile.GetProfileInt("nInstance", 1);
            if (profileInt > 1)
            {
                this.Text = string.Format("{0} ({1})", this.Text, profileInt);
            }
            Writer = new FileWrite();
            Reader = new FileRead();

            // Check My Documents folder existance. If not, create one.
            string sMyDocuments = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // The default data folder is a subfolder of the user's documents folder, named after
            // Application.ProductName.
            string sMyDoc = Path.Combine(sMyDocuments, System.Windows.Forms.Application.ProductName);
            string profileMyDoc = profile.GetProfileString("dMyDoc", sMyDoc);
 
 
            DirectoryInfo infoFolder = new DirectoryInfo(profileMyDoc);
            // The folder read (the stored one, or the default) is left in the profile for the later
            // readers. When it no longer exists, the setting is reset to the default folder under
            // the user's documents, and that folder is created if needed.
            profile.WriteProfileString("dMyDoc", profileMyDoc);
            if (infoFolder.Exists == false)
            {
                profile.WriteProfileString("dMyDoc", sMyDoc);
                DirectoryInfo infoMyDoc = new DirectoryInfo(sMyDoc);
                if (infoMyDoc.Exists == false)
                {
                    infoMyDoc.Create();
                    infoMyDoc.Refresh();
                }
            }
           
            // Create Instances
            Player.PlayerCreate();
            // Both native instances are created before RecorderPlayerDelegateInit hands them their
            // callbacks.
            Recorder.RecorderCreate();

            // Create Player Delegate
            delegateWaveOutOpenFunc = new DELEGATE(WaveOutOpenFunc);
            delegateWaveOutDoneFunc = new DELEGATE(WaveOutDoneFunc);
            delegateWaveOutCloseFunc = new DELEGATE(WaveOutCloseFunc);
            dgOutFileOpenFunc = new DELEGATE(WaveOutFileOpenFunc);
            delegateWaveOutFileCloseFunc = new DELEGATE(WaveOutFileCloseFunc);
            // Create Recorder Delegate
            dgGetInt = new GetIntFPTR(GetProfileInt);
            dgWriteInt = new WriteIntFPTR(WriteProfileInt);
            dgGetString = new GetStringFPTR(GetProfileString);
            dgWriteString = new WriteStringFPTR(WriteProfileString);
            dgRecorderWaveInOpenFunc = new CALLBACKPROC(RecorderWaveInOpenFunc);
            dgRecorderWaveInDataFunc = new CALLBACKBUFFER(RecorderWaveInDataFunc);
            dgRecorderWaveInStopFunc = new CALLBACKPROC(RecorderWaveInStopFunc);
            // Pass Recorder Player Delegates
            RecorderPlayerDelegateInit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormYARCommandLine));
            timer1 = new System.Windows.Forms.Timer(components);
            buttonCancelAll = new Button();
            this.SuspendLayout();
            // 
            // timer1
            // 
            timer1.Tick += new EventHandler(timer1_Tick);
            // 
            // buttonCancelAll
            // 
            buttonCancelAll.Location = new Point(64, 24);
            buttonCancelAll.Name = "buttonCancelAll";
            buttonCancelAll.Size = new Size(288, 23);
            buttonCancelAll.TabIndex = 0;
            buttonCancelAll.Text = "Cancel All Pending Command Lines and Exit";
            buttonCancelAll.UseVisualStyleBackColor = true;
            buttonCancelAll.Click += new EventHandler(buttonCancelAll_Click);
            // 
            // FormYARCommandLine
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(414, 59);
            this.Controls.Add(buttonCancelAll);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "FormYARCommandLine";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "QuaviNor Audio Recorder";
            this.FormClosed += new FormClosedEventHandler(FormYARCommandLine_FormClosed);
            this.FormClosing += new FormClosingEventHandler(FormYARCommandLine_FormClosing);
            this.Load += new EventHandler(FormYARCommandLine_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Registers every callback delegate with the recorder and player libraries. From then on,
        /// the libraries read settings and report capture buffers and playback events through this
        /// form.
        /// </summary>
        private void RecorderPlayerDelegateInit()
        {
            Recorder.RecorderGetProfileIntCallBack(dgGetInt);
            Recorder.RecorderGetProfileStringCallBack(dgGetString);
            Recorder.RecorderWriteProfileIntCallBack(dgWriteInt);
            Recorder.RecorderWriteProfileStringCallBack(dgWriteString);
            Recorder.RecorderWaveInOpenCallBack(dgRecorderWaveInOpenFunc);
            Recorder.RecorderWaveInDataCallBack(dgRecorderWaveInDataFunc);
            Recorder.RecorderWaveInStopCallBack(dgRecorderWaveInStopFunc);

            Player.PlayerWaveOutOpenCallBack(delegateWaveOutOpenFunc);
            Player.PlayerWaveOutDoneCallBack(delegateWaveOutDoneFunc);
            Player.PlayerWaveOutCloseCallBack(delegateWaveOutCloseFunc);
            Player.PlayerWaveOutFileOpenCallBack(dgOutFileOpenFunc);
            Player.PlayerWaveOutFileCloseCallBack(delegateWaveOutFileCloseFunc);
        }

        /// <summary>
        /// Parses one command and acts on it. Each branch strips its keyword, takes the next two
        /// characters as separators, and splits the rest into KEY/value pairs. A pair counts only
        /// when it splits into exactly two parts, so a value that contains the key separator is
        /// ignored. Unknown keys are skipped.
        /// </summary>
        private void ProcessCommandline(string sCommandLine)
        {
            // These keys are reset on every run so that earlier runs do not leak into this one.
            // The folder defaults to "cmd_path" and the length to "0". Keys for the file name and
            // format are not reset.
            string sTargetFolder = profile.GetProfileString("cmd_path");
            profile.WriteProfileBool("CommandLinePlay", false);
            profile.WriteProfileString("CommandLineFolder", sTargetFolder);
            profile.WriteProfileString("CommandLineLength", "0");

            char[] delimiter;
            string[] subtokens;
            string subtoken;

            if (sCommandLine.StartsWith("PROCESS"))
            {
                sCommandLine = sCommandLine.Remove(0, 7);
                sCommandLine = sCommandLine.Trim();
 
                // The first character separates a key from its value, and the second separates
                // pairs. For example, "PROCESS =;START=app.exe;STYLE=HIDDEN" yields '=' and ';',
                // then the pairs START=app.exe and STYLE=HIDDEN. At least two characters must
                // follow the keyword.
                delimiter = sCommandLine.ToCharArray(0, 2);
                sCommandLine = sCommandLine.Remove(0, 2);
                sCommandLine = sCommandLine.Trim();
 
                bool nStart = true;
                string sStart = null;
                string sFolder = null;
                string sArguments = null;
                string sStyle = null;

                // KILL and KILLID act at once, in the order their pairs appear. START, FOLDER,
                // ARGUMENTS and STYLE are only collected here and used after the loop.
                foreach (string token in sCommandLine.Split(delimiter[1]))
                {
                    subtoken = token;
                    subtoken = subtoken.Trim();
                    subtokens = subtoken.Split(delimiter[0]);

                    subtoken = string.Empty;
                    if (subtokens.Length == 2)
                    {
                        switch (subtokens[0])
                        {
                            case "KILL":
                                {
                                    // Any KILL or KILLID pair turns off the start step for the
                                    // whole command, even when a START pair is also present.
                                    nStart = false;
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    ProcessKill.TryCloseMainWindowOrKillProcess(subtoken);
                                    break;
                                }
                            case "KILLID":
                                {
                                    nStart = false;
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    if (subtoken != null)
                                    {
                                        try
                                        {
                                            // A value that is not an integer throws here and is
                                            // silently skipped, so nothing is closed for that
                                            // pair.
                                            int nID = int.Parse(subtoken);
                                            ProcessKill.TryCloseMainWindowOrKillProcess(nID);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    break;
                                }
                            case "START":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    sStart = subtoken;
                                    break;
                                }
                            case "FOLDER":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    sFolder = subtoken;
                                    break;
                                }
                            case "ARGUMENTS":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    sArguments = subtoken;
                                    break;
                                }
                            case "STYLE":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    sStyle = subtoken;
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }

                // The window style starts as Normal. Only HIDDEN, MAXIMIZED and MINIMIZED change
                // it; any other STYLE value falls back to Normal.
                if (nStart)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(sStart);
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                    if (sStyle != null)
                    {
                        switch (sStyle)
                        {
                            case "HIDDEN":
                                {
                                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                    break;
                                }
                            case "MAXIMIZED":
                                {
                                    startInfo.WindowStyle = ProcessWindowStyle.Maximized;
                                    break;
                                }
                            case "MINIMIZED":
                                {
                                    startInfo.WindowStyle = ProcessWindowStyle.Minimized;
                                    break;
                                }
                            case "NORMAL":
                            default:
                                {
                                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                                    break;
                                }
                        }
                    }
                    if (sFolder != null)
                    {
                        startInfo.WorkingDirectory = sFolder;
                    }
                    if (sArguments != null)
                    {
                        startInfo.Arguments = sArguments;
                    }
                    // A missing program, or no START, starts nothing; the form still closes.
                    try
                    {
                        Process.Start(startInfo);
                    }
                    catch
                    {
                    }
                }

                // A PROCESS command always ends the form once kills and the optional start are
                // done.
                Close();
            }
            else if (sCommandLine.StartsWith("PLAY"))
            {
                sCommandLine = sCommandLine.Remove(0, 4);
                sCommandLine = sCommandLine.Trim();
 
                // Same separator rule as in PROCESS: two characters, key separator first, then
                // pair separator.
                delimiter = sCommandLine.ToCharArray(0, 2);
                sCommandLine = sCommandLine.Remove(0, 2);
                sCommandLine = sCommandLine.Trim();

                foreach (string token in sCommandLine.Split(delimiter[1]))
                {
                    subtoken = token;
                    subtoken = subtoken.Trim();
                    subtokens = subtoken.Split(delimiter[0]);

                    subtoken = string.Empty;
                    if (subtokens.Length == 2)
                    {
                        switch (subtokens[0])
                        {
                            case "FILE":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineFileName", subtoken);
                                    break;
                                }
                            case "LENGTH":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineLength", subtoken);
                                    break;
                                }
                            case "FOLDER":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineFolder", subtoken);
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }

                // Without a FILE pair, the name already stored in the profile is used. Without a
                // FOLDER pair, the folder comes from "cmd_path".
                string sFileName = profile.GetProfileString("CommandLineFileName");
                string sFolder = profile.GetProfileString("CommandLineFolder");
                string sFilePath = Path.Combine(sFolder, sFileName);

                string sLength = profile.GetProfileString("CommandLineLength");
                int nHour = 0;
                int nMinute = 0;
                int nSecond = 0;
                // Colon parts are read from the right: "1:02:03" is 1 h 2 min 3 s, "2:30" is 2 min
                // 30 s, and "90" is 90 s, which TimeSpan turns into 1:30. Parsing stops at the
                // first bad part, and that part and every later one stay 0. So "2:x" gives 2
                // minutes.
                string[] sLengths = sLength.Split(':');
                if (sLengths.Length == 3)
                {
                    try
                    {
                        nHour = int.Parse(sLengths[0]);
                        nMinute = int.Parse(sLengths[1]);
                        nSecond = int.Parse(sLengths[2]);
                    }
                    catch
                    {
                    }
                }
                else if (sLengths.Length == 2)
                {
                    try
                    {
                        nMinute = int.Parse(sLengths[0]);
                        nSecond = int.Parse(sLengths[1]);
                    }
                    catch
                    {
                    }
                }
                else if (sLengths.Length == 1)
                {
                    try
                    {
                        nSecond = int.Parse(sLengths[0]);
                    }
                    catch
                    {
                    }
                }
                timespanLength = new TimeSpan(nHour, nMinute, nSecond);
                // A zero length starts no timer. Playback then runs once, and WaveOutCloseFunc
                // ends the form when the player closes.
                if (timespanLength.Equals(new TimeSpan(0, 0, 0)) == false)
                {
                    timer1.Interval = 1000;
                    timer1.Enabled = true;
                }
                datetimeStartTime = DateTime.Now;
                // Arms WaveOutCloseFunc: when playback closes, the file replays while the timer
                // runs, or the form ends if no length was given.
                bCommandLineTimer = true;
                // Closes the form at once if the file does not exist; otherwise playback starts.
                AlarmOff(sFilePath);
            }
            else if (sCommandLine.StartsWith("RECORD"))
            {
                sCommandLine = sCommandLine.Remove(0, 6);
                sCommandLine = sCommandLine.Trim();
 
                delimiter = sCommandLine.ToCharArray(0, 2);
                sCommandLine = sCommandLine.Remove(0, 2);
                sCommandLine = sCommandLine.Trim();

                // Format Wav By Default
                // Static Display
                DateTime currentDateTime = DateTime.Now;

                // Get Profile String
                string profileMyDoc = profile.GetProfileString("dMyDoc", "C:");

                profile.WriteProfileString("CommandLineFolder", profileMyDoc);

                string profileString = profile.GetProfileString("SettingsFileSaveFileNamePrefix", "QuaviNor");
                // Default name is prefix_YYYYMMDD_HHMMSS_mmm, with the year unpadded and no
                // extension. RecordStart adds the extension, and a FILE pair replaces the whole name.
                string fileName = profileString + "_" + currentDateTime.Year + currentDateTime.Month.ToString("00") + currentDateTime.Day.ToString("00") +
                    "_" + currentDateTime.Hour.ToString("00") + currentDateTime.Minute.ToString("00") + currentDateTime.Second.ToString("00") + "_" +  currentDateTime.Millisecond.ToString("000");
                profile.WriteProfileString("CommandLineFileName", fileName);

                // Same pair format as PLAY, plus FORMAT, RATE, CHANNEL and BIT. Each value is only
                // stored under its CommandLine key.
                foreach (string token in sCommandLine.Split(delimiter[1]))
                {
                    subtoken = token;
                    subtoken = subtoken.Trim();
                    subtokens = subtoken.Split(delimiter[0]);

                    subtoken = string.Empty;
                    if (subtokens.Length == 2)
                    {
                        switch (subtokens[0])
                        {
                            case "FILE":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineFileName", subtoken);
                                    break;
                                }
                            case "LENGTH":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineLength", subtoken);
                                    break;
                                }
                            case "FOLDER":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineFolder", subtoken);
                                    break;
                                }
                            case "FORMAT":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineFormat", subtoken);
                                    break;
                                }
                            case "RATE":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineRate", subtoken);
                                    break;
                                }
                            case "CHANNEL":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineChannel", subtoken);
                                    break;
                                }
                            case "BIT":
                                {
                                    subtoken = subtokens[1];
                                    subtoken = subtoken.Trim();
                                    profile.WriteProfileString("CommandLineBit", subtoken);
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }

                // The length is parsed the same way as for PLAY. The start time is taken after the
                // timer is enabled, and the timer later compares against it.
                string sLength = profile.GetProfileString("CommandLineLength");
                int nHour = 0;
                int nMinute = 0;
                int nSecond = 0;
                string[] sLengths = sLength.Split(':');
                if (sLengths.Length == 3)
                {
                    try
                    {
                        nHour = int.Parse(sLengths[0]);
                        nMinute = int.Parse(sLengths[1]);
                        nSecond = int.Parse(sLengths[2]);
                    }
                    catch
                    {
                    }
                }
                else if (sLengths.Length == 2)
                {
                    try
                    {
                        nMinute = int.Parse(sLengths[0]);
                        nSecond = int.Parse(sLengths[1]);
                    }
                    catch
                    {
                    }
                }
                else if (sLengths.Length == 1)
                {
                    try
                    {
                        nSecond = int.Parse(sLengths[0]);
                    }
                    catch
                    {
                    }
                }
                timespanLength = new TimeSpan(nHour, nMinute, nSecond);
                if (timespanLength.Equals(new TimeSpan(0, 0, 0)) == false)
                {
                    timer1.Interval = 1000;
                    timer1.Enabled = true;
                }
                datetimeStartTime = DateTime.Now;

                // Recognizes WAV, WMA and MP3 in any letter case and stores the choice in
                // "Encode". Any other value leaves the stored encoder unchanged, and RecordStart
                // reads it.
                string sFormat = profile.GetProfileString("CommandLineFormat");
                switch (sFormat.ToUpper())
                {
                    case "WAV":
                        {
                            profile.WriteProfileInt("Encode", (int)Encode.WAV);
                            break;
                        }
                    case "WMA":
                        {
                            profile.WriteProfileInt("Encode", (int)Encode.WMA);
                            break;
                        }
                    case "MP3":
                        {
                            profile.WriteProfileInt("Encode", (int)Encode.MP3);
                            break;
                        }
                }

                // Starts recording. A zero length starts no timer, so the run then ends only by
                // the timed-stop setting, Cancel, or closing the form.
                Click_Rec();
            }
            else
            {
                Close();
            }
        }
 
        // Form Load Display Settings
        private void FormYARCommandLine_Load(object sender, System.EventArgs e)
        {
            // An empty command does nothing, and the minimized form stays open until it is closed
            // or cancelled. Text with no known keyword closes the form.
            string sCommandLine = profile.GetProfileString("sCommandLine");
            if (sCommandLine != string.Empty)
            {
                ProcessCommandline(sCommandLine);
            }
        }

        /// <summary>
        /// Stops whatever is active before the form goes away. Recording takes precedence over
        /// playback. After StopAndClose this finds both flags already cleared and does nothing.
        /// </summary>
        private void FormYARCommandLine_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Reset Recording or Playing...
            try
            {
                if (RECORD)
                {
                    RECORD = false;
                    RecordStop();
                }
                else if (PLAY)
                {
                    PLAY = false;
                    // Cleared so that the close callback of this stop does not replay the file.
                    bCommandLineTimer = false;
                    Player.PlayerStop();
                    Player.PlayerClose();
                    OPEN = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs after FormClosing has stopped any activity. It releases the recorder, closes the
        /// player only if a file is still open, then releases the player.
        /// </summary>
        private void FormYARCommandLine_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Release Recorder Instances
             Recorder.RecorderDelete();
            // Release Player Instances
            if (OPEN)
            {
                Player.PlayerClose();
            }
           Player.PlayerDelete();
         }

        //==================================================//
        // Interface					    //
        //==================================================//
        public int GetProfileInt(String s1, int i)
        {
            return profile.GetProfileInt(s1, i);
        }

        public void WriteProfileInt(String s1, int i)
        {
            profile.WriteProfileInt(s1, i);
        }

        public string GetProfileString(String s1, String s2)
        {
            return profile.GetProfileString(s1, s2);
        }

        public void WriteProfileString(String s1, String s2)
        {
            profile.WriteProfileString(s1, s2);
        }

        //==================================================//
        // WaveIn						    //
        //==================================================//
        private void RecorderWaveInOpenFunc(ref CallBackParam p1)
        {
        }
        
        // Write a Buffer
        private void RecorderWaveInDataFunc(byte[] p1, int p2, ref CallBackParam p)
        {
            // With waveInDeviceInputChannel 1 the left sample is copied into both channels, and
            // with any other nonzero value the right sample is. 0 passes the buffer through
            // unchanged. The loops assume interleaved stereo frames: 4 bytes per frame at 16 bits,
            // 2 bytes at 8 bits. p2 must be a whole number of frames or the indexing runs past the
            // end. RecordStart refuses to record unless nChannels is 2.
            byte[] source = p1;
            // The channel remap runs before the RECORD check, so it happens even for buffers that
            // are then thrown away.
            int nSyncSource = profile.GetProfileInt("waveInDeviceInputChannel", 0);
            if (nSyncSource != 0)
            {
                source = new byte[p2];
                if (nSyncSource == 1)
                {
                    if (nBit == 16) // WAV16
                    {
                        int k = 0;
                        for (int i = 0; i < p2; i += 4)
                        {
                            source[k] = p1[i]; // Left Low Byte
                            source[k + 1] = p1[i + 1]; // Left High Byte
                            source[k + 2] = p1[i]; // Right Low Byte
                            source[k + 3] = p1[i + 1]; // Right High Byte
                            k += 4;
                        }
                    }
                    else // WAV08
                    {
                        int k = 0;
                        for (int i = 0; i < p2; i += 2)
                        {
                            source[k] = p1[i]; // Left Byte
                            source[k + 1] = p1[i]; // Right Byte
                            k += 2;
                        }
                    }
                }
                else
                {
                    if (nBit == 16) // WAV16
                    {
                        int k = 0;
                        for (int i = 0; i < p2; i += 4)
                        {
                            source[k] = p1[i + 2]; // Left Low Byte
                            source[k + 1] = p1[i + 3]; // Left High Byte
                            source[k + 2] = p1[i + 2]; // Right Low Byte
                            source[k + 3] = p1[i + 3]; // Right High Byte
                            k += 4;
                        }
                    }
                    else // WAV08
                    {
                        int k = 0;
                        for (int i = 0; i < p2; i += 2)
                        {
                            source[k] = p1[i + 1]; // Left Byte
                            source[k + 1] = p1[i + 1]; // Right Byte
                            k += 2;
                        }
                    }
                }
            }

            // Recording
            if (RECORD == false)
            {
                return;
            }
            // Both sides are in 100-ns ticks: a 10 s limit is 100,000,000 ticks. At 176400 B/s,
            // that limit passes after 1,764,000 bytes. The total is checked before the current
            // buffer is counted, so the buffer that crosses the limit is still written, and the
            // stop happens on the next one.
            if (TimedStop == true && totalRecordedTime > TimedRecordStop * 1000 * 10000)
            {
                if (RECORD == true)
                {
                    // Click_Stop clears RECORD first, so buffers that arrive afterwards return at
                    // the check above.
                    Click_Stop();
                    // The timed stop ends the run, as the timer and Cancel do.
                    Invoke(new ThreadDelegate(Close));
                }
                return;
            }

            totalRecordedBytes += p2;
            // Recomputed from the running byte total, not added up per buffer, so rounding does
            // not build up. For example, 88200 bytes at 176400 B/s give 5,000,000 ticks, or 0.5 s.
            totalRecordedTime = (totalRecordedBytes * 1000 * 10000) / nAvgBytesPerSec;

            trackRecordedBytes += p2;
            trackRecordedTime = (trackRecordedBytes * 1000 * 10000) / nAvgBytesPerSec;

            // Writes the remapped copy when a single input channel is chosen, otherwise the
            // original buffer. The count is p2 in both cases.
            Writer.Write(source, p2);
            
        }

        private void RecorderWaveInStopFunc(ref CallBackParam p)
        {
        }
        //==================================================//
        // WaveOut						    //
        //==================================================//
        private void WaveOutOpenFunc(long p1, long p2, long p3)
        {
        }

        private void WaveOutDoneFunc(long p1, long p2, long p3)
        {
        }
        //
        // Stop and Close or Replay when Playback Closes
        //
        private void WaveOutCloseFunc(long p1, long p2, long p3)
        {
            if (bCommandLineTimer)
            {
                if (timespanLength.Equals(new TimeSpan(0, 0, 0)))
                {
                    // With no length given, one pass ends the run: stop, close the file, then
                    // close the form.
                    Invoke(new ThreadDelegate(Click_Stop));
                    Invoke(new ThreadDelegate(FileClose));
                    Close();
                }
                else
                {
                    // With a length given, playback starts again from the still-open file until
                    // the timer ends the run.
                    Invoke(new ThreadDelegate(Click_Play));
                }
            }
        }

        private void WaveOutFileOpenFunc(long p1, long p2, long p3)
        {
        }

        private void WaveOutFileCloseFunc(long p1, long p2, long p3)
        {
        }


        //==================================================//
        // Recording						//
        //==================================================//
        // 
        // Start Button Click
        //
        private void Click_Rec()
        {
            // Assigns and tests in one step: TimedStop takes the preference value, and the limit
            // is computed only when it is true. For example, 0 h 2 min 5 s gives 125.
            if (TimedStop = profile.GetProfileBool("SettingsPreferenceCheckBoxTimedStop", false))
            {
                int hours = profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStophh", 0);
                int minutes = profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStopmm", 0);
                int seconds = profile.GetProfileInt("SettingsPreferenceNumericUpDownTimedStopss", 0);
                TimedRecordStop = (hours * 3600 + minutes * 60 + seconds);
            }

            RecordStart();
        }
        //
        // WMA on Busy Mode...But MP3 on Thread by Callback Event
        //
        private bool RecordStart()
        {
            trackRecordedTime = 0;
            trackRecordedBytes = 0;

            // Get File Name
            string sFileName = profile.GetProfileString("CommandLineFileName");
            // Get File Name Folder
            string textboxFileNameFolder = profile.GetProfileString("CommandLineFolder");
            // A missing output folder is created first, so the writer opens into an existing
            // folder.
            DirectoryInfo infoFolder = new DirectoryInfo(textboxFileNameFolder);
            if (infoFolder.Exists == false)
            {
                infoFolder.Create();
                infoFolder.Refresh();
            }
            string sParam = string.Empty;
            string sFilePath = Path.Combine(textboxFileNameFolder, sFileName);
            // Open Encode Output File by WAV,WMA,MP3
            //*************************************************
            int profileInt = profile.GetProfileInt("Encode", (int)Encode.WAV);
            // Only the WAV, WMA and MP3 values open a writer.
            switch ((Encode)profileInt)
            {
                case Encode.WAV:
                    {
                        sFilePath += ".wav";
                        sParam = profile.GetProfileString("sWAVFormat", "44100 Hz, 16-bit, stereo");
                        string[] subtokens = sParam.Split(',');
                        if (subtokens.Length >= 3)
                        {
                            // TrimEnd strips trailing characters from the given set. So "44100 Hz"
                            // becomes "44100", and " 16-bit" becomes " 16", which Parse accepts.
                            // Any third part other than "mono" means stereo. With fewer than three
                            // parts, the previous format values stay.
                            nHz = uint.Parse(subtokens[0].TrimEnd(' ', 'H', 'z'));
                            nBit = ushort.Parse(subtokens[1].TrimEnd(' ', '-', 'b', 'i', 't'));
                            if (subtokens[2].Trim() == "mono")
                            {
                                nChannels = 1;
                            }
                            else
                            {
                                nChannels = 2;
                            }
                        }
                        Writer.Open(sFilePath, nChannels, nHz, nBit, nBitrate);
                        break;
                    }
                case Encode.WMA:
                    {
                        sFilePath += ".wma";
                        sParam = profile.GetProfileString("sWMAFormat", "320 kbps, stereo");
                        // "Lossless" sets bitrate 0. Otherwise the first part, such as "320 kbps",
                        // becomes 320. The format itself is not parsed from the string.
                        if (sParam.Equals("Lossless"))
                        {
                            nBitrate = 0;
                        }
                        else
                        {
                            string[] subtokens = sParam.Split(',');
                            if (subtokens.Length >= 2)
                            {
                                nBitrate = uint.Parse(subtokens[0].TrimEnd(' ', 'k', 'b', 'p', 's'));
                            }
                        }
                        WAVEFORMATEX safeHandle = new WAVEFORMATEX();
                        // The writer fills in the WAVEFORMATEX it chose, and the capture format is
                        // copied from it.
                        Writer.Open(sFilePath, ref safeHandle, nBitrate);
                        nChannels = safeHandle.nChannels;
                        nHz = safeHandle.nSamplesPerSec;
                        nBit = safeHandle.wBitsPerSample;
                        break;
                    }
                case Encode.MP3:
                    {
                        sFilePath += ".mp3";
                        sParam = profile.GetProfileString("sMP3Format", "320 kbps, stereo");
                        string[] subtokens = sParam.Split(',');
                        if (subtokens.Length >= 2)
                        {
                            nBitrate = uint.Parse(subtokens[0].TrimEnd(' ', 'k', 'b', 'p', 's'));
                            if (subtokens[1].Trim() == "mono")
                            {
                                nChannels = 1;
                            }
                            else
                            {
                                nChannels = 2;
                            }
                        }
                        // MP3 capture is always 44100 Hz at 16 bits; only the bitrate and channel
                        // count come from the setting.
                        nHz = 44100;
                        nBit = 16;

                        Writer.Open(sFilePath, nChannels, nHz, nBit, nBitrate);
                        break;
                    }
            }
            //*************************************************
            // if waveInDeviceInputChannel is either Left/Right then nChannels must be stereo
            int nSyncSource = profile.GetProfileInt("waveInDeviceInputChannel", (int)0);
            if (nSyncSource != 0)
            {
                if (nChannels != 2)
                {
                    Writer.Close();
                    return false;
                }
            }

            // The totals and byte rate are set only when no recording is active. For example,
            // stereo 16-bit 44100 Hz gives 2 × 44100 × 2 = 176400, and mono 8-bit 22050 Hz gives
            // 22050. nBit / 8 is integer division.
            if (RECORD == false)
            {
                totalRecordedTime = 0;
                totalRecordedBytes = 0;
                nAvgBytesPerSec = (nChannels) * nHz * (nBit / 8);
                // Raised for the recording and lowered to High again in RecordStop.
                Writer.Priority(ProcessPriorityClass.RealTime);
                // Turn On MonitorWaveIn
                Recorder.RecorderRecordMonitorOn(nChannels, (int)nHz, nBit);
                // Prevent Player from Stop
                RECORD = true;
            }
            return true;
        }

        /// <summary>
        /// Looks up the stored output device name, which defaults to device 0's name, among the
        /// current devices. It returns the first index whose name matches, or 0 if none does, and
        /// stores that index in "waveOutDeviceId". So a device that is now third in the list gives
        /// 2.
        /// </summary>
        private UInt32 ValidateWaveOutDevice(int deviceID)
        {
            uint cWaveOutDevice = Mixer.MixerwaveOutGetNumDevs(); // Get The number of MixerOut Devices
            string sWaveOutDeviceName = profile.GetProfileString("waveOutDeviceName", Mixer.MixerwaveOutDeviceName(0));
            uint waveOutDeviceId = 0;
            for (uint i = 0; i < cWaveOutDevice; ++i)
            {
                string sWaveOutDeviceName2 = Mixer.MixerwaveOutDeviceName(i);
                if (sWaveOutDeviceName.Equals(sWaveOutDeviceName2))
                {
                    waveOutDeviceId = i;
                    break;
                }
            }
            profile.WriteProfileInt("waveOutDeviceId", (int)waveOutDeviceId);
            return waveOutDeviceId;
        }

        //
        // Play Button Click
        //
        private void Click_Play()
        {
            try
            {
                if (OPEN == true)
                {
                    int dwDeviceID = profile.GetProfileInt("waveOutDeviceId", 0);
                    UInt32 waveOutDeviceId = ValidateWaveOutDevice(dwDeviceID);
                    Player.PlayerStart2(waveOutDeviceId, 0, 0);
                    PLAY = true;
                }
            }
            catch
            {
            }
        }
        //
        // Stop Button Click
        //
        private void Click_Stop()
        {
            try
            {
                if (RECORD == true)
                {
                    RECORD = false;
                    RecordStop();
                }
                else if (PLAY == true)
                {
                    if (bCommandLineTimer)
                    {
                        bCommandLineTimer = false;
                    }
                    PLAY = false;
                    Player.PlayerStop();
                }
            }
            catch
            {
            }
        }

        //
        // Stop Recording
        //
        private void RecordStop()
        {
            // Turn Off MonitorWaveIn
            try
            {
                Recorder.RecorderRecordMonitorOff();
                Writer.Close();
                Writer.Priority(ProcessPriorityClass.High);
            }
            catch
            {
            }
        }

        //
        // FunctionName:FileOpen
        //
        private void FileOpen(string fileName)
        {
            // Extensions are compared in lower case. Only ".wav" uses the WAV opener; every other
            // extension, including ".mp3", uses the WMA/MP3 opener.
            string extension = Path.GetExtension(fileName);
            if (extension.ToLower() == ".wav")
            {
                Player.PlayerOpenWAVFile(fileName);
            }
            else if (extension.ToLower() == ".wma")
            {
                Player.PlayerOpenWMAMP3File(fileName);
            }
            else
            {
                Player.PlayerOpenWMAMP3File(fileName);
            }
            Player.PlayerGetChannel();

            // Click_Play and FormYARCommandLine_FormClosed only act on the player while this is set.
            OPEN = true;
        }
        //
        // FunctionName:FileClose
        //
        private void FileClose()
        {
            // Stops, then closes the player. OPEN is cleared so that FormClosed does not close it
            // a second time.
            Player.PlayerStop();
            Player.PlayerClose();
            OPEN = false;
        }

        //
        // FunctionName:Alarm
        //
        private void AlarmOff(string fileName)
        {
            if (!File.Exists(fileName))
            {
                Close();
                return;
            }
            FileOpen(fileName);
            // The device is chosen by stored name, not by the stored index, and the index is
            // refreshed in the profile.
            int dwDeviceID = profile.GetProfileInt("waveOutDeviceId", 0);
            UInt32 waveOutDeviceId = ValidateWaveOutDevice(dwDeviceID);
            Player.PlayerStart2(waveOutDeviceId, 0, 0);
            PLAY = true;
        }

        /// <summary>
        /// Fires once per interval. The run ends at the first tick after the elapsed time exceeds
        /// the length, so a run can last up to about one interval longer than asked.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            DateTime datetimeCurrentTime = DateTime.Now;
            TimeSpan timespanNow = datetimeCurrentTime - datetimeStartTime;
            if (timespanNow > timespanLength)
            {
                timer1.Stop();
                // The timer is stopped first so that no further tick repeats the shutdown.
                StopAndClose();
            }
        }
        /// <summary>
        /// Shared end of a run for the timer and Cancel. The flags are cleared here, so the
        /// FormClosing handler that Close triggers finds nothing left to stop.
        /// </summary>
        private void StopAndClose()
        {
            // Reset Recording or Playing...
            try
            {
                if (RECORD)
                {
                    RECORD = false;
                    RecordStop();
                }
                else if (PLAY)
                {
                    PLAY = false;
                    // Cleared so that the close callback of this stop does not replay the file.
                    bCommandLineTimer = false;
                    Player.PlayerStop();
                    Player.PlayerClose();
                    OPEN = false;
                }
            }
            catch
            {
            }
            Close();
        }

        /// <summary>
        /// Tries to close, or else kill, every running process with either of the two listed names,
        /// then ends this run too.
        /// </summary>
        private void buttonCancelAll_Click(object sender, EventArgs e)
        {
            string[] pendingCommandLines ={ "AUDIOMAGIC.EXE", "QuaviNorAudioMagic.EXE" };
            foreach (string line in pendingCommandLines)
            {
                ProcessKill.TryCloseMainWindowOrKillProcess(line);
            }
            StopAndClose();
        }
    }
}
