using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviNor.Reg
{
    /// <summary>
    /// Verifies a licence key with the licence service and closes itself. step: 0 while it
    /// reaches the server, 1 once the server answered, 2 while the key is verified, 3 when the
    /// server refused it; a call that fails leaves step where it was. b is true only when the
    /// server verified the key.
    /// </summary>
    public class FormMsg : Form
    {
        public bool b;
        public int step;
        private License.License license;
        private string code;

        public FormMsg(License.License license, string code)
        {
            this.license = license;
            this.code = code;
            ClientSize = new Size(260, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = "Contacting the registration server...", Location = new Point(12, 20), Size = new Size(236, 20) });
            license.b1Completed += license_b1Completed;
            license.s2Completed += license_s2Completed;
            Load += delegate { license.b1Async(); };
        }

        private void license_b1Completed(object sender, License.b1CompletedEventArgs e)
        {
            if (InvokeRequired) { BeginInvoke(new License.b1CompletedEventHandler(license_b1Completed), sender, e); return; }
            if (e.Error != null || e.Cancelled || !e.Result) { Close(); return; }
            step = 1;
            license.s2Async(code);
            step = 2;
        }

        private void license_s2Completed(object sender, License.s2CompletedEventArgs e)
        {
            if (InvokeRequired) { BeginInvoke(new License.s2CompletedEventHandler(license_s2Completed), sender, e); return; }
            if (e.Error == null && !e.Cancelled)
            {
                b = e.Result;
                if (!b) step = 3;
            }
            Close();
        }
    }
}
