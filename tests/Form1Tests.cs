using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DigitalClockColors;
using Xunit;

// Every test shares the settings file beside the exe, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DigitalClockColors.Tests
{
	public class Form1Tests
	{
		private static readonly string folder = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
		private static readonly string settingsFile = Path.Combine(folder, "checkboxesstate.txt");

		// Shows a Form1 as Program.Main does: Load runs, then the first paint.
		private static Form1 Start(string settings)
		{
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
			typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		private static T Find<T>(Form1 form, string name) where T : Control
		{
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
			return File.ReadAllText(settingsFile).Trim().Split(',');
		}

		// A click on a control, which raises its Click as the pointer's would.
		private static void Click(Control control)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		// A click on the form itself at a client point: the pointer is moved there first, as
		// Form1_Click reads it.
		private static void ClickAt(Form1 form, int x, int y)
		{
			Cursor.Position = form.PointToScreen(new Point(x, y));
			Call(form, "Form1_Click");
		}

		[Fact]
		public void StartCoversTheScreenAndWritesTheDefaultSettings()
		{
			Form1 form = Start(null);
			try
			{
				for (int i = 0; i < 20 && form.Bounds != Screen.PrimaryScreen.Bounds; i++)
				{
					Thread.Sleep(50);
					Application.DoEvents();
				}
				Assert.Equal(Screen.PrimaryScreen.Bounds, form.Bounds);
				string[] saved = Saved();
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
	}
}
