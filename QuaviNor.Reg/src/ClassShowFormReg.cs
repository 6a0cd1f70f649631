/*
 * Runs the licence registration dialog until the user cancels or the entered s1 and s2 values pass
 * a check. The values are sent as the SOAP header of a License client, which FormMsg uses with the
 * given code. A failed attempt shows a message chosen by FormMsg's step and stores the form's s2
 * under profile key s4. Success stores the literal "s4" there.
 */
using System.Windows.Forms;
using QuaviNor.Data;
using QuaviNor.Reg.License;
namespace QuaviNor.Reg
{
    public class ClassShowFormReg
    {
        public void Show(ref Profile profile, string text, bool topmost, string code, bool bLock)
        {
            FormReg oFormReg = new FormReg(ref profile);
            oFormReg.TopMost = topmost;
            oFormReg.Text = text;
            if (bLock)
                oFormReg.Lock();
            // A failed check reopens the same form; only cancelling it or a check with FormMsg.b
            // true ends the loop.
            while (true)
            {
                if (DialogResult.OK != oFormReg.ShowDialog())
                    return;
                QuaviNor.Reg.License.Header oHeader = new QuaviNor.Reg.License.Header();
                QuaviNor.Reg.License.License oLicense = new QuaviNor.Reg.License.License();
                // A timeout of -1 lets the web request wait with no time limit.
                oLicense.Timeout = -1;
                oLicense.HeaderValue = oHeader;
                // The header is filled after it is assigned, and the client holds this same
                // object, so these values still go out with the request.
                oHeader.s1 = oFormReg.s1;
                oHeader.s2 = oFormReg.s2;
                FormMsg oFormMsg = new FormMsg(oLicense, code);
                oFormMsg.TopMost = topmost;
                oFormMsg.Text = "Verifying...";
                oFormMsg.ShowDialog();
                if (oFormMsg.b == true)
                    break;
                else
                {
                    string s = string.Empty;
                    // Step 0 means no server contact and step 3 a rejected key and e-mail pair;
                    // any other step leaves s empty.
                    if (oFormMsg.step == 0)
                    {
                        s = string.Format("Sorry, {0} was unable to contact the registration server over the Internet.\r\nPlease make sure that the Internet connection is available.\r\nAlso make sure that Windows firewall and security settings do not block {0} to contact the server.\r\nIf you are certain that the Internet connection is OK, the registration server might be temporarily offline.\r\nPlease try it again later.\r\n\r\nThanks for your patience.", Application.ProductName);
                    }
                    if (oFormMsg.step == 3)
                    {
                        s = "Invalid license key and e-mail address combination.\r\nPlease make sure that you enter the information correctly.";
                    }
                    MessageBox.Show(s, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    profile.WriteProfileString("s4", oFormReg.s2);
                    profile.StoreProfile();
                }
            }
            MessageBox.Show("Your license information has been verified.   \r\n\r\nThank you.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            profile.WriteProfileString("s4", "s4");
            profile.StoreProfile();
        }
    }
}
