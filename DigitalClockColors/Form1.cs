/*
 * Runs a full-screen digital clock for a Windows CE handheld. The current hour and minute are
 * drawn in a colored panel framed by grey and tinted rings, and the panel color walks around the
 * hue ring by one step per timer1 tick. Form1_Load registers fonts, lays out controls from the
 * screen size, loads nine comma-separated settings into save and applies them through Initialize,
 * so ReadCheckBoxesState must run before Initialize. timer1 updates the time text and color, saves
 * the settings and repaints. timerTime runs once a second, hides controls whose time is up and
 * catches minute changes. Clicks in the top-left area cycle the option controls, and a click on
 * the form outside that area closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace DigitalClockColors
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Timer timerTime;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Folder holding the settings file, the fonts subfolder and the executable, which button2
		/// restarts.
		/// </summary>
		private string path;
		/// <summary>
		/// Deadline for the option controls: timerTime hides them once the current time passes it,
		/// and each option click pushes it 5 seconds ahead.
		/// </summary>
		private System.DateTime checkTime;
		/// <summary>
		/// Deadline, 10 seconds after it first appears, for hiding the hint label and the "Don't
		/// Show Again" box.
		/// </summary>
		private System.DateTime checkTime2;
		/// <summary>
		/// Top-left hot zone: clicks inside it manage the options, and clicks on the form outside
		/// it stop the clock.
		/// </summary>
		private Rectangle rectTopLeft;
		private Rectangle rectTopLeft2;
		/// <summary>
		/// Nine settings strings in file order: five check flags ("0" or "1"), then red, green and
		/// blue, then the scroll bar value.
		/// </summary>
		private string[] save;
		private Font drawFont;
		private Font drawFont2;
		private Font drawFont3;
		private Font drawFont4;
		private SolidBrush drawBrush;
		private SolidBrush drawBrush2;
		private string HH;
		private string mm;
		private string saveString;
		private Graphics gfxLabel;
		/// <summary>
		/// Minute last seen by OnPaint; a mismatch with the clock triggers an extra timer1_Tick.
		/// </summary>
		private int mmSaved;
		/// <summary>
		/// Seconds left before timerTime hides the scroll bar; set to 5 on each scroll or button1
		/// press.
		/// </summary>
		private int counter =0;
		private int red;
		private int green;
		private int blue;
		/// <summary>
		/// Amount added to or taken from one channel per timer1 tick: 8 while cycling, 0 when
		/// checkBox5 freezes the color.
		/// </summary>
		private int colorStep;
		/// <summary>
		/// Screen width relative to 800 pixels, used to scale fonts and offsets; for example, 480
		/// pixels gives 0.6.
		/// </summary>
		private double factorScreen;
		/// <summary>
		/// Set to 0 after OnPaint first shows the hint, so the flashing frame runs once per launch.
		/// </summary>
		private int flagInstructionTopLeftAreaOneTime = 1;

        [DllImport("coredll.dll", EntryPoint = "AddFontResourceW", SetLastError = true)]
        private static extern Int32 AddFontResource(string lpszFilename);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern Boolean ShowWindow(IntPtr hWnd, Int32 nCmdShow);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(String lpClass, String lpWindow);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr MoveWindow(IntPtr hWnd, Int32 x, Int32 y, Int32 w, Int32 l, Int32 repaint);

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Clicks on the bare form are hit-tested in Form1_Click against the controls and the
			// top-left zone.
			this.Click += new EventHandler(this.Form1_Click);
			// A click on the hint's text would stop at the label; the form decides where it lies.
			this.label2.Click += new EventHandler(this.Form1_Click);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Maximize hid the handheld's task bar; it is shown again (5 is SW_SHOW) as the clock goes.
				ShowWindow(FindWindow("HHTaskBar", null), 5);
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer();
			this.timerTime = new System.Windows.Forms.Timer();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.checkBox5 = new System.Windows.Forms.CheckBox();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Black;
			this.label1.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label1.Location = new System.Drawing.Point(40, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(560, 560);
			this.label1.Text = "";
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// timerTime
			// 
			this.timerTime.Tick += new System.EventHandler(this.timerTime_Tick);
			// 
			// checkBox1
			// 
			this.checkBox1.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.checkBox1.Location = new System.Drawing.Point(16, 24);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(72, 40);
			this.checkBox1.Text = "Color Speed";
			this.checkBox1.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
			// 
			// checkBox2
			// 
			this.checkBox2.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.checkBox2.Location = new System.Drawing.Point(16, 27);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(72, 40);
			this.checkBox2.Text = "Color Speed";
			this.checkBox2.CheckStateChanged += new System.EventHandler(this.checkBox2_CheckStateChanged);
			// 
			// checkBox3
			// 
			this.checkBox3.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.checkBox3.Location = new System.Drawing.Point(16, 27);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(72, 40);
			this.checkBox3.Text = "Color Speed";
			this.checkBox3.CheckStateChanged += new System.EventHandler(this.checkBox3_CheckStateChanged);
			// 
			// checkBox4
			// 
			this.checkBox4.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.checkBox4.Location = new System.Drawing.Point(24, 176);
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.Size = new System.Drawing.Size(88, 24);
			this.checkBox4.Text = "Don\'t Show Again";
			this.checkBox4.CheckStateChanged += new System.EventHandler(this.checkBox4_CheckStateChanged);
			// 
			// checkBox5
			// 
			this.checkBox5.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.checkBox5.Location = new System.Drawing.Point(16, 27);
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.Size = new System.Drawing.Size(72, 40);
			this.checkBox5.Text = "Color Speed";
			this.checkBox5.CheckStateChanged += new System.EventHandler(this.checkBox5_CheckStateChanged);
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Location = new System.Drawing.Point(176, 40);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(24, 120);
			this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(16, 104);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(128, 24);
			this.button1.Text = "Color Speed";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(16, 128);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(128, 24);
			this.button2.Text = "Reset";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Black;
			this.label3.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label3.Name = "label3";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.White;
			this.label2.Name = "label2";
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.vScrollBar1);
			this.Controls.Add(this.checkBox5);
			this.Controls.Add(this.checkBox4);
			this.Controls.Add(this.checkBox3);
			this.Controls.Add(this.checkBox2);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.label1);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Bitmap and Graphics serve only MeasureString during layout and are disposed at the
			// end of the method.
			Bitmap bitmap = new Bitmap(this.Width,this.Height);
			Graphics g =Graphics.FromImage(bitmap);
			// The label1 geometry below comes from Screen bounds, not from the form size, so
			// Maximize does not have to come first.
			factorScreen = Screen.PrimaryScreen.Bounds.Width/800.0 ;
			this.Maximize();
			path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            string[] pathAr;
            // The path begins with a separator (a backslash on the handheld), so element 0 is empty and element 1 is the top
            // folder. For example, "\Program Files\App" gives "", "Program Files", "App". In that
            // case settings and fonts are taken from \Storage Card.
            pathAr = path.Split(Path.DirectorySeparatorChar);
            // Running from the Program Files folder switches settings and fonts to \Storage Card.
            if (pathAr[1] == "Program Files")
                path = @"\Storage Card";
            pathAr = null;
			
			try
			{
                // The fonts must be registered before the Font objects below are built by family
                // name. The return value is not checked, and the catch only covers the call itself
                // throwing.
                AddFontResource(path + @"\subdirectories\fonts\Tahoma-13.fnt");
                AddFontResource(path + @"\subdirectories\fonts\Tahoma-20.fnt");
                AddFontResource(path + @"\subdirectories\fonts\Kornucopia-100.fnt");
                AddFontResource(path + @"\subdirectories\fonts\Kornucopia-120.fnt");
			}
			
			catch{}

            try
            {
                AddFontResource(path + @"\subdirectories\fonts\KORN.TTF");
            }

            catch{}

			// Integer division: a 480-pixel screen gives 480/100+4 = 8 points.
			Font msFont = new Font(FontFamily.GenericSansSerif, Screen.PrimaryScreen.Bounds.Width/100+4, FontStyle.Bold);
			drawFont = new Font("Kornucopia", 120, FontStyle.Regular);
			// Clock digits scale with the screen: 120*0.6 = 72 points on a 480-pixel screen.
			drawFont2 = new Font("Kornucopia", (int)(120*factorScreen), FontStyle.Regular  );
			drawFont3 = new Font("Kornucopia", 100, FontStyle.Regular );
			drawFont4 = new Font("Tahoma", (int)(15*factorScreen + 5), FontStyle.Regular );
			drawBrush = new SolidBrush(Color.Black);
			drawBrush2 = new SolidBrush(Color.FromArgb(210,210,210));

            int rightleft= 21;
			// label1 is kept 21% of the width in from each side, and the same margin is used top
			// and bottom. For 480x640 this gives Left 100, Width 280, Height 440, Top 100.
			label1.Left = Screen.PrimaryScreen.Bounds.Width * rightleft/100 ;
			label1.Width = Screen.PrimaryScreen.Bounds.Width - 2*label1.Left ;
			label1.Height = Screen.PrimaryScreen.Bounds.Height - 2*label1.Left ;
			label1.Top = ( Screen.PrimaryScreen.Bounds.Height - label1.Height  ) /2 ;
			// label1 is never shown; OnPaint only uses its bounds as the clock panel.
			label1.Hide();
			checkBox1.Font = msFont;
			checkBox1.ForeColor = Color.FromArgb(210,210,210);
			checkBox1.BackColor = Color.Red;
			checkBox1.Left = 10;
			checkBox1.Top = 10;
			SizeF size = g.MeasureString("Color Speed", msFont);
			// The cast applies to size.Width before the multiply, so the box is 150% of the
			// measured text width.
			checkBox1.Width = (int) size.Width * 150/100;
			checkBox1.Height = (int) (40 * factorScreen);
			checkBox2.Font = msFont;
			checkBox2.ForeColor = Color.FromArgb(210,210,210);
            checkBox2.BackColor = Color.Green;
            checkBox2.Left = checkBox1.Left;
			checkBox2.Top = checkBox1.Bottom + 2;
			checkBox2.Width = checkBox1.Width;
			checkBox2.Height = checkBox1.Height;
			checkBox3.Font = msFont;
			checkBox3.ForeColor = Color.FromArgb(210,210,210);
			checkBox3.BackColor = Color.Blue;
            checkBox3.Left = checkBox1.Left;
			checkBox3.Top = checkBox2.Bottom + 2;
			checkBox3.Width = checkBox1.Width;
			checkBox3.Height = checkBox1.Height;
			checkBox5.Font = msFont;
			checkBox5.ForeColor = Color.Black;
			checkBox5.BackColor = Color.White;
            checkBox5.Left = checkBox1.Left;
			checkBox5.Top = checkBox3.Bottom + 2;
			checkBox5.Width = checkBox1.Width;
			checkBox5.Height = checkBox1.Height;
			button1.Font = msFont;
			button1.ForeColor = Color.Black;
			button1.BackColor = Color.White;
			button1.Left = checkBox1.Left -1 ;
			button1.Top = checkBox5.Bottom + 1 ;
			button1.Width = checkBox1.Width + 3;
			button1.Height = checkBox1.Height +2 ;
			button1.Text = "    Color Speed" ;
			SizeF s = g.MeasureString(button1.Text, button1.Font);
			SizeF t = g.MeasureString(" ", button1.Font);
			// howMany is how many spaces fit in the button's unused width. PadRight appends them
			// so the text, with its four leading spaces, fills the button from the left.
			int howMany = (int) (( button1.Width -s.Width)/(t.Width));
			button1.Text = button1.Text.PadRight(howMany+button1.Text.Length, ' ' );
			button2.Font = msFont;
			button2.ForeColor = Color.Black;
			button2.BackColor = Color.White;
			button2.Left = checkBox1.Left -1 ;
			button2.Top = button1.Bottom + 1 ;
			button2.Width = checkBox1.Width + 3;
			button2.Height = checkBox1.Height + 2;
			button2.Text = "    Reset" ;
			SizeF r = g.MeasureString(button2.Text, button2.Font);
			t = g.MeasureString(" ", button2.Font);
			howMany = (int) (( button2.Width -r.Width)/(t.Width));
			button2.Text = button2.Text.PadRight(howMany+button2.Text.Length, ' ');
			vScrollBar1.Left = 20;
			vScrollBar1.Top = 0;
			vScrollBar1.Width = 40;
			vScrollBar1.Height = button2.Bottom;
			vScrollBar1.Minimum = 0;
			vScrollBar1.Maximum = 100;
			vScrollBar1.Value = 50;
			checkBox4.Text = "Don't Show Again" ;
			// The zone is a quarter of the screen width, or 1.5 times the width of "Don't Show
			// Again" if that is wider, and reaches down to the bottom of button2.
			rectTopLeft = new Rectangle(0 , 0, (int) Math.Max(Screen.PrimaryScreen.Bounds.Width/4, g.MeasureString(checkBox4.Text, msFont).Width * 150/100f), button2.Bottom);
			checkBox4.Left = rectTopLeft.Left + 4;
			checkBox4.Height = checkBox1.Height;
			checkBox4.Width = rectTopLeft.Width -7 ;
			checkBox4.Top = rectTopLeft.Bottom - checkBox4.Height - 3 ;
			checkBox4.Font = msFont;
			checkBox4.ForeColor = label1.ForeColor;
			checkBox4.BringToFront();
			checkBox4.Hide();
			label2.Font = drawFont4;
			label2.Left = rectTopLeft.X + 3;
			label2.Top = rectTopLeft.Y + 3;
			label2.Width = rectTopLeft.Width - 6 ;
			label2.Height = button2.Bottom - 6;
			label2.TextAlign = ContentAlignment.TopCenter;
			label2.Text = "Click anytime inside this area for options!\r\nOr outside to stop!";
			label2.ForeColor = checkBox4.ForeColor;
			label2.Hide();
			// A 2-pixel black strip along checkBox1's right edge, running down to button2's
			// bottom, shown and hidden together with the options.
			label3.Left = checkBox1.Right;
			label3.Top = checkBox1.Top + 2;
			label3.Width = 2;
			label3.Height = button2.Bottom - checkBox1.Top - 2;
			label3.Text = string.Empty;
			label3.BackColor = Color.Black;
			label3.BringToFront(); 	
            // Inset 5 pixels on every side; the flashing hint frame is drawn here.
            rectTopLeft2 = new Rectangle(rectTopLeft.X + 5, rectTopLeft.Y + 5, rectTopLeft.Width - 11, rectTopLeft.Height - 11);
			this.HideCheckBoxes();
			vScrollBar1.Hide();
			// Any error while reading is swallowed. Initialize then indexes save[0] through
			// save[8], so save must hold nine entries by this point.
			try {this.ReadCheckBoxesState();}
			catch{}
			this.Initialize();
			// Slider 0 to 100 maps to 3000 to 11000 ms between color steps; the default 50 gives
			// 7000 ms.
			timer1.Interval = 80*vScrollBar1.Value + 3000;
			timerTime.Interval = 1000;
			// Called directly so HH, mm and the first color step are set before the first paint.
			timer1_Tick(e, e);
			
			// Boolean.GetHashCode returns 1 for true and 0 for false, so each unchecked channel
			// drops to 0. Checked channels are scaled to 90%, for example red 255 becomes 255*9/10
			// = 229.
			checkBox4.BackColor = Color.FromArgb(checkBox1.Checked.GetHashCode() * red * 9/10,
										checkBox2.Checked.GetHashCode() * green * 9/10,
										checkBox3.Checked.GetHashCode() * blue * 9/10);
			label2.BackColor = checkBox4.BackColor;
			g.Dispose();
			bitmap.Dispose();

			timer1.Enabled = true;
			timerTime.Enabled = true;

		}

		/// <summary>
		/// Each visible check box whose bounds hold the tap is toggled by hand, which fires its
		/// CheckStateChanged handler. The top-left zone is checked after that.
		/// </summary>
		private void Form1_Click(object sender, System.EventArgs e)
		{
			if (checkBox4.Visible && checkBox4.Bounds.Contains(PointToClient( Control.MousePosition)) )
			{	if ( checkBox4.Checked ) 	checkBox4.Checked = false ; 
				else checkBox4.Checked = true ;}
			
			if (checkBox1.Visible && checkBox1.Bounds.Contains(PointToClient( Control.MousePosition)) )
			{	if ( checkBox1.Checked ) 	checkBox1.Checked = false ; 
				else checkBox1.Checked = true ;}

			if (checkBox2.Visible && checkBox2.Bounds.Contains(PointToClient( Control.MousePosition)) )
			{	if ( checkBox2.Checked ) 	checkBox2.Checked = false ; 
				else checkBox2.Checked = true ;}

			if (checkBox3.Visible && checkBox3.Bounds.Contains(PointToClient( Control.MousePosition)) )
			{	if ( checkBox3.Checked ) 	checkBox3.Checked = false ; 
				else checkBox3.Checked = true ;}

			if (checkBox5.Visible && checkBox5.Bounds.Contains(PointToClient( Control.MousePosition)) )
			{	if ( checkBox5.Checked ) 	checkBox5.Checked = false ; 
				else checkBox5.Checked = true ;}

			// Every tap in the zone restarts the 5-second option timeout.
			if (rectTopLeft.Contains(PointToClient( Control.MousePosition)) )
			{
				checkTime = System.DateTime.Now.AddSeconds(5);
				// The first tap while the hint shows replaces it with the options.
				if (label2.Visible)
				{
					label2.Visible = false;
					checkBox1.Visible = true;
					checkBox2.Visible = true;
					checkBox3.Visible = true;
					checkBox4.Visible = false;
					checkBox5.Visible = true;
					button1.Visible = true;
					button2.Visible = true;
					label3.Visible = true;
	
				}
					
				else
				{
					// Otherwise taps cycle through three states: options shown to hidden, scroll
					// bar shown to hidden, and nothing shown to options.
					if (checkBox1.Visible)
					{
						checkBox1.Visible = false;
						checkBox2.Visible = false;
						checkBox3.Visible = false;
						checkBox5.Visible = false;
						button1.Visible = false;
						button2.Visible = false;
						label3.Visible = false;
					}

					else if (vScrollBar1.Visible)
					{vScrollBar1.Visible = false;}

					else 
					{
						checkBox1.Visible = true;
						checkBox2.Visible = true;
						checkBox3.Visible = true;
						checkBox5.Visible = true;
						button1.Visible = true;
						button2.Visible = true;
						label3.Visible = true;
					}
					// The scroll bar is always hidden after a tap in the zone, whichever branch
					// ran.
					if (vScrollBar1.Visible)
						vScrollBar1.Visible = false;
				}
			}
			else { this.Stop(); }
		}

		/// <summary>
		/// Maps save onto the controls and color fields. Only the exact string "0" counts as
		/// unchecked. Convert.ToInt32 throws on a non-numeric color or speed.
		/// </summary>
		private void Initialize()
		{
			if (save[0] == "0")	checkBox1.Checked = false;
			else checkBox1.Checked = true;
			if (save[1] == "0")	checkBox2.Checked = false;
			else checkBox2.Checked = true;
			if (save[2] == "0")	checkBox3.Checked = false;
			else checkBox3.Checked = true;
			if (save[3] == "0")	checkBox4.Checked = false;
			else checkBox4.Checked = true;
			// A frozen color (checkBox5 checked) means colorStep 0; otherwise the color moves by 8
			// per tick.
			if (save[4] == "0")	{ checkBox5.Checked = false; colorStep = 8;}
			else { checkBox5.Checked = true; colorStep = 0; }
			red = Convert.ToInt32(save [5]);
			green = Convert.ToInt32(save [6]);
			blue = Convert.ToInt32(save [7]);
			vScrollBar1.Value = Convert.ToInt32(save[8]);
			
		}

		private void HideCheckBoxes()
		{
			checkBox1.Visible = false;
			checkBox2.Visible = false;
			checkBox3.Visible = false;
			checkBox5.Visible = false;
			button1.Visible = false;
			button2.Visible = false;
			label3.Visible = false; 
		}

		/// <summary>
		/// Dispose shows the task bar again before the form closes.
		/// </summary>
		private void Stop()
		{
			this.Dispose();
			this.Close();
		}

		/// <summary>
		/// Left empty so the background is not erased before OnPaint; the off-screen bitmap drawn
		/// at the end covers the whole form.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Draws the tinted rings straight to the screen as a visible sweep. It then builds the
		/// full frame off screen (panel, shadowed digits, grey rings, tinted rings again) and
		/// copies it over in one DrawImage.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			gfxLabel = e.Graphics ;
			int penSize = 20; 
			// Ring count from the space beside the panel past the 20-pixel grey band, made even by
			// /2*2 and then raised by 2. With a 480 working width and a 280 panel:
			// (480-280-40)/2/2*2+2 = 82.
			int numBorders = (Screen.PrimaryScreen.WorkingArea.Width - (label1.Bounds.Width)-2*penSize)/2/2*2+2; //LEFT OR RIGHT
			Rectangle[] rect = new Rectangle[numBorders];
			Pen[] pen = new Pen[numBorders];
			double step;
			for (int j=1; j < numBorders ; j++)
			{
				// Odd j gives step j and even j gives numBorders-j, so rings alternate inner and
				// outer. With 82 rings: j=1 gives 1, j=2 gives 80, j=3 gives 3.
				step = numBorders*(0.5 + 0.5*Math.Pow(-1,j)) + Math.Pow(-1,(j+1)) * (j);
				// Each channel fades with distance and is masked by its check box, and Math.Abs
				// keeps FromArgb from getting a negative value. For example, red 255 at step 80
				// gives 255-112.3, which rounds to 143.
				pen[j] = new Pen(Color.FromArgb(checkBox1.Checked.GetHashCode() * Math.Abs(Convert.ToInt32(red - 1.4035087719298245*step-0)),	checkBox2.Checked.GetHashCode() * Math.Abs(Convert.ToInt32(green - 1.2903225806451613*step-2)),	checkBox3.Checked.GetHashCode() * Math.Abs(Convert.ToInt32(blue - 1.0*step-2))));
				pen[j].Width = 1;
				// Ring at step s sits s pixels outside the band that ends penSize pixels past
				// label1. The 0.50001 keeps the value off an exact .5, where Convert.ToInt32
				// rounds to even.
				rect[j] = new Rectangle(Convert.ToInt32(label1.Left - penSize -pen[j].Width*(0.50001+step)+1),
															Convert.ToInt32(label1.Top - penSize-pen[j].Width*(0.50001 + step ) + 1), 
															Convert.ToInt32(label1.Width + 2*penSize + pen[j].Width*(1 + 2 * step ) - 2 ), 
															Convert.ToInt32(label1.Height + 2*penSize + pen[j].Width*(1 + 2 * step )  - 2 ));
				gfxLabel.DrawRectangle(pen[j],rect[j]);
				pen[j].Dispose();
				// The 2 ms pause per ring makes the on-screen sweep visible; it blocks the UI
				// thread for about 2*numBorders ms.
				System.Threading.Thread.Sleep(2);
			}

				using (Bitmap offScreenBitmap = new Bitmap(this.Width,this.Height))
				using (Graphics gfx = Graphics.FromImage(offScreenBitmap))
				{
					// Height is measured on all ten digits, so vertical placement does not change
					// with the current time.
					SizeF numSize = gfxLabel.MeasureString("1234567890", drawFont2);
					SizeF HHSize_HH = gfxLabel.MeasureString(HH, drawFont2);
					SizeF HHSize_colon = gfxLabel.MeasureString(" : ", drawFont2);
					SizeF HHSize_mm = gfxLabel.MeasureString(mm, drawFont2);
					// Panel color uses the same channel masking as the rings.
					using (SolidBrush panelBrush = new SolidBrush(Color.FromArgb(checkBox1.Checked.GetHashCode() * red ,checkBox2.Checked.GetHashCode() * green ,checkBox3.Checked.GetHashCode() * blue)))
						gfx.FillRectangle(panelBrush,label1.Bounds);
					gfx.DrawString(HH, drawFont2, drawBrush, new RectangleF((Screen.PrimaryScreen.WorkingArea.Width/2)-(HHSize_HH.Width+HHSize_colon.Width/2),(Screen.PrimaryScreen.WorkingArea.Height-(numSize.Height*83.0f/100))/2,HHSize_HH.Width,HHSize_HH.Height));
					// Each text piece is drawn twice: black in place, then light grey shifted
					// 5*factorScreen pixels left and down, leaving a dark shadow up and to the
					// right. HH ends half a colon width left of center, and mm starts half a colon
					// width right of it.
					gfx.DrawString(HH, drawFont2, drawBrush2, new RectangleF((Screen.PrimaryScreen.WorkingArea.Width/2)-(HHSize_HH.Width+HHSize_colon.Width/2)-(int)(5*factorScreen),(Screen.PrimaryScreen.WorkingArea.Height-(numSize.Height*83.0f/100))/2+(int)(5*factorScreen),HHSize_HH.Width,HHSize_HH.Height));
					gfx.DrawString(" : ", drawFont2, drawBrush,  new RectangleF((Screen.PrimaryScreen.WorkingArea.Width-(HHSize_colon.Width))/2,(Screen.PrimaryScreen.WorkingArea.Height-((numSize.Height*87.0f)/100))/2,HHSize_colon.Width,HHSize_colon.Height));
					gfx.DrawString(" : ", drawFont2, drawBrush2,  new RectangleF((Screen.PrimaryScreen.WorkingArea.Width-(HHSize_colon.Width))/2-(int)(5*factorScreen),(Screen.PrimaryScreen.WorkingArea.Height-((numSize.Height*87.0f)/100))/2+(int)(5*factorScreen),HHSize_colon.Width,HHSize_colon.Height));
					gfx.DrawString(mm, drawFont2,drawBrush, new RectangleF((Screen.PrimaryScreen.WorkingArea.Width+(HHSize_colon.Width))/2,(Screen.PrimaryScreen.WorkingArea.Height-(numSize.Height*83.0f)/100)/2,HHSize_mm.Width,HHSize_mm.Height));
					gfx.DrawString(mm, drawFont2,drawBrush2, new RectangleF((Screen.PrimaryScreen.WorkingArea.Width+(HHSize_colon.Width))/2-(int)(5*factorScreen),(Screen.PrimaryScreen.WorkingArea.Height-(numSize.Height*83.0f)/100)/2+(int)(5*factorScreen),HHSize_mm.Width,HHSize_mm.Height));
					// Grey band hugging the panel: j=0 is white (255) and j=20 is 55, stepping 10
					// per ring outward. The pen and rect arrays are reused here with indexes 0 to
					// penSize.
					for (int j=0; j< penSize+1 ; j++)
					{
						pen[j] = new Pen(Color.FromArgb(Math.Abs(255 - j*10),Math.Abs(255 - j*10),Math.Abs(255 - j*10)));
						pen[j].Width = 1;
						rect[j] = new Rectangle(label1.Left - j - 1,
														label1.Top - j - 1, 
														label1.Width + 2*j, 
														label1.Height + 2 * j);
						gfx.DrawRectangle(pen[j],rect[j]);
						pen[j].Dispose();
					}

					for (int j=1; j < numBorders ; j++)
					{
						step = numBorders*(0.5 + 0.5*Math.Pow(-1,j)) + Math.Pow(-1,(j+1)) * (j);
						pen[j] = new Pen(Color.FromArgb(checkBox1.Checked.GetHashCode() * Math.Abs(Convert.ToInt32(red - 1.4035087719298245*step-0)),checkBox2.Checked.GetHashCode() * Math.Abs(Convert.ToInt32(green - 1.2903225806451613*step-2)),checkBox3.Checked.GetHashCode() * Math.Abs(Convert.ToInt32(blue - 1.0*step-2))));
						pen[j].Width = 1;
						rect[j] = new Rectangle(Convert.ToInt32(label1.Left - penSize -pen[j].Width*(0.50001+step)+1),
															Convert.ToInt32(label1.Top - penSize-pen[j].Width*(0.50001 + step ) + 1), 
															Convert.ToInt32(label1.Width + 2*penSize + pen[j].Width*(1 + 2 * step ) - 2 ), 
															Convert.ToInt32(label1.Height + 2*penSize + pen[j].Width*(1 + 2 * step )  - 2 ));
						gfx.DrawRectangle(pen[j],rect[j]);
						pen[j].Dispose();
					
					}
					// One copy to the screen keeps the partly built frame from showing.
					gfxLabel.DrawImage (offScreenBitmap,0,0);
				}
			// Catches a minute change seen during painting. timer1_Tick updates the text and
			// invalidates again, and that repaint finds mmSaved current.
			if ( System.DateTime.Now.Minute != mmSaved )
			{
				mmSaved = System.DateTime.Now.Minute;
				timer1_Tick(e,e); 
			}
			// The hint shows only on the first paint of a launch, and only when "Don't Show Again"
			// is unchecked.
			if (!checkBox4.Checked && flagInstructionTopLeftAreaOneTime == 1)
			{
				flagInstructionTopLeftAreaOneTime = 0;
				checkTime2 = System.DateTime.Now.AddSeconds(10);
				label2.Show();
				label2.Refresh();
				checkBox4.Show();
				checkBox4.Refresh();
				checkBox4.Focus();
				// Five cycles of ten 40 ms frames, red to yellow and back, block the UI for about
				// 2 seconds.
				for (int i = 0 ; i< 5; i++)
				{
					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,0,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,50,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,100,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,150,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,200,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,255,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,200,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,150,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,100,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);

					gfxLabel.DrawRectangle(new Pen(Color.FromArgb(255,50,0),8),rectTopLeft2 );
					System.Threading.Thread.Sleep(40);
				}
				// The last frame uses label2's back color, so the flashing border blends into the
				// hint area.
				gfxLabel.DrawRectangle(new Pen(label2.BackColor,8),rectTopLeft2 );
			}
		}

		/// <summary>
		/// Borderless, sized to the full screen with MoveWindow, with the HHTaskBar window hidden
		/// (0 is SW_HIDE). Dispose shows it again.
		/// </summary>
		public void Maximize ()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.WindowState = FormWindowState.Normal;
			MoveWindow(this.Handle, 0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height , 1);
			ShowWindow(FindWindow("HHTaskBar", null), 0);
		}

		/// <summary>
		/// Reads only the first line of the settings file. If the file is missing or cannot be
		/// read, the built-in default is used: blue channel only, hint on, cycling on, color
		/// (0,255,200), speed 50. The result is stored in save and also returned.
		/// </summary>
		private string[] ReadCheckBoxesState ()
		{	
			try 
			{	
				using(StreamReader sr = new StreamReader( path + @"\checkboxesstate.txt") ) 
				{	
					saveString = sr.ReadLine();
				}
			}
			catch 
			{
				saveString = @"0,0,1,0,0,0,255,200,50";
			}
			save = saveString.Split(',');
			return save;
		}

		/// <summary>
		/// Overwrites the file with one line in the order Initialize reads: check flags as 1 or 0,
		/// then red, green, blue and the slider value. Write errors are ignored.
		/// </summary>
		private void SaveCheckBoxesState ()
		{
			try 
			{	using(StreamWriter sw = new StreamWriter(path + @"\checkboxesstate.txt") ) 
				{	sw.WriteLine(	checkBox1.Checked.GetHashCode () + "," + 
								checkBox2.Checked.GetHashCode () + "," + 
								checkBox3.Checked.GetHashCode () + "," + 
								checkBox4.Checked.GetHashCode () + "," + 
								checkBox5.Checked.GetHashCode () + "," + 
								red + "," + 
								green + "," + 
								blue + "," 	+  
								vScrollBar1.Value
								);	
				}
			}
			catch{}
		}
		
		/// <summary>
		/// Sets two-digit HH and mm, then moves the color one step around the edge of the RGB cube
		/// in six phases. Each phase raises or lowers one channel by colorStep while the others sit
		/// at 0 or 255. If that channel's check box is off, the phase jumps straight to its end.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs f)
		{
			if (DateTime.Now.Hour < 10)	HH = "0"+ DateTime.Now.Hour;
			else HH = DateTime.Now.Hour.ToString();
			if (DateTime.Now.Minute < 10)	mm = "0"+ DateTime.Now.Minute;
			else mm = DateTime.Now.Minute.ToString();

			// The order of tests decides corners. At (255,255,0) the first branch matches: green
			// 255+8 overflows and clamps to 255, and red drops to 247. The next tick matches the
			// second branch.
			if (red == 255 && blue ==0) 
			{
				if (checkBox2.Checked.GetHashCode()== 1)
				{ green += this.colorStep; 
					// Overshoot is clamped, and the next channel starts moving in the same tick.
					if (green > 255) {green = 255; red -= this.colorStep;}
				}
				else { green = 255;  red -= this.colorStep;}
			}
			else 	if (green == 255 && blue == 0) 
					{ 
						if (checkBox1.Checked.GetHashCode()== 1)
						{ red -= this.colorStep; 
							if (red < 0) {red = 0; blue += this.colorStep;}
						}
						else { red = 0;  blue += this.colorStep;}
					}
					else 
				if (red == 0 && green== 255) 
				{	
					if (checkBox3.Checked.GetHashCode()== 1)
					{ blue += this.colorStep; 
						if (blue > 255) {blue = 255; green -= this.colorStep;}
					}
					else { blue = 255;  green -= this.colorStep;}
				}
					else if (red == 0 && blue == 255) 
						{			
							if (checkBox2.Checked.GetHashCode()== 1)
							{ green -= this.colorStep; 
								if (green < 0) {green = 0; red += this.colorStep;}
							}
							else { green = 0;  red += this.colorStep;}
						}
						else  if (green == 0 && blue == 255) 
							{
								if (checkBox1.Checked.GetHashCode()== 1)
								{ red += this.colorStep; 
									if (red > 255) {red = 255; blue -= this.colorStep;}
								}
								else { red = 255;  blue -= this.colorStep;}
							}
							else if (red == 255 && green == 0) 
								{
									if (checkBox3.Checked.GetHashCode()== 1)
									{ blue -= this.colorStep; 
										if (blue < 0) {blue = 0; green += this.colorStep;}
									}
									else { blue = 0;  green += this.colorStep;}	
								} 
								else 
								{	
									// A color on no edge of the cycle, such as one read from an
									// edited file, resets every setting to the defaults, not just
									// the color.
									saveString = @"0,0,1,0,0,0,255,200,50";
									save = saveString.Split(',');
									Initialize ();
								}

			// Settings are written on every tick, so the file always holds the latest color.
			this.SaveCheckBoxesState ();
			this.Invalidate();
		}

		/// <summary>
		/// Runs every 1000 ms. It enforces the options, hint and scroll bar timeouts and catches
		/// minute changes between color ticks.
		/// </summary>
		private void timerTime_Tick(object sender, EventArgs e)
		{
			if (checkBox1.Visible && System.DateTime.Now > checkTime)
			{
				this.HideCheckBoxes();
			}
			
			if (checkBox4.Visible && System.DateTime.Now > checkTime2)
			{
				
				checkBox4.Hide();
				label2.Hide();
			}
			// The counter goes down once a second from 5 and hides the scroll bar at 0; the -1
			// guard stops the countdown once it has run out.
			if (vScrollBar1.Visible && counter > -1 )
			{
				counter--;
				if (counter < 1 ) vScrollBar1.Hide();
			}
			// mmSaved is updated only in OnPaint, so the repaint requested here settles it.
			if ( System.DateTime.Now.Minute != mmSaved )
			{
				timer1_Tick(e,e);
				this.Invalidate(label1.Bounds);
			}

		}

		/// <summary>
		/// Restarts the options timeout and repaints so the channel mask takes effect.
		/// </summary>
		private void checkBox1_CheckStateChanged(object sender, System.EventArgs e)
		{
			checkTime = System.DateTime.Now.AddSeconds(5);
			this.Invalidate();
		}


		private void checkBox2_CheckStateChanged(object sender, System.EventArgs e)
		{
			checkTime = System.DateTime.Now.AddSeconds(5);
			this.Invalidate();
		}

		private void checkBox3_CheckStateChanged(object sender, System.EventArgs e)
		{
			checkTime = System.DateTime.Now.AddSeconds(5);
			this.Invalidate();
		}

		/// <summary>
		/// Only save changes here; the file picks up the state from checkBox4 itself on the next
		/// timer1 tick.
		/// </summary>
		private void checkBox4_CheckStateChanged(object sender, System.EventArgs e)
		{
			if (checkBox4.Checked)
			{save[3] = "1"; }
			else {save[3] = "0"; }
		}

		/// <summary>
		/// Freezing stops the cycle by setting colorStep to 0 and copies the current color into
		/// save; unfreezing sets the step back to 8.
		/// </summary>
		private void checkBox5_CheckStateChanged(object sender, System.EventArgs e)
		{
			if (checkBox5.Checked)
			{
				save[4] = "1"; 
				save[5] = red.ToString();
				save[6] = green.ToString() ;
				save[7] = blue.ToString();
				colorStep = 0;
			}
			else 
			{ 
				save[4] = "0"; 
				colorStep = 8;
			}
		}

		/// <summary>
		/// A larger slider value means slower color changes. Each change also keeps the scroll bar
		/// visible for 5 more seconds.
		/// </summary>
		private void vScrollBar1_ValueChanged(object sender, System.EventArgs e)
		{
			timer1.Interval = 80 * vScrollBar1.Value + 3000;
			counter = 5;
		}

		/// <summary>
		/// Swaps the options for the speed scroll bar and starts its 5-second countdown.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			checkBox1.Visible = false;
			checkBox2.Visible = false;
			checkBox3.Visible = false;
			checkBox5.Visible = false;
			button1.Visible = false;
			button2.Visible = false;
			label3.Visible = false;
			vScrollBar1.Visible = true;
			counter = 5;
		}

		/// <summary>
		/// Deleting the file makes the new instance start from the built-in defaults.
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
			File.Delete(path + @"\checkboxesstate.txt"); 
			Close();
			System.Diagnostics.Process.Start(path + @"\DigitalClockColors.exe",null);
		}

	}
}
