/*
 * Runs start-up: raises process priority, reads the shared main profile and records the executable
 * location, or, given a "Commit<>" argument, copies QuaviNor.Data.dll into the common application
 * data folder and exits. Unless the main profile's "s4" entry equals "s4", it starts ThreadTrial
 * on a background thread and shows FormStart, which must return OK. It then claims a free
 * Instance_N slot, builds a per-instance profile holding s1–s4 and the command line, and runs a
 * form. When that form closes it releases module usage and clears the slot, while ThreadTrial may
 * still be writing profile_Main.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace QuaviNor
{
    /// <summary>
    /// All work happens in the constructor, so creating a Start runs the application until its form
    /// closes.
    /// </summary>
    class Start
    {
        /// <summary>
        /// Shared profile for trial and license strings, the executable location and one Instance_N
        /// flag per slot.
        /// </summary>
        QuaviNor.Data.Profile profile_Main;
        /// <summary>
        /// Profile for the slot this process claims, created only after nextInstance is chosen.
        /// </summary>
        QuaviNor.Data.Profile profile_Instance;
        string profilename = "QuaviNorAudioRecorder";
        string purchaseLink = "http://www.regsoft.net/purchase.php3?productid=PRODUCT_ID";
        string productCode = "%AR%";

        public Start(string[] Args)
        {
            System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
            process.PriorityClass = System.Diagnostics.ProcessPriorityClass.High;

            // Compared below with the stored limit and used as the number of slots to search. A
            // value of 1 is treated as no other copy running.
            int moduleUsage = QuaviNor.Win32.Shared.GetModuleUsage();

            profile_Main = new QuaviNor.Data.Profile(profilename, 1, 0);
            profile_Main.RestoreProfile();

            // maxInstances keeps the value read here, default 2. The write below raises the stored
            // nInstances only for later launches.
            int maxInstances = profile_Main.GetProfileInt("nInstances", 2);
            if (moduleUsage > maxInstances)
            {
                profile_Main.WriteProfileInt("nInstances", moduleUsage);
            }

            string exe_Path = Assembly.GetExecutingAssembly().Location;
            string exe_directory = Path.GetDirectoryName(exe_Path);
            string exe_name = Path.GetFileName(exe_Path);

            profile_Main.WriteProfileString("exe_path", exe_directory);
            profile_Main.WriteProfileString("exe_name", exe_name);

            string cmd_path = string.Empty;
            string cmd = string.Empty;

            if (Args.Length >= 1)
            {
                // This path overwrites the destination, ignores a failed copy, stores the profile
                // and returns before any slot is claimed or form runs.
                if (Args[0].StartsWith("Commit<>"))
                {
                    // Installation engine requested to update QuaviNor.Data.dll by calling and passing "Commit<>"

                    string commonFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                    commonFolder = Path.Combine(commonFolder, "QuaviNor");
                    string sDestFile = Path.Combine(commonFolder, "QuaviNorAudioMagic.QUAVINOR");
                    string appFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string sSourceFile = Path.Combine(appFolder, "QuaviNor.Data.dll");
                    
                    // -- Copy App\QuaviNor.Data.dll to Common\QuaviNorAudioMagic.QUAVINOR and create new profile.
                    try { System.IO.File.Copy(sSourceFile, sDestFile, true); }
                    catch { }

                    // QuaviNor.Data.dll is updated, store added defaults.
                    profile_Main.StoreProfile();

                    return;
                }

                cmd_path = profile_Main.GetProfileString("cmd_path");
                // Each argument gets a trailing space, so "a b" becomes "a b ". With no arguments,
                // cmd and cmd_path stay empty.
                for (int i = 0; i < Args.Length; i++) { cmd += (Args[i] + " "); }
            }



            
            // Any dialog result other than OK ends start-up before a slot is claimed.
            if (profile_Main.GetProfileString("s4") != "s4")
            {
                Thread thrTrial = new Thread(new ThreadStart(ThreadTrial));
                // A background thread does not keep the process alive, so its calls can be cut off
                // when the forms close.
                thrTrial.IsBackground = true;
                thrTrial.Start();

                QuaviNor.Reg.FormStart FormStart = new QuaviNor.Reg.FormStart(ref profile_Main);

                // The icon comes from FormYAR's resources.
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormYAR));
                FormStart.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
                FormStart.Text = System.Windows.Forms.Application.ProductName;

                FormStart.message = string.Format("Thank you for trying {0}.\r\n\r\nYou may try it for 15 days. When the trial period ends, some features may be limited. You need to buy a license key to convert it to a full version.", System.Windows.Forms.Application.ProductName);
                FormStart.productCode = productCode;
                FormStart.purchaseLink = purchaseLink;
                if (DialogResult.OK != FormStart.ShowDialog()) { return; }
            }

            // Written on every run, whether or not the dialog was shown.
            profile_Main.WriteProfileString("productCode", productCode);
            profile_Main.WriteProfileString("purchaseLink", purchaseLink);





            //Read the license strings from the profile.
            string s1 = profile_Main.GetProfileString("s1");
            // These values are copied unchanged into the instance profile below.
            string s2 = profile_Main.GetProfileString("s2");
            string s3 = profile_Main.GetProfileString("s3");
            string s4 = profile_Main.GetProfileString("s4");

            //Choosing instance number.
            string instanceName = "Instance_1";
            // Slot 1 is also kept when no free slot is found among 1..moduleUsage.
            int nextInstance = 1;

            // With moduleUsage 1 this process claims Instance_1 and clears Instance_2 through
            // Instance_maxInstances. With the default limit of 2, only Instance_2 is cleared.
            if (moduleUsage == 1)
            {
                //No one is running - reset flags.
                profile_Main.WriteProfileBool(instanceName, true);
                for (int m = 2; m <= maxInstances; m++)
                {
                    instanceName = string.Format("Instance_{0}", m);
                    profile_Main.WriteProfileBool(instanceName, false);
                }

                //Close old DualMono.
                ProcessKill.TryCloseMainWindowOrKillProcess("QuaviNorDualMono.exe");
            }
            else
            {
                //Exists more than one instance.
                for (int i = 1; i <= moduleUsage; i++)
                {
                    instanceName = string.Format("Instance_{0}", i);
                    // The first slot whose flag is false is taken. Example: moduleUsage 3,
                    // Instance_1 true and Instance_2 false claims slot 2.
                    if (!profile_Main.GetProfileBool(instanceName, false))
                    {
                        profile_Main.WriteProfileBool(instanceName, true);
                        nextInstance = i;
                        break;
                    }
                }
            }

            // Storing the flags before building the instance profile lets a later launch see this
            // slot as taken.
            profile_Main.StoreProfile();

            // Same profile name as the main profile, with the slot number as the last argument.
            // Restored values are then overwritten by the writes below.
            profile_Instance= new QuaviNor.Data.Profile(profilename, 1, nextInstance);
            profile_Instance.RestoreProfile();
            profile_Instance.WriteProfileInt("nInstance", nextInstance);
            profile_Instance.WriteProfileString("s1", s1);
            profile_Instance.WriteProfileString("s2", s2);
            profile_Instance.WriteProfileString("s3", s3);
            profile_Instance.WriteProfileString("s4", s4);

            profile_Instance.WriteProfileString("cmd_path", cmd_path);
            profile_Instance.WriteProfileString("sCommandLine", cmd);




            try
            {
                // Any argument selects FormYARCommandLine, which receives only the instance
                // profile. Exceptions from either form are swallowed so the finally block still
                // runs.
                if (Args.Length >= 1) { Application.Run(new FormYARCommandLine(ref profile_Instance)); }
                else { Application.Run(new FormYAR(ref profile_Instance, ref profile_Main)); }
            }
            catch { }
            finally
            {
                // The main profile is restored again before this slot's flag is cleared and
                // stored.
                QuaviNor.Win32.Shared.ReleaseModuleUsage();

                profile_Main.RestoreProfile();
                instanceName = string.Format("Instance_{0}", nextInstance);
                profile_Main.WriteProfileBool(instanceName, false);
                profile_Main.StoreProfile();
            }
            return;
        }

        /// <summary>
        /// If trialid is missing, it calls t1 with the product name and version and saves the
        /// returned id. Otherwise it calls t2 with the saved id. In both cases it then calls t3 and
        /// saves the result as "t3". Every call uses the same two header fields and a three-minute
        /// timeout, and exceptions are swallowed.
        /// </summary>
        private void ThreadTrial()
        {
            #region YReg
            // WMIC joins machine name, user name, OS version and processor count with dots.
            // pc_os_user is machine@user.
            string wmic0 = "{0}.{1}.{2}.{3}";
            string WMIC =string.Format(wmic0, 
                Environment.MachineName, 
                Environment.UserName,
                Environment.OSVersion,
                Environment.ProcessorCount);
            string pc_os_user = string.Format("{0}@{1}", Environment.MachineName, Environment.UserName);
            string productname = string.Format("{0} {1}", System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ProductVersion);
            // The default equals the sentinel, so a missing entry takes the Init branch.
            string t = profile_Main.GetProfileString("trialid", "trialid");
            if (t.Equals("trialid"))
            {
                #region Init Trial
                try
                {
                    QuaviNor.Reg.Trial.Header header = new QuaviNor.Reg.Trial.Header();
                    QuaviNor.Reg.Trial.Trial trial = new QuaviNor.Reg.Trial.Trial();
                    header.s1 = WMIC;
                    header.s2 = pc_os_user;
                    trial.HeaderValue = header;
                    // 3 * 60 * 1000 = 180000 ms.
                    trial.Timeout = 3 * 60 * 1000;
                    // If t1 throws, t stays "trialid", and that value is what the t3 call below
                    // receives.
                    t = trial.t1(productname);
                    profile_Main.WriteProfileString("trialid", t);
                    profile_Main.StoreProfile();
                }
                catch { }//No network? - Skip.
                #endregion
            }
            else
            {
                #region Update Trial
                try
                {
                    QuaviNor.Reg.Trial.Header header = new QuaviNor.Reg.Trial.Header();
                    QuaviNor.Reg.Trial.Trial trial = new QuaviNor.Reg.Trial.Trial();
                    header.s1 = WMIC;
                    header.s2 = pc_os_user;
                    trial.HeaderValue = header;
                    trial.Timeout = 3 * 60 * 1000;
                    trial.t2(t);
                }
                catch { }//No network? - Skip.
                #endregion
            }

            try
            {
                QuaviNor.Reg.Trial.Header header = new QuaviNor.Reg.Trial.Header();
                QuaviNor.Reg.Trial.Trial trial = new QuaviNor.Reg.Trial.Trial();
                header.s1 = WMIC;
                header.s2 = pc_os_user;
                trial.HeaderValue = header;
                trial.Timeout = 3 * 60 * 1000;
                // Runs after either branch, with the new id or the saved one.
                string code = trial.t3(t);
                profile_Main.WriteProfileString("t3", code);
                profile_Main.StoreProfile();
            }
            catch { }//No network? - Skip.
            #endregion
        }


    }
}
