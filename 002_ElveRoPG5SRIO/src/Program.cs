using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ElveRo.PG5.SRIO
{
	static class Program
	{
		public static string sMasterPath;
		public static string sProjectPath;
		public static Network Network;
		public static MainForm MainForm;
		public static PG5Messaging PG5Messaging;

		public static string sAppName = "SRio52";
		public static uint AppID = 0x5352494F;	// magic id designating communication between SPM and S-RIO
		public static int ReturnValue = 0;


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// global handler for any unhandled exceptions
			try
			{
				Network = new Network();

				// the main form processes args and :
				// - finds the network to edit
				// - loads it if necessary
				// - processes commands on say the command line
				// - validates
				MainForm = new MainForm(args);

				// Created after MainForm has processed the arguments, and even if MainForm
				// disposed itself. Its title is what EnumSRIO compares other windows' titles
				// against.
				PG5Messaging = new PG5Messaging(MainForm, "Lanverex52:RioConfiguratorWnd");

				if (!MainForm.IsDisposed)
				{
					// run the main form
					Application.Run(MainForm);
				}
			}
			catch (Exception exc)
			{
				// Releases any SPM lock before the dialog, so the project is not left locked while
				// the message waits.
				if (MainForm != null)
					MainForm.UnlockSPM();

				string s = string.Format("Unhandled Exception:\n{0}", exc.Message);
				s += "\n\nPlease report this internal error to ElveRo Controls Technical Support, supplying the reference text above.";
				MessageBox.Show(s, "S-RIO Internal Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			// ReturnValue is the process exit code, also after a caught exception.
			return ReturnValue;
		}

		// internal error reporting
		public static void Bug()
		{
			Bug(null);
		}
		public static void Bug(string sMsg)
		{
			if (MainForm != null)
				MainForm.UnlockSPM();

			StackTrace trace = new StackTrace(true);
			// Frame 0 is this method and frame 1 its caller. When entered through Bug(), frame 2
			// is the code that called Bug().
			StackFrame frame = trace.GetFrame(2);

			// concatenate optional message text with mandatory extra
			if (string.IsNullOrEmpty(sMsg))
				sMsg = "";
			else
				sMsg += "\n\n";

			string sFile = Path.GetFileNameWithoutExtension(frame.GetFileName());
			sMsg += string.Format("Reference: {0} ({1}): {2}", sFile, frame.GetFileLineNumber(), frame.GetMethod().Name);
			sMsg += "\n\nPlease report this internal error to ElveRo Controls Technical Support, supplying the reference text above.";

			// popup a dialog box
			if (MainForm == null || MainForm.IsDisposed)
				System.Windows.Forms.MessageBox.Show(null, sMsg, "S-RIO Internal Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else
			{
				// make sure the user can see it - we might be way back in the task list !!!
				MainForm.BringToFront();
				System.Windows.Forms.MessageBox.Show(MainForm, sMsg, "S-RIO Internal Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
