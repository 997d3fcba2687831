using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ElveRo.PG5
{
	public delegate void VoidFunction();

	// Modeless progress window. Made with an owner it shows itself at once over the owner; made without one
	// it waits for Show().
	public class ProgressForm : Form
	{
		readonly Label label = new Label();
		readonly ProgressBar bar = new ProgressBar();
		readonly Button cancel = new Button();
		bool bCancelled;

		public event VoidFunction CancelPressed;

		public ProgressForm()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(360, 105);
			label.SetBounds(12, 12, 336, 20);
			bar.SetBounds(12, 38, 336, 20);
			cancel.SetBounds(273, 70, 75, 25);
			cancel.Text = "Cancel";
			cancel.Click += OnCancel;
			Controls.AddRange(new Control[] { label, bar, cancel });
		}

		public ProgressForm(Form owner) : this()
		{
			Owner = owner;
			StartPosition = FormStartPosition.Manual;
			Location = new Point(owner.Left + (owner.Width - Width) / 2, owner.Top + (owner.Height - Height) / 2);
			Show();
			Update();
		}

		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		public int Maximum
		{
			get { return bar.Maximum; }
			set { bar.Maximum = value; }
		}

		public string Text2
		{
			get { return label.Text; }
			set
			{
				label.Text = value;
				label.Refresh();
			}
		}

		public bool EnableCancel
		{
			get { return cancel.Visible; }
			set { cancel.Visible = value; }
		}

		public bool EnableProgress
		{
			get { return bar.Visible; }
			set { bar.Visible = value; }
		}

		// Shows step i and lets the window answer; false once the user has pressed Cancel.
		public bool DoProgress(int i)
		{
			SetValue(i);
			Application.DoEvents();
			return !bCancelled;
		}

		public void UpdateProgress(int percent, string text, object tag)
		{
			SetValue(percent);
			if (text != null)
				Text2 = text;
		}

		void SetValue(int i)
		{
			bar.Value = Math.Max(bar.Minimum, Math.Min(i, bar.Maximum));
		}

		// Keeps the window, and its last text, on screen for ms milliseconds.
		public void Wait(int ms)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		void OnCancel(object sender, EventArgs e)
		{
			bCancelled = true;
			if (CancelPressed != null)
				CancelPressed();
		}
	}
}
