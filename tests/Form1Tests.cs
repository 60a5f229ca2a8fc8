/*
 * Drives a Windows Forms clock window through xUnit tests that open it, read and set its private
 * fields and handlers by reflection, and check the settings line it writes beside the executable.
 * Each test creates the form with Start, which first replaces the settings file, and ends with
 * End, which stops both timers before disposing. Timer handlers are invoked directly instead of
 * waited for, so each step of the colour walk and each timeout can be checked one tick at a time.
 * Xlib calls create and query a native window for the task bar test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Every test shares the settings file beside the exe, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DigitalClockColors.Tests
{
	public class Form1Tests
	{
		/// <summary>
		/// The settings file is looked up in the folder of the assembly that holds Form1, not the
		/// current directory, so tests run from any working folder find the same file.
		/// </summary>
		private static readonly string folder = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
		private static readonly string settingsFile = Path.Combine(folder, "checkboxesstate.txt");

		// Shows a Form1 as Program.Main does: Load runs, then the first paint.
		private static Form1 Start(string settings)
		{
			// Deleting first means a null argument leaves no file at all, which is how the tests
			// reach the form's default settings.
			File.Delete(settingsFile);
			if (settings != null)
				File.WriteAllText(settingsFile, settings + "\n");
			Form1 form = new Form1();
			form.Show();
			Application.DoEvents();
			return form;
		}

		// The form's timers are not disposed with it, so they are stopped before the next test.
		private static void End(Form1 form)
		{
			Get<System.Windows.Forms.Timer>(form, "timer1").Enabled = false;
			Get<System.Windows.Forms.Timer>(form, "timerTime").Enabled = false;
			form.Dispose();
		}

		/// <summary>
		/// GetField returns null for an unknown name, so a renamed field surfaces here as a
		/// NullReferenceException, not as a failed assertion.
		/// </summary>
		private static T Get<T>(Form1 form, string name)
		{
			return (T) typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static void Set(Form1 form, string name, object value)
		{
			typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
		}

		private static void Call(Form1 form, string handler)
		{
			// The form is passed as sender with EventArgs.Empty to match the usual (object,
			// EventArgs) handler signature; the handlers are called synchronously on the test
			// thread.
			typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		private static T Find<T>(Form1 form, string name) where T : Control
		{
			// Only the form's direct children are searched, so a control nested inside a panel or
			// group would come back null.
			return (T) form.Controls[name];
		}

		private static void SetColour(Form1 form, int red, int green, int blue)
		{
			Set(form, "red", red);
			Set(form, "green", green);
			Set(form, "blue", blue);
		}

		private static int[] Colour(Form1 form)
		{
			return new int[] { Get<int>(form, "red"), Get<int>(form, "green"), Get<int>(form, "blue") };
		}

		private static string[] Saved()
		{
			// Trim drops the trailing newline that Start and the form write, so the last field
			// compares as a bare number such as "50".
			return File.ReadAllText(settingsFile).Trim().Split(',');
		}

		// A click on a control, which raises its Click as the pointer's would.
		private static void Click(Control control)
		{
			// OnClick is protected on Control, so reflection is the way to raise the Click
			// handlers without real pointer input.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		// A click on the form itself at a client point: the pointer is moved there first, as
		// Form1_Click reads it.
		private static void ClickAt(Form1 form, int x, int y)
		{
			Cursor.Position = form.PointToScreen(new Point(x, y));
			Call(form, "Form1_Click");
		}

		// Xlib, to put up a window of the handheld task bar's class for the stand-in to find.
		[DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
		[DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
		[DllImport("libX11.so.6")] private static extern IntPtr XCreateSimpleWindow(IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint border, UIntPtr borderColour, UIntPtr background);
		[DllImport("libX11.so.6")] private static extern int XSetClassHint(IntPtr display, IntPtr window, string[] nameAndClass);
		[DllImport("libX11.so.6")] private static extern int XMapWindow(IntPtr display, IntPtr window);
		[DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
		[DllImport("libX11.so.6")] private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, out XWindowAttributes attributes);
		[DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

		/// <summary>
		/// The fields mirror Xlib's XWindowAttributes in order and size, because
		/// XGetWindowAttributes writes into it by position; reordering or dropping a field would
		/// shift mapState.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct XWindowAttributes
		{
			public int x, y, width, height, borderWidth, depth;
			public IntPtr visual, root;
			public int windowClass, bitGravity, winGravity, backingStore;
			public UIntPtr backingPlanes, backingPixel;
			public int saveUnder;
			public IntPtr colormap;
			public int mapInstalled, mapState;
			public IntPtr allEventMasks, yourEventMask, doNotPropagateMask;
			public int overrideRedirect;
			public IntPtr screen;
		}

		private static bool Shown(IntPtr display, IntPtr window)
		{
			XWindowAttributes attributes;
			XGetWindowAttributes(display, window, out attributes);
			// In X11 a map state of 0 is IsUnmapped, so any other value counts as shown here.
			return attributes.mapState != 0;
		}

		[Fact]
		public void StartCoversTheScreenAndWritesTheDefaultSettings()
		{
			Form1 form = Start(null);
			try
			{
				// Polls for up to about a second, 20 waits of 50 ms, pumping messages between
				// waits, before the bounds assertion runs.
				for (int i = 0; i < 20 && form.Bounds != Screen.PrimaryScreen.Bounds; i++)
				{
					Thread.Sleep(50);
					Application.DoEvents();
				}
				Assert.Equal(Screen.PrimaryScreen.Bounds, form.Bounds);
				string[] saved = Saved();
				// The first seven fields hold the five box states and then red and green; blue, at
				// index 7, is only checked as above 200, and index 8 is the speed bar's 50.
				Assert.Equal("0,0,1,0,0,0,255", string.Join(",", saved, 0, 7));
				Assert.Equal("50", saved[8]);
				Assert.True(Convert.ToInt32(saved[7]) > 200);
			}
			finally { End(form); }
		}

		[Fact]
		public void ClickOnTheHintTextOpensTheOptions()
		{
			Form1 form = Start(null);
			try
			{
				Label label2 = Find<Label>(form, "label2");
				Assert.True(label2.Visible);
				Cursor.Position = label2.PointToScreen(new Point(label2.Width / 2, label2.Height / 2));
				Click(label2);
				Assert.False(label2.Visible);
				Assert.True(Find<CheckBox>(form, "checkBox1").Visible);
			}
			finally { End(form); }
		}

		[Fact]
		public void ColourWalksTheCubeEdgesAndFallsBackOffThem()
		{
			// Fields 0 to 4 are the box states, 5 to 7 the red, green and blue values, and 8 the
			// speed bar value, as the settings test below also reads them.
			Form1 form = Start("1,1,1,1,0,0,255,200,50");
			try
			{
				// One case a branch, each at its corner: the moving channel passes its limit.
				int[][] cases =
				{
					new int[] { 255, 248, 0, 247, 255, 0 },
					new int[] { 7, 255, 0, 0, 255, 8 },
					new int[] { 0, 255, 250, 0, 247, 255 },
					new int[] { 0, 7, 255, 8, 0, 255 },
					new int[] { 250, 0, 255, 255, 0, 247 },
					new int[] { 255, 0, 7, 255, 8, 0 },
					new int[] { 0, 255, 100, 0, 255, 108 },
				};
				// Each row is a starting colour and the colour after one tick. In the first,
				// 255,248,0 would take green past 255, so green stops at 255 and red instead steps
				// down by 8 to 247; the last row sits mid-edge and blue just rises from 100 to
				// 108.
				foreach (int[] c in cases)
				{
					SetColour(form, c[0], c[1], c[2]);
					Call(form, "timer1_Tick");
					Assert.Equal(new int[] { c[3], c[4], c[5] }, Colour(form));
					Assert.Equal(c[3] + "," + c[4] + "," + c[5], string.Join(",", Saved(), 5, 3));
				}
				// A grey such as 100,100,100 lies on no cube edge, and after the tick the whole
				// line is written back as the default boxes with colour 0,255,200 and speed 50.
				SetColour(form, 100, 100, 100);
				Call(form, "timer1_Tick");
				Assert.Equal("0,0,1,0,0,0,255,200,50", string.Join(",", Saved()));
			}
			finally { End(form); }
		}

		[Fact]
		public void UncheckedBoxZeroesItsChannelAndJumpsItToItsLimit()
		{
			Form1 form = Start("1,1,1,1,0,0,255,200,50");
			try
			{
				// The file starts with this box checked, so one click unchecks it.
				Click(Find<CheckBox>(form, "checkBox2"));
				SetColour(form, 0, 100, 255);
				Label label1 = Find<Label>(form, "label1");
				using (Bitmap shot = new Bitmap(form.Width, form.Height))
				{
					form.DrawToBitmap(shot, new Rectangle(0, 0, form.Width, form.Height));
					// The pixel is sampled just inside label1, where the colour panel is drawn;
					// the green of 100 is shown as 0 once its box is unchecked.
					Color panel = shot.GetPixel(label1.Left + 5, label1.Top + 5);
					Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), panel.ToArgb());
				}
				// With green held at 0 and blue at 255, the tick moves red up by 8, giving
				// 8,0,255.
				Call(form, "timer1_Tick");
				Assert.Equal(new int[] { 8, 0, 255 }, Colour(form));
			}
			finally { End(form); }
		}

		[Fact]
		public void FreezeHoldsTheColourUntilUnchecked()
		{
			Form1 form = Start("0,0,1,1,0,0,255,200,50");
			try
			{
				CheckBox checkBox5 = Find<CheckBox>(form, "checkBox5");
				Click(checkBox5);
				SetColour(form, 0, 255, 100);
				Call(form, "timer1_Tick");
				Assert.Equal(new int[] { 0, 255, 100 }, Colour(form));
				// Index 4 of the settings line records this freeze box.
				Assert.Equal("1", Saved()[4]);
				Click(checkBox5);
				Call(form, "timer1_Tick");
				Assert.Equal(new int[] { 0, 255, 108 }, Colour(form));
				Assert.Equal("0", Saved()[4]);
			}
			finally { End(form); }
		}

		[Fact]
		public void ColorSpeedShowsTheBarSetsTheIntervalAndHidesTheBar()
		{
			Form1 form = Start("0,0,1,1,0,0,255,200,50");
			try
			{
				ClickAt(form, 2, 2);
				Find<Button>(form, "button1").PerformClick();
				VScrollBar bar = Find<VScrollBar>(form, "vScrollBar1");
				Assert.False(Find<CheckBox>(form, "checkBox1").Visible);
				Assert.True(bar.Visible);
				bar.Value = 20;
				// Bar values 20 and 30 give 4600 and 5400 ms in these tests, so each step between
				// them adds 80 ms.
				Assert.Equal(4600, Get<System.Windows.Forms.Timer>(form, "timer1").Interval);
				Call(form, "timer1_Tick");
				Assert.Equal("20", Saved()[8]);
				// Four timerTime ticks leave the bar up and the fifth hides it.
				for (int i = 0; i < 4; i++)
					Call(form, "timerTime_Tick");
				Assert.True(bar.Visible);
				Call(form, "timerTime_Tick");
				Assert.False(bar.Visible);
			}
			finally { End(form); }
		}

		[Fact]
		public void ClicksInTheAreaStepThroughTheOptionsAndTheyHideAfterFiveSeconds()
		{
			Form1 form = Start(null);
			try
			{
				Label label2 = Find<Label>(form, "label2");
				CheckBox checkBox1 = Find<CheckBox>(form, "checkBox1");
				Assert.True(label2.Visible);
				ClickAt(form, 2, 2);
				Assert.False(label2.Visible);
				Assert.True(checkBox1.Visible);
				ClickAt(form, 2, 2);
				Assert.False(checkBox1.Visible);
				ClickAt(form, 2, 2);
				Assert.True(checkBox1.Visible);
				Call(form, "timerTime_Tick");
				Assert.True(checkBox1.Visible);
				// Moving checkTime a second into the past makes the next tick treat the wait as
				// over without sleeping.
				Set(form, "checkTime", DateTime.Now.AddSeconds(-1));
				Call(form, "timerTime_Tick");
				Assert.False(checkBox1.Visible);
			}
			finally { End(form); }
		}

		[Fact]
		public void HintHidesAfterTenSecondsAndDontShowAgainIsKept()
		{
			Form1 form = Start(null);
			try
			{
				Label label2 = Find<Label>(form, "label2");
				CheckBox checkBox4 = Find<CheckBox>(form, "checkBox4");
				Assert.True(label2.Visible);
				Assert.True(checkBox4.Visible);
				Click(checkBox4);
				Call(form, "timerTime_Tick");
				Assert.True(label2.Visible);
				// checkTime2 is the hint's own deadline, separate from checkTime for the options.
				Set(form, "checkTime2", DateTime.Now.AddSeconds(-1));
				Call(form, "timerTime_Tick");
				Assert.False(label2.Visible);
				Assert.False(checkBox4.Visible);
				// The settings line is only rewritten by timer1_Tick here, so it is called before
				// index 3 is read.
				Call(form, "timer1_Tick");
				Assert.Equal("1", Saved()[3]);
			}
			finally { End(form); }

			// Start is skipped so the file saved above is read as it is; the hint and its box must
			// then stay hidden.
			form = new Form1();
			try
			{
				form.Show();
				Application.DoEvents();
				Assert.False(Find<Label>(form, "label2").Visible);
				Assert.False(Find<CheckBox>(form, "checkBox4").Visible);
			}
			finally { End(form); }
		}

		[Fact]
		public void SettingsFileGivesTheBoxesColourAndSpeed()
		{
			Form1 form = Start("1,0,1,1,1,40,0,255,30");
			try
			{
				Assert.True(Find<CheckBox>(form, "checkBox1").Checked);
				Assert.False(Find<CheckBox>(form, "checkBox2").Checked);
				Assert.True(Find<CheckBox>(form, "checkBox3").Checked);
				Assert.True(Find<CheckBox>(form, "checkBox5").Checked);
				Assert.Equal(new int[] { 40, 0, 255 }, Colour(form));
				Assert.Equal(30, Find<VScrollBar>(form, "vScrollBar1").Value);
				Assert.Equal(5400, Get<System.Windows.Forms.Timer>(form, "timer1").Interval);
			}
			finally { End(form); }
		}

		[Fact]
		public void NewMinuteStepsAtOnceAndShowsTheTime()
		{
			Form1 form = Start("0,0,1,1,0,0,255,200,50");
			try
			{
				SetColour(form, 0, 255, 100);
				// A minute of -1 never matches the clock, so the tick takes the new-minute path
				// and steps the colour at once.
				Set(form, "mmSaved", -1);
				// Reading the time before and after the tick lets the assertion pass when a minute
				// boundary falls between them.
				string before = DateTime.Now.ToString("HH mm");
				Call(form, "timerTime_Tick");
				string after = DateTime.Now.ToString("HH mm");
				Assert.Equal(new int[] { 0, 255, 108 }, Colour(form));
				string shown = Get<string>(form, "HH") + " " + Get<string>(form, "mm");
				Assert.True(shown == before || shown == after, shown);
				// Update runs any pending paint synchronously, and the stored minute is only
				// checked after it.
				form.Update();
				Assert.Equal(DateTime.Now.Minute, Get<int>(form, "mmSaved"));
			}
			finally { End(form); }
		}

		[Fact]
		public void ResetDeletesTheSettingsClosesAndStartsTheProgramAgain()
		{
			// The form's folder is pointed at one whose DigitalClockColors.exe only records that it
			// was started.
			string resetFolder = Path.Combine(folder, "reset");
			string started = Path.Combine(resetFolder, "started");
			Directory.CreateDirectory(resetFolder);
			File.Delete(started);
			File.WriteAllText(Path.Combine(resetFolder, "checkboxesstate.txt"), "0,0,1,1,0,0,255,200,50\n");
			string exe = Path.Combine(resetFolder, "DigitalClockColors.exe");
			// The shell script only creates the marker file, so its existence shows the form
			// launched the program in that folder.
			File.WriteAllText(exe, "#!/bin/sh\ntouch '" + started + "'\n");
			Process.Start("chmod", "+x '" + exe + "'").WaitForExit();

			Form1 form = Start("0,0,1,1,0,0,255,200,50");
			try
			{
				// Redirecting path keeps the settings deletion and the relaunch inside the reset
				// folder.
				Set(form, "path", resetFolder);
				ClickAt(form, 2, 2);
				Find<Button>(form, "button2").PerformClick();
				Assert.True(form.IsDisposed);
				Assert.False(File.Exists(Path.Combine(resetFolder, "checkboxesstate.txt")));
				// Polls for up to 5 s, 100 waits of 50 ms, since the started process runs on its
				// own.
				for (int i = 0; i < 100 && !File.Exists(started); i++)
					Thread.Sleep(50);
				Assert.True(File.Exists(started));
			}
			finally { End(form); }
		}

		[Fact]
		public void ClickOutsideTheAreaStopsAndShowsTheTaskBarAgain()
		{
			IntPtr display = XOpenDisplay(null);
			// XSync makes the server create and map the window before the form starts, so the form
			// can find it at load.
			IntPtr taskBar = XCreateSimpleWindow(display, XDefaultRootWindow(display), 0, 600, 480, 40, 0, UIntPtr.Zero, UIntPtr.Zero);
			XSetClassHint(display, taskBar, new string[] { "taskbar", "HHTaskBar" });
			XMapWindow(display, taskBar);
			XSync(display, false);
			Form1 form = Start("0,0,1,1,0,0,255,200,50");
			try
			{
				// Right after start the form has hidden the task bar window, and a click near the
				// bottom-right corner, outside the option area, closes the form and maps the
				// window again.
				Assert.False(Shown(display, taskBar));
				ClickAt(form, form.Width - 5, form.Height - 5);
				Assert.True(form.IsDisposed);
				Assert.True(Shown(display, taskBar));
			}
			finally
			{
				End(form);
				XCloseDisplay(display);
			}
		}
	}
}
