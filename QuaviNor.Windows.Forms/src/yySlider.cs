/*
 * A horizontal slider drawn from two embedded images: a channel strip and a thumb that slides
 * along it. OnResize loads both images, pins the control to the channel's size and builds a
 * background fill and an offscreen buffer. DrawSlider composites the background, channel and thumb
 * into that buffer and copies it to the screen. A left press on the thumb starts a drag, mouse
 * moves shift the thumb and turn its pixel offset into a long value in Minimum..Maximum, and the
 * release ends the drag, raising PositionGrabbed, PositionChanged and PositionReleased along the
 * way. Setting Position runs the same mapping the other way, from value to pixel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuaviNor.Windows.Forms {
	/// <summary>
	/// Summary description for Slider.
	/// </summary>
	public class yySlider : System.Windows.Forms.UserControl {
       /// <summary>
       /// Names of the embedded image resources, looked up through this type by the Bitmap(Type,
       /// string) constructor; LoadSliderImage replaces them.
       /// </summary>
       private string channel = "AMCHANNEL.PNG";
       private string thumb = "AMTHUMB.PNG";
       private long minimum;
       private long maximum;
       /// <summary>
       /// Current value; the Position setter keeps it inside Minimum..Maximum, and during a drag it
       /// is recomputed from the thumb's pixel offset.
       /// </summary>
       private long position;
       private Bitmap bitmapBGD;
       private bool bBackgroundImageSet = false;

       private Bitmap bitmapChannel;
       private Bitmap bitmapThumb;
       /// <summary>
       /// Offscreen buffer the size of the channel image, where each frame is composed before a
       /// single copy to the screen.
       /// </summary>
       private Bitmap bitmapDraw;

       /// <summary>
       /// Top-left of the thumb in client pixels; Y stays 0 and X is kept within 0..channel width
       /// minus thumb width.
       /// </summary>
       private Point ptThumb;
       /// <summary>
       /// Horizontal offset of the press inside the thumb, kept so the thumb doesn't jump to put
       /// its left edge under the cursor while dragging.
       /// </summary>
       private int MouseThumb;
       private Size sizeThumb;
       private bool plusminus;
       /// <summary>
       /// True only between a left press on the thumb and the next left release.
       /// </summary>
       private bool bTracking = false;

       private Rectangle rectDraw;
       private Rectangle rectThumb;

	   public event EventHandler PositionGrabbed;
	   public event EventHandler PositionChanged;
	   public event EventHandler PositionReleased;

       public yySlider() {
          InitializeComponent();
          this.MouseUp += new MouseEventHandler(Slider_MouseUp);
          this.MouseMove += new MouseEventHandler(Slider_MouseMove);
          this.MouseDown += new MouseEventHandler(Slider_MouseDown);

          minimum = 0;
          maximum = 100;
          position = 0;
          plusminus = false;
           
          // With position 0 this starts the thumb at the left end, which the Minimum of 0 maps to
          // pixel 0.
          ptThumb = new Point((int) position, 0);
          // Runs the resize logic directly so the images and buffers exist before any paint or
          // mouse event uses them.
          OnResize(EventArgs.Empty);
       }

       /// <summary>
       /// Every resize, and every LoadSliderImage call, disposes the four bitmaps and rebuilds them
       /// from the resources.
       /// </summary>
       protected override void OnResize(EventArgs ea) {  
          if (bitmapChannel != null) { 
             bitmapChannel.Dispose();
          }

          if (bitmapThumb != null) {
             bitmapThumb.Dispose();
          }

          if (bitmapDraw != null) {
             bitmapDraw.Dispose();
          }

          if (bitmapBGD != null) {
             bitmapBGD.Dispose();
          }

          bitmapChannel = new Bitmap(this.GetType(), channel);
          bitmapThumb = new Bitmap(this.GetType(), thumb);

          bitmapDraw = new Bitmap(bitmapChannel.Width, bitmapChannel.Height);
          rectDraw = new Rectangle(0, 0, bitmapChannel.Width, bitmapChannel.Height);

          // The background is refilled with BackColor here, so anything SetBackGroundImage drew
          // into bitmapBGD is lost on the next resize or image reload.
          bitmapBGD = new Bitmap(bitmapChannel.Width, bitmapChannel.Height);
          Graphics grfxBGD = Graphics.FromImage(bitmapBGD);

          Rectangle rectTemp = new Rectangle(0, 0, 
             bitmapBGD.Width, bitmapBGD.Height);
          SolidBrush solidBrush = new SolidBrush(this.BackColor);

          grfxBGD.FillRectangle(solidBrush, rectTemp);
          solidBrush.Dispose();
          grfxBGD.Dispose(); 

          // The control is forced back to the channel image's size, so a larger or smaller size
          // requested by a layout does not stick.
          this.ClientSize = new Size(bitmapChannel.Width,  
                                     bitmapChannel.Height); 
          Graphics grfx = this.CreateGraphics();

          sizeThumb = new Size(bitmapThumb.Width, bitmapThumb.Height);
          // rectThumb takes Y 0 from ptThumb; DrawSlider only changes its X.
          rectThumb = new Rectangle(ptThumb, sizeThumb);
          DrawSlider(grfx, ptThumb);
          grfx.Dispose(); 
          base.OnResize(ea);
       }

       /// <summary>
       /// Layers are drawn in the order background, channel, thumb, so the thumb lands on top; the
       /// Y of pt is ignored. The lock lets only one caller use bitmapDraw at a time.
       /// </summary>
       protected void DrawSlider(Graphics grfx, Point pt) {
          lock (this) {
             Graphics grfxDraw = Graphics.FromImage(bitmapDraw);
             grfxDraw.DrawImage(bitmapBGD, 0, 0, bitmapBGD.Width, 
                   bitmapBGD.Height);
                   
             grfxDraw.DrawImage(bitmapChannel, rectDraw,0, 0, 
                   bitmapChannel.Width, bitmapChannel.Height, 
                   GraphicsUnit.Pixel);
                   
             rectThumb.X = pt.X;
             grfxDraw.DrawImage(bitmapThumb, rectThumb, 0, 0, 
                   bitmapThumb.Width, bitmapThumb.Height, 
                   GraphicsUnit.Pixel);

             grfx.DrawImage(bitmapDraw, rectDraw, 0, 0, 

                            bitmapChannel.Width, bitmapChannel.Height, 
                            GraphicsUnit.Pixel);
             grfxDraw.Dispose(); 
          }
       }
       
       /// <summary>
       /// PositionReleased fires only when a drag was active, so a release after a plus/minus click
       /// or after a press beside the thumb raises nothing.
       /// </summary>
       private void Slider_MouseUp(object sender, MouseEventArgs e) {
          if (e.Button == MouseButtons.Left) {
             if (bTracking && PositionReleased != null) {
                PositionReleased(this, new EventArgs());               
             }
             bTracking = false;            
          }
       }
       
       private void Slider_MouseMove(object sender, MouseEventArgs e) {
          // An offset strictly between 0 and the thumb width counts as over the thumb, the same
          // test MouseDown uses, so the hand cursor shows exactly where a press would start a
          // drag.
          int tempMouseThumb = e.X - ptThumb.X; 
          if (tempMouseThumb > 0 && tempMouseThumb < bitmapThumb.Width) { 
             this.Cursor = Cursors.Hand;
          } else {
             this.Cursor = Cursors.Default;
          }


          if (!bTracking) { 
             return; 
          }; 

          // Keeps the grab offset: a thumb at 50 pressed at 60 gives an offset of 10, and moving
          // the mouse to 100 then places the thumb at 90.
          ptThumb = new Point(e.X - MouseThumb, 0);
           
          // These clamps keep the whole thumb inside the channel; a 200-pixel channel with a
          // 20-pixel thumb allows X from 0 to 180.
          if (ptThumb.X < 0) {
             ptThumb.X = 0;
          }

          if (ptThumb.X > bitmapChannel.Width - bitmapThumb.Width) {
             ptThumb.X = bitmapChannel.Width - bitmapThumb.Width;
          }

          // With range 0..100 and 180 pixels of travel, thumb X 90 gives 90 * 100 / 180 = 50.
          position = InverseTranslatePosition(ptThumb.X); 

          Graphics grfx = this.CreateGraphics();
          DrawSlider(grfx, ptThumb);
          grfx.Dispose(); 

          // Raised on every tracked move, even when clamping left the thumb and the value
          // unchanged.
          if (PositionChanged != null) {
             PositionChanged(this, new EventArgs());
          }
       }
       
       private void Slider_MouseDown(object sender, MouseEventArgs e) {
          if (e.Button == MouseButtons.Left) {
             // Recorded on every left press, but only a press strictly inside the thumb starts a
             // drag.
             MouseThumb = e.X - ptThumb.X;
             if (MouseThumb > 0 && MouseThumb < bitmapThumb.Width) {
                bTracking = true;
                if (PositionGrabbed != null) {
                   PositionGrabbed(this, new EventArgs());            
                }
             } else {
                // With PlusMinus on, a press on or right of the thumb's right edge adds one unit and
                // a press on or left of its left edge subtracts one, clamped to the range. These
                // steps don't raise PositionChanged.
                if (plusminus && MouseThumb > 0 && 
                       MouseThumb>=bitmapThumb.Width) {
                   position += 1;
                   if (position > maximum) {
                      position = maximum;
                   }
                   
                   int posTemp = TranslatePosition(position);
                   SetPosition(posTemp);

                } else {
                   if (plusminus && MouseThumb <= 0) {
                      position -= 1;
                      if (position < minimum) {
                         position = minimum;
                      }
                      int posTemp = TranslatePosition(position);
                      SetPosition(posTemp);
                   }
                }
             }
          }
       }
       
       protected override void Dispose(bool disposing) { 
          if (disposing) { 
             // Free other state (managed objects).
             if (bitmapChannel != null) { 
                bitmapChannel.Dispose();
             } 
             if (bitmapThumb != null) {
                bitmapThumb.Dispose();
             } 
             if (bitmapDraw != null) { 
                bitmapDraw.Dispose();
             }
             if (bitmapBGD != null) { 
                bitmapBGD.Dispose();
             }
          } 
          // Call Dispose on your base class.
          base.Dispose(disposing);                   
       } 

       /// <summary>
       /// Takes effect at once: OnResize reloads both images by name and resizes the control to the
       /// new channel, and a name that can't be found in the type's resources makes the Bitmap
       /// constructor throw.
       /// </summary>
       public void LoadSliderImage(string channel, string thumb) {
          this.channel = channel;
          this.thumb = thumb;
          OnResize(EventArgs.Empty);
       }

       /// <summary>
       /// Neither Minimum nor Maximum clamps position or moves the thumb; the new range shows only
       /// once Position is set or the thumb is dragged.
       /// </summary>
       public long Minimum {
          get { 
             return minimum; 
          }
          set { 
             minimum = value; 
          }
       }
       
       public long Maximum {
          get { 
             return maximum; 
          }
          set { 
             maximum = value; 
          }
       }
       
       public long Position {
          get { 
             return position;
          }
          // Ignored during a drag so the thumb isn't pulled away from the user; out-of-range
          // values are clamped, and no event is raised.
          set {
             if(bTracking) {
                return;
             }
             position = value;
             if (position > maximum){
                position = maximum;
             }
             if (position < minimum){
                position = minimum;
             }
             int posTemp = TranslatePosition(position);
             SetPosition(posTemp);
          }
       }
       /// <summary>
       /// Pixel offset = (pos - minimum) / (range / travel), where travel is the client width minus
       /// the thumb width. Truncation to int means a round trip can lose a unit: range 0..100 over
       /// 180 pixels maps 1 to pixel 1 (1.8 truncated), and pixel 1 maps back to 0.
       /// </summary>
       private int TranslatePosition(long pos) {
          long distance = maximum - minimum;
          double distancePerPixel = (double) distance / (double) 
                (this.ClientSize.Width - sizeThumb.Width);
          return (int) ((pos - minimum) / distancePerPixel);
       }
       
       /// <summary>
       /// Inverse of TranslatePosition: pixel * (range / travel), truncated toward zero before
       /// minimum is added.
       /// </summary>
       private long InverseTranslatePosition(int pos) {
          long distance = maximum - minimum;
          double distancePerPixel = (double) distance/ (double) 
                (this.ClientSize.Width - sizeThumb.Width);
          return ((long) (pos * distancePerPixel) + minimum);
       }
       
       /// <summary>
       /// Double buffering and the Paint handler let ordinary repaints redraw from the stored
       /// ptThumb.
       /// </summary>
       private void InitializeComponent() {
          System.ComponentModel.ComponentResourceManager resources = new 
             System.ComponentModel.ComponentResourceManager(typeof
             (yySlider));
          this.SuspendLayout();
          
          resources.ApplyResources(this, "$this");
          this.BackColor = System.Drawing.SystemColors.Control;
          this.Cursor = System.Windows.Forms.Cursors.Default;
          this.DoubleBuffered = true;
          
          this.Name = "yySlider";
          
          this.Paint += new 
                System.Windows.Forms.PaintEventHandler(this.
                yySlider_Paint);
          
          this.ResumeLayout(false);
       }

       /// <summary>
       /// Clamps the thumb the same way as the drag path, then draws at once.
       /// </summary>
       private void SetPosition(int pos) {
          ptThumb= new Point(pos, 0);
          if (ptThumb.X < 0) {
             ptThumb.X = 0;
          }
          if (ptThumb.X > bitmapChannel.Width - bitmapThumb.Width) {
             ptThumb.X = bitmapChannel.Width - bitmapThumb.Width;
          }

          // Any exception from creating the Graphics or drawing is swallowed; ptThumb is already
          // updated, so the next Paint shows the thumb in place.
          try {
             Graphics grfx = this.CreateGraphics();
             DrawSlider(grfx, ptThumb);
             grfx.Dispose();
          } catch { };
       }
       
       /// <summary>
       /// When true, presses beside the thumb step the value by one.
       /// </summary>
       public bool PlusMinus {
          get {
             return plusminus;
          }
          set {
             plusminus = value;
          }
       }

       private void yySlider_Paint(object sender, 
               System.Windows.Forms.PaintEventArgs e) {
          DrawSlider(e.Graphics, ptThumb);
       }

       /// <summary>
       /// Copies from bitmapBack the channel-sized rectangle at this control's Location, so the
       /// copied area lines up with the control's spot only when bitmapBack covers its parent's
       /// client area. Nothing is redrawn here, and a later resize overwrites the copy.
       /// </summary>
       public void SetBackGroundImage(Bitmap bitmapBack) {
             Rectangle rect = new Rectangle(0, 0, bitmapBGD.Width,
                                            bitmapBGD.Height);
             Graphics grfx = Graphics.FromImage(bitmapBGD);

             grfx.DrawImage(bitmapBack, rect, this.Location.X, this.Location.Y, 
                bitmapBGD.Width, bitmapBGD.Height, GraphicsUnit.Pixel);
             grfx.Dispose();
             this.bBackgroundImageSet = true;
       }


	}

}
