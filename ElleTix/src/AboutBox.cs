using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace QuaviNor
{
    /// <summary>
    /// Shows an assembly's product, version, copyright and description.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox(Assembly assembly)
        {
            AssemblyName name = assembly.GetName();
            string product = Attribute<AssemblyProductAttribute>(assembly, a => a.Product) ?? name.Name;
            Text = "About " + product;
            ClientSize = new Size(360, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            string[] lines = {
                product,
                "Version " + name.Version,
                Attribute<AssemblyCopyrightAttribute>(assembly, a => a.Copyright) ?? "",
                Attribute<AssemblyDescriptionAttribute>(assembly, a => a.Description) ?? "" };
            for (int i = 0; i < lines.Length; i++)
                Controls.Add(new Label { Text = lines[i], Location = new Point(12, 12 + 26 * i), Size = new Size(336, 22) });
            Button ok = new Button { Text = "OK", Location = new Point(268, 134), Size = new Size(80, 24), DialogResult = DialogResult.OK };
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }

        private static string Attribute<T>(Assembly assembly, Func<T, string> value) where T : Attribute
        {
            object[] found = assembly.GetCustomAttributes(typeof(T), false);
            return found.Length > 0 ? value((T)found[0]) : null;
        }
    }
}
