using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace QuaviNor.Windows.Forms {
    /// <summary>
    /// A time display. SetValue, TotalPosition and TotalTime are in 100-ns units, as the recorder
    /// and player report them; DisplayMode 0 shows SetValue as a running time. SetValue may be
    /// set from any thread.
    /// </summary>
    public class SevenSegment : System.Windows.Forms.UserControl {
       private long value;
       private Bitmap bitmapBGD;

       public SevenSegment() {
          this.DoubleBuffered = true;
          this.Font = new Font(FontFamily.GenericMonospace, 14, FontStyle.Bold, GraphicsUnit.Pixel);
       }

       public int DisplayMode { get; set; }
       public long TotalPosition { get; set; }
       public long TotalTime { get; set; }

       public long SetValue {
          get {
             return Interlocked.Read(ref value);
          }
          set {
             Interlocked.Exchange(ref this.value, value);
             if (IsHandleCreated) {
                BeginInvoke(new MethodInvoker(Invalidate));
             }
          }
       }

       /// <summary>
       /// What the display shows: SetValue as hours, minutes, seconds and tenths.
       /// </summary>
       public override string Text {
          get {
             TimeSpan time = TimeSpan.FromTicks(Math.Max(0, SetValue));
             return string.Format("{0:00}:{1:00}:{2:00}.{3}", (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds / 100);
          }
          set { }
       }

       public void SetBackGroundImage(Bitmap bitmapBack) {
          bitmapBGD = new Bitmap(Width, Height);
          using (Graphics grfx = Graphics.FromImage(bitmapBGD)) {
             grfx.DrawImage(bitmapBack, new Rectangle(0, 0, Width, Height), Location.X, Location.Y, Width, Height, GraphicsUnit.Pixel);
          }
       }

       protected override void OnPaintBackground(PaintEventArgs e) {
          if (bitmapBGD != null) {
             e.Graphics.DrawImage(bitmapBGD, 0, 0);
          }
          if (BackColor != Color.Transparent) {
             using (SolidBrush brush = new SolidBrush(BackColor)) {
                e.Graphics.FillRectangle(brush, ClientRectangle);
             }
          }
       }

       protected override void OnPaint(PaintEventArgs e) {
          TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
             TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
       }
    }
}
