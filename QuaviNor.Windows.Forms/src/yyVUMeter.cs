/*
 * A horizontal level meter drawn from one embedded image, whose top half holds the unlit bars and
 * whose bottom half holds the lit ones. Level turns a sample value of up to Int16.MaxValue into
 * 0..25 lit segments, logarithmically when Decibel is on and linearly otherwise. DrawLevel paints
 * the unlit strip, then the lit part at the width for that count. A 50 ms timer, off until TimerOn
 * is set, redraws and lowers the count by a growing step, so the bars fall faster the longer no
 * new level raises them; a raising Level resets that step.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuaviNor.Windows.Forms {
    /// <summary>
    /// Summary description for VUMeter.
    /// </summary>
    public class yyVUMeter : System.Windows.Forms.UserControl {

       /// <summary>
       /// Segment count: m_Level runs 0..NumLevels, and the lit width is the image width * m_Level
       /// / NumLevels.
       /// </summary>
       private const int NumLevels = 25;

       private Bitmap bitmap;
       private Rectangle rect;
       private Bitmap bitmapDraw;
       private Rectangle rectDraw;

       private Bitmap bitmapBGD;
       private bool bBackgroundImageSet = false;
       private long level;
       /// <summary>
       /// Displayed segment count; it can drop below 0 after a tick and is raised back to 0 at the
       /// start of the next tick.
       /// </summary>
       private int m_Level;
       /// <summary>
       /// Step for the next fall; it grows by one each tick and resets to 1 whenever Level raises
       /// the display.
       /// </summary>
       private int droprate;
       private Timer timer;
       private bool bDecibel = true; 
       /// <summary>
       /// Set in the constructor to log10(32768), about 4.52; dividing the log of a level by it
       /// maps 32767 to the full 25.
       /// </summary>
       double MaxConstant = 1.0;

       public yyVUMeter() {
          InitializeComponent();
          MaxConstant = 
             Math.Log10((double) Int16.MaxValue + 1);

          // Fixed starting size; ImageWidth and ImageHeight report the size of one image half.
          this.Size = new System.Drawing.Size(72, 24);

          // A Windows Forms timer, so ticks run on the UI thread.
          timer = new Timer();
          timer.Tick += new EventHandler(TimerOnTick);

          timer.Interval = 50;
          timer.Enabled = false;
          m_Level = 0;
          droprate = 1;

          bitmap =
             new Bitmap(this.GetType(), "HLEVELS.PNG");
       
          // The destination rectangle and both buffers are half the image's height.
          rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height/2);

          bitmapDraw = new Bitmap(bitmap.Width, bitmap.Height/2);

          bitmapBGD = new Bitmap(bitmap.Width, bitmap.Height/2);
          Graphics grfxBGD = Graphics.FromImage(bitmapBGD);

          Rectangle rectTemp = new Rectangle(0, 0, 
                      bitmapBGD.Width, bitmapBGD.Height);
          SolidBrush solidBrush = new SolidBrush(this.BackColor);

          grfxBGD.FillRectangle(solidBrush, rectTemp);
          solidBrush.Dispose();
          grfxBGD.Dispose(); 
       }

       /// <summary>
       /// Draws before decaying, so a fall from 20 shows 20, 19, 17, 14, 10 and 5 with steps of 1
       /// through 6; the result of -1 is then clamped to 0 on the following tick.
       /// </summary>
       private void TimerOnTick(Object obj, EventArgs ea) {
          Graphics grfx = this.CreateGraphics();
       
          if (m_Level < 0) {
             m_Level = 0;
          }
          DrawLevel(grfx);
          m_Level -= droprate++;
          grfx.Dispose(); 
       }

       /// <summary>
       /// Overriding without calling the base method means Click handlers attached to this control
       /// are never raised.
       /// </summary>
       protected override void OnClick(EventArgs ea) {
       }

       /// <summary>
       /// The lit width uses integer math with the multiply first: a 200-pixel image with 10
       /// segments lit takes 200 * 10 / 25 = 80 pixels from the lower half.
       /// </summary>
       private void DrawLevel(Graphics grfx) {
          lock (this) {
             Graphics grfxDraw = Graphics.FromImage(bitmapDraw);
             grfxDraw.DrawImage(bitmapBGD, 0, 0, bitmapBGD.Width, 
                   bitmapBGD.Height);
             
             grfxDraw.DrawImage(bitmap, rect, 0, 0, bitmap.Width,
                                                  bitmap.Height/2,
                                                  GraphicsUnit.Pixel);

             rectDraw = 
                new Rectangle(0, 0, bitmap.Width * m_Level/NumLevels, 
                                    bitmap.Height/2);
             grfxDraw.DrawImage(bitmap, rectDraw, 0, bitmap.Height/2,


                           bitmap.Width * m_Level/NumLevels, 
                           bitmap.Height/2, GraphicsUnit.Pixel);
             grfx.DrawImage(bitmapDraw, rect, 0, 0, bitmap.Width,
                         bitmap.Height/2, GraphicsUnit.Pixel);

             grfxDraw.Dispose(); 
          }
       } 

       protected override void OnPaint(PaintEventArgs pea) {
          DrawLevel(pea.Graphics);
       }
       public void SetBackGroundImage(Bitmap bitmapBack) {
             Rectangle rect = new Rectangle(0, 0, bitmapBGD.Width, 
                                            bitmapBGD.Height);
             Graphics grfx = Graphics.FromImage(bitmapBGD);

             grfx.DrawImage(bitmapBack, rect, this.Location.X, this.Location.Y, 
                   bitmapBGD.Width, bitmapBGD.Height, GraphicsUnit.Pixel);
             grfx.Dispose();
             this.bBackgroundImageSet = true;
       }

       /// <summary>
       /// The timer is stopped first so no later tick draws with the disposed bitmaps.
       /// </summary>
       protected override void Dispose(bool disposing) {
          if (disposing) {
             timer.Enabled = false;
             timer.Dispose();

             if (bitmap != null) { 
                bitmap.Dispose();
             }
             
             if (bitmapDraw != null) { 
                bitmapDraw.Dispose();
             }          

             if (bitmapBGD != null) { 
                bitmapBGD.Dispose();
             }
          }
          base.Dispose(disposing);
       }

       private void InitializeComponent() {
          System.ComponentModel.ComponentResourceManager resources = new 
             System.ComponentModel.ComponentResourceManager(typeof
             (yyVUMeter));
          this.SuspendLayout();
          
          resources.ApplyResources(this, "$this");
          this.BackColor = System.Drawing.SystemColors.Control;
          this.Cursor = System.Windows.Forms.Cursors.Arrow;
          this.DoubleBuffered = true;
          
          this.Name = "yyVUMeter";
          
          this.ResumeLayout(false);
       }

       /// <summary>
       /// The background pass draws the whole meter too, so BackColor is never shown on its own
       /// behind it.
       /// </summary>
       protected override void OnPaintBackground(PaintEventArgs e) {
          DrawLevel(e.Graphics);
       }

       public int ImageWidth { 
          get {
             return bitmap.Width;
          }
       }

       public int ImageHeight { 
          get {
             return bitmap.Height/2;
          }
       }

       public long Level {
          get {
             return level;
          }
          // The setter does not redraw; a new value appears on the next tick or paint. The lock
          // shares the segment count safely with DrawLevel.
          set {
             if (value > Int16.MaxValue) {
                level = Int16.MaxValue;
                return;
             }
             if (bDecibel) {
                level = value;
                lock (this) {
                   droprate = 1;
                   // Log mapping: 32767 gives 25, 999 gives 25 * 3 / 4.52 = 16, and 0 or less gives 0.
                   // Each value replaces the display outright.
                   m_Level = (int) ((double) NumLevels * 
                      (Math.Log10((double) (Math.Max(value, 0) + 1)) / MaxConstant));
                }
             } else {
                level = value;
                lock (this) {
                   // Linear mode only raises the display: 16384 gives 25 * 16384 / 32767 = 12
                   // (12.5 truncated), and a later lower value leaves the bars for the timer to
                   // lower.
                   if ((long) NumLevels * level / 
                         (long) Int16.MaxValue > m_Level) {
                      droprate = 1;
                      m_Level = 
                         (int) ((long) NumLevels * level / 
                                (long) Int16.MaxValue);
                   }
                }
             }
          }
       }
       
       /// <summary>
       /// With the timer off the bars neither fall nor redraw on their own.
       /// </summary>
       public bool TimerOn {
          get {
             return timer.Enabled;
          }
          set {
             timer.Enabled = value;
          }
       }
       
       /// <summary>
       /// Switching mode does not recompute the segments already shown.
       /// </summary>
       public bool Decibel {
          get {
             return bDecibel;
          }
          set {
             bDecibel = value;
          }
       }
    }
}
