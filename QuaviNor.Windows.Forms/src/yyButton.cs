/*
 * Draws a button from an embedded PNG strip whose height splits into four equal rows, one row per
 * visual state. The chosen button type decides which image is loaded and whether the control is
 * clipped to a rounded shape. Mouse enter, leave and down events redraw the control from a
 * different row, and a click raises ButtonClick only while the pointer is marked as inside. Each
 * draw copies the chosen row into an offscreen bitmap and then onto the target surface.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace QuaviNor.Windows.Forms
{    
	public class yyButton : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		public System.ComponentModel.IContainer components;
		/// <summary>
		/// Full strip holding all four state rows stacked vertically; replaced and disposed on
		/// every type change.
		/// </summary>
		private Bitmap bitmapButton;
		/// <summary>
		/// Offscreen bitmap one row high that each draw composes into before copying it to the
		/// screen.
		/// </summary>
		private Bitmap bitmapDraw;
		private Rectangle rectDraw;
		private int buttonType;
		/// <summary>
		/// Row index used by painting: 0 is drawn on a left press inside the control, 1 on enter, 2
		/// after leave and after every resize, and 3 also disables the control.
		/// </summary>
		private int buttonState;
		/// <summary>
		/// Set on MouseEnter and cleared on MouseLeave; it gates both the press image and the
		/// ButtonClick event.
		/// </summary>
		private bool bCapture;
		private System.EventHandler buttonClick;
		
		//===============================================
		// 생성자
		//===============================================
		public yyButton()
		{
			InitializeComponent();		
						
			this.MouseMove  += new MouseEventHandler(yyButton_MouseMove);
			this.MouseClick += new MouseEventHandler(yyButton_MouseClick) ;
			this.MouseDown  += new MouseEventHandler(yyButton_MouseDown)  ;
			this.MouseUp    += new MouseEventHandler(yyButton_MouseUp)    ;
			this.MouseEnter += new EventHandler(yyButton_MouseEnter)      ;
			this.MouseLeave += new EventHandler(yyButton_MouseLeave)      ;
			
			// Set through the field rather than yyButtonType, so the image loads through
			// ButtonResize directly with type 0.
			this.buttonType = 0 ;  // MenuButton
			this.ButtonResize(buttonType) ;
		}
		/// <summary>
		/// Handlers are added and removed under a lock on the control, the same lock DrawButton
		/// holds.
		/// </summary>
		public event System.EventHandler ButtonClick {
			add
			{
				lock(this)
				{
					buttonClick += value;
				}
			}
			remove
			{
				lock(this)
				{
					buttonClick -= value;
				}
			}
		}
		private void yyButton_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			
		}
		
		private void yyButton_MouseLeave(object sender, System.EventArgs e)
		{
			bCapture = false ;
			Graphics grfx = CreateGraphics() ;
			this.DrawButton(grfx, 2) ;
			grfx.Dispose() ;
		}
		
		private void yyButton_MouseEnter(object sender, System.EventArgs e)
		{
			bCapture = true ;
			Graphics grfx = CreateGraphics() ;
			this.DrawButton(grfx, 1) ;
			grfx.Dispose() ;
		}
		
		private void yyButton_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void yyButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Any press that is not a left press while the pointer is inside falls back to row 2.
			if (bCapture == true && e.Button == MouseButtons.Left	)
			{
				Graphics grfx = CreateGraphics() ;
				DrawButton(grfx, 0) ;
				grfx.Dispose() ;
			}
			else
			{
				Graphics grfx = CreateGraphics() ;
				DrawButton(grfx, 2) ;
				grfx.Dispose() ;
			}
		}
		
		private void yyButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A click that arrives after MouseLeave has cleared bCapture raises nothing.
			if (bCapture == true && buttonClick != null)
			{
				buttonClick(this, new EventArgs()) ;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (bitmapButton != null)
				{
					bitmapButton.Dispose() ;
				}
				if (bitmapDraw != null)
				{
					bitmapDraw.Dispose() ;
				}
			}
			base.Dispose( disposing ) ;
		}

		private void ButtonResize(int buttonType) 
		{
			// Old bitmaps are released before being replaced, so repeated type changes do not hold
			// earlier images.
			if (bitmapButton != null)
			{
				bitmapButton.Dispose() ;
			}
			if (bitmapDraw != null)
			{
				bitmapDraw.Dispose() ;
			}
						
			switch(buttonType)
			{
				// Bitmap(Type, string) loads a manifest resource scoped to this type's namespace.
				case 0 : bitmapButton = new Bitmap(this.GetType(), "MENU.PNG") ;
					break ;
				case 1 : bitmapButton = new Bitmap(this.GetType(), "MIN.PNG") ;
					break ;
				case 2 : bitmapButton = new Bitmap(this.GetType(), "CLOSE.PNG") ;
					break ;
				case 3 : bitmapButton = new Bitmap(this.GetType(), "RECORD.PNG") ;
					break ;
				case 4 : bitmapButton = new Bitmap(this.GetType(), "PLAY.PNG") ;
					break ;
				case 5 : bitmapButton = new Bitmap(this.GetType(), "PAUSE.PNG") ;
					break ;
				case 6 : bitmapButton = new Bitmap(this.GetType(), "PAUSEREC.PNG") ;
					break ;
				case 7 : bitmapButton = new Bitmap(this.GetType(), "PAUSEPLAY.PNG") ;
					break ;
				case 8 : bitmapButton = new Bitmap(this.GetType(), "STOP.PNG") ;
					break ;
				case 9 : bitmapButton = new Bitmap(this.GetType(), "OPEN.PNG") ;
					break ;
				case 10 : bitmapButton = new Bitmap(this.GetType(), "SAVE.PNG") ;
					break ;
				case 11 : bitmapButton = new Bitmap(this.GetType(), "FILECLOSE.PNG") ;
					break ;
				case 12 : bitmapButton = new Bitmap(this.GetType(), "STOPPLAY.PNG") ;
					break ;
				case 13 : bitmapButton = new Bitmap(this.GetType(), "STOPREC.PNG") ;
					break ;
				// Unreachable through yyButtonType, which only passes 0 to 13.
				default : bitmapButton = new Bitmap(this.GetType(), "MENU.PNG") ;
					break ;
			}
						
			// Types 3 to 13 get their clip region trimmed to a rounded rectangle, using 42x35
			// corner arcs on a frame of one row's size; types 0 to 2 clear it.
			if (buttonType >= 3) // 타원형 버튼...
			{
				GraphicsPath path = new GraphicsPath() ;
				
				// The frame is one row of the strip, not the whole image.
				Rectangle rectPath = new Rectangle(0, 0, bitmapButton.Width, bitmapButton.Height/4) ;
				Size szArc = new Size(42, 35) ; // eclipse's axis
				
				path.AddArc(rectPath.Right-szArc.Width, rectPath.Top,    szArc.Width, szArc.Height, 270F, 90F); // right up
				path.AddArc(rectPath.Right-szArc.Width, rectPath.Bottom-szArc.Height, szArc.Width, szArc.Height,   0F, 90F); // right down
				path.AddArc(rectPath.Left,  rectPath.Bottom-szArc.Height, szArc.Width, szArc.Height,  90F, 90F); // left down
				path.AddArc(rectPath.Left,  rectPath.Top,     szArc.Width, szArc.Height, 180F, 90F); // left up

				this.Region = new Region(path) ;
			}
			else
			{
				this.Region = null ;
			}
			
			// Every type change resets the state to row 2, whatever state was set before.
			this.buttonState = 2 ;
			
			// All three sizes use Height/4; an image 140 pixels tall gives rows and a control 35
			// pixels high.
			bitmapDraw = new Bitmap(bitmapButton.Width, bitmapButton.Height / 4) ;
			rectDraw  = new Rectangle(0, 0, bitmapButton.Width, bitmapButton.Height/4);
						
			// The control's client area takes on the size of one row, so the strip image sets the
			// control's size.
			this.ClientSize    = new Size(bitmapButton.Width, bitmapButton.Height/4) ;
						
			// Redraw
			Graphics grfx = CreateGraphics();
			DrawButton(grfx, buttonState);
			grfx.Dispose();								
		}
		
		protected void DrawButton(Graphics grfx, int buttonState)
		{
			lock(this)
			{
				Graphics bmgrfx = Graphics.FromImage(bitmapDraw) ;

				// The source y offset is multiplied before dividing: with a 140-pixel strip, state
				// 1 reads from y = 140/4 = 35, and state 3 from y = 420/4 = 105.
				bmgrfx.DrawImage(bitmapButton, rectDraw, 0, buttonState * bitmapButton.Height/4, bitmapButton.Width, bitmapButton.Height/4, GraphicsUnit.Pixel);
				// Copies the composed row onto the caller's surface at the same rectangle.
				grfx.DrawImage(bitmapDraw, rectDraw, 0, 0, bitmapButton.Width, bitmapButton.Height/4, GraphicsUnit.Pixel);

				bmgrfx.Dispose() ;
			}
		}
		
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pea)
		{
			DrawButton(pea.Graphics, buttonState);
		}
		
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			// The background is painted with the button image as well, so the base background
			// painting is never done.
			DrawButton(e.Graphics, buttonState);
		}
		

		#region Component Designer generated code
		
		public int yyButtonType
		{
			get
			{
				return buttonType ;
			}
			
			set
			{
				// Values outside 0 to 13 are ignored, leaving the current type and image in place.
				if ((value >= 0 && value <= 13))
				{
					buttonType = value ;
					ButtonResize(buttonType) ;
				}
			}			
		}
		
		public int yyButtonState
		{
			get
			{
				return buttonState ;
			}
			
			set
			{
				// Unlike the type, the state takes any value and is redrawn at once.
				buttonState = value ;
				Graphics grfx = CreateGraphics() ;
				DrawButton(grfx, buttonState) ;
				grfx.Dispose() ;
				
				// Every state other than 3 enables the control again.
				if (buttonState == 3) // DISABLED버튼 사용시
				{
					this.Enabled = false ;
				}
				else
				{
					this.Enabled = true ;
				}
			}			
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(yyButton));
			this.SuspendLayout();
			// 
			// yyButton
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.DoubleBuffered = true;
			this.Name = "yyButton";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion
	}
}
