/*
 * Starts LicenceServer.exe under mono once for the whole class and runs the licence dialog against
 * it and against a port it does not serve, checking the step each run ends at. It also drives the
 * registration form's OK handler through reflection and reads the profile back from storage.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using QuaviNor.Data;
using QuaviNor.Reg;
using Xunit;

namespace QuaviNor.Tests
{
    /// <summary>Runs the licence server stand-in at the port of ElleTix.exe.config.</summary>
    public sealed class LicenceServerFixture : IDisposable
    {
        public const int Port = 8731;
        public const string Url = "http://127.0.0.1:8731/License.asmx";
        private readonly Process server;

        public LicenceServerFixture()
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(LicenceServerFixture).Assembly.Location), "LicenceServer.exe");
            // The server's standard output is redirected and never read.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Polls for up to about ten seconds, in 100 attempts 100 ms apart, and returns at the
            // first accepted connection. If no connection is ever accepted, the constructor still
            // returns and the tests run against no server.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }

    public class RegTests : IClassFixture<LicenceServerFixture>
    {
        [Fact]
        public void FormMsgEndsRefusedByTheServer()
        {
            FormMsg message = new FormMsg(new QuaviNor.Reg.License.License { Url = LicenceServerFixture.Url, HeaderValue = new QuaviNor.Reg.License.Header { s1 = "KEY", s2 = "a@b.c" } }, "%AR%");
            message.ShowDialog();
            // A reachable server that answers this key and address leaves the dialog at step 3
            // with b false.
            Assert.Equal(3, message.step);
            Assert.False(message.b);
        }

        [Fact]
        public void FormMsgEndsAtStepZeroWithNoServer()
        {
            QuaviNor.Reg.License.License license = new QuaviNor.Reg.License.License { Url = "http://127.0.0.1:1/License.asmx" };
            FormMsg message = new FormMsg(license, "%AR%");
            message.ShowDialog();
            // The server runs on a different port, so the request fails and the dialog stays at
            // step 0.
            Assert.Equal(0, message.step);
            Assert.False(message.b);
        }

        [Fact]
        public void FormRegOkStoresKeyAndEmail()
        {
            string name = "RegTest" + Guid.NewGuid().ToString("N");
            Profile profile = new Profile(name, 1, 0);
            FormReg form = new FormReg(ref profile);
            ((TextBox)Helpers.Field(form, "textBoxKey")).Text = "KEY-1";
            ((TextBox)Helpers.Field(form, "textBoxEmail")).Text = "me@example.org";
            // The handler is invoked directly and the form is never shown.
            Helpers.Call(form, "buttonOK_Click", form, EventArgs.Empty);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // A fresh Profile with the same name, restored from storage, shows that OK saved the
            // key and email and did not only keep them in memory.
            Profile stored = new Profile(name, 1, 0);
            stored.RestoreProfile();
            Assert.Equal("KEY-1", stored.GetProfileString("s1"));
            Assert.Equal("me@example.org", stored.GetProfileString("s2"));
        }
    }
}
