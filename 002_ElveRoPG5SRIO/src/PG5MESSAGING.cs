using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Helper class for PG5 message handling
	/// </summary>
	public class PG5Messaging : Form
	{
		#region Constants Section

		protected const int sbMaxLen = 1024;
		public const string SPGLIB52DLL = "Spglib52.dll";

		private const int WM_COPYDATA = 0x4A;

		#endregion

		#region Delegate Declarations

		public delegate bool EnumWindowsDelegate(IntPtr hWnd, IntPtr lParam);

		#endregion

		#region Structure Definitions

		private struct COPYDATASTRUCT
		{
			public int dwData;
			public int cbData;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpData;
		} 
	
        /// <summary>
        /// Carries the copy-data block and target window to the pool thread.
        /// </summary>
        private class ThreadMessageData
        {
            public COPYDATASTRUCT CopyData;
            public IntPtr hSpmWnd;
        } 

		#endregion

		#region Data

		protected static string sWindowName;
		protected MainForm mainForm;

		/// <summary>
		/// These ids are registered once per process at type initialization. The others are
		/// registered per instance in the constructor.
		/// </summary>
		protected static uint msgGetDevicePath = PG5Messaging.RegisterWindowMessage("Lanverex52.GetDevicePath");
		protected static uint msgIsDeviceWnd = PG5Messaging.RegisterWindowMessage("Lanverex52.IsDeviceWnd");
		protected static uint msgIsFileEdited = PG5Messaging.RegisterWindowMessage("Lanverex52.IsFileEdited");
		protected static uint msgGetWindowHandle = PG5Messaging.RegisterWindowMessage("Lanverex52.GetWindowHandle");
		protected static uint msgCommandLine = PG5Messaging.RegisterWindowMessage("Lanverex52.CommandLine");

		protected uint msgAnyChangedFiles;
		protected uint msgSaveIfModified;
		protected uint msgNotifyFileSaved;
		protected uint msgRenameSymbols;
		protected uint msgAckMsg;
		protected static uint msgShutdown = PG5Messaging.RegisterWindowMessage("Lanverex52.Shutdown");

		protected StringBuilder sb;
		protected IntPtr hSpmWnd;
		protected uint msgGetProjectPath;

		private static StringBuilder m_sb;
		private static IntPtr m_hWndSRIO;
		private static ushort m_atomPath;
		private static bool bSending;
		private static bool bDone;
		private static uint result;

		private System.ComponentModel.IContainer components = null;

        #endregion

		#region External Imports

		[DllImport("user32.dll", EntryPoint="GetWindowText")]
		public static extern int GetWindowText(IntPtr hWnd, [Out] StringBuilder lpString, int nMaxCount);

		[DllImport("user32.dll", EntryPoint="FindWindow")]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll", EntryPoint="SendMessage")]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint uiMsg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "PostMessage")]
		public static extern IntPtr PostMessage(IntPtr hWnd, uint uiMsg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint="RegisterWindowMessage")]
		public static extern uint RegisterWindowMessage(string sMessage);

		[DllImport("user32.dll", EntryPoint="ReplyMessage")]
		public static extern bool ReplyMessage(IntPtr lResult);
	
		[DllImport("user32.dll", EntryPoint="InSendMessage")]
		public static extern bool InSendMessage();

		[DllImport("user32.dll", EntryPoint="EnumWindows")]		
		public static extern bool EnumWindows(EnumWindowsDelegate lpEnumFunc, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "ShowWindow")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("kernel32.dll", EntryPoint="GlobalGetAtomName")]
		public static extern uint GlobalGetAtomName(ushort nAtom, [Out] StringBuilder lpBuffer, int nSize);

		[DllImport("kernel32.dll", EntryPoint="GlobalAddAtom")]
		public static extern ushort GlobalAddAtom(string lpString);

		[DllImport("kernel32.dll", EntryPoint="GlobalDeleteAtom")]
		public static extern ushort GlobalDeleteAtom(ushort nAtom);

		[DllImport("kernel32.dll", EntryPoint="GlobalFindAtom")]
		public static extern ushort GlobalFindAtom(string lpString);

		[DllImport("user32.dll", EntryPoint="IsWindow")]
		public static extern bool IsWindow(IntPtr hWnd);
	
		[DllImport(PG5Messaging.SPGLIB52DLL, CharSet=CharSet.Ansi)]
		public static extern ushort GlobalAddMolecule(string pszName);

		[DllImport(PG5Messaging.SPGLIB52DLL, CharSet=CharSet.Ansi)]
		public static extern int GlobalGetMoleculeName(ushort molecule, [Out] StringBuilder pszString, int maxLen);

		[DllImport(PG5Messaging.SPGLIB52DLL, CharSet=CharSet.Ansi)]
		public static extern void GlobalDeleteMolecule(ushort molecule);

		[DllImport("user32.dll", EntryPoint="SendMessage")]
		private static extern uint sendWmCopyDataMsg(IntPtr hWnd, int msg, int hwndFrom, ref COPYDATASTRUCT cd);
		#endregion
	
		#region Public Methods

		public uint MsgShutdown
		{
			get
			{
				return msgShutdown;
			}
		}

		public PG5Messaging(MainForm mainForm, string sMessageWindowName)
		{
			InitializeComponent();
	
			PG5Messaging.sWindowName = sMessageWindowName;
			this.Text = sMessageWindowName;
			this.mainForm = mainForm;

			msgAnyChangedFiles = PG5Messaging.RegisterWindowMessage("Lanverex52.AnyChangedFiles");
			msgSaveIfModified = PG5Messaging.RegisterWindowMessage("Lanverex52.SaveIfModified");
			msgAckMsg = PG5Messaging.RegisterWindowMessage("Lanverex52.MsgAck");
			msgNotifyFileSaved = PG5Messaging.RegisterWindowMessage("Lanverex52.NotifyFileSaved");
			msgRenameSymbols = PG5Messaging.RegisterWindowMessage("Lanverex52.RenameSymbols");

			sb = new StringBuilder(sbMaxLen);

			// find the PG5 application directory
			string sPath = LanverexLib.GetLanverexPG5ApplicationDirectory();
			if (!string.IsNullOrEmpty(sPath) && System.IO.Directory.Exists(sPath))
			{
				// yes, add it to the PATH temporarily (only visible to the current process and it's children)
				// the new path has to be in front, in case the application has its own instance of Spglib52.dll
				string sPathVar = string.Format("{0};{1}", sPath, System.Environment.GetEnvironmentVariable("PATH"));
				System.Environment.SetEnvironmentVariable("PATH", sPathVar);
			}

			// make invisible to start with
			this.Show();
			// Show creates the window handle, so the window can receive messages; it is then
			// hidden straight away.
			this.Visible = false;
		}

		protected override void WndProc(ref Message m)
		{
			// the Symbol Manager has had some symbols renamed, and is informing us in case we
			// are open elsewhere.
			if (m.Msg == this.msgRenameSymbols)
			{
				sb.Length = 0;
				// The WParam atom holds the new name and the LParam atom the old one. Both are
				// read into a 260-character buffer and are not deleted here.
				PG5Messaging.GlobalGetAtomName((ushort)m.WParam, sb, 260);
				string sNewName = sb.ToString();

				sb.Length = 0;
				PG5Messaging.GlobalGetAtomName((ushort)m.LParam, sb, 260);
				string sOldName = sb.ToString();

				mainForm.RenameSymbol(sOldName, sNewName);
			}
			// a file was saved: a molecule holds the file path, an atom the device path
			else if (m.Msg == msgNotifyFileSaved)
			{
				sb.Length = 0;
				PG5Messaging.GlobalGetMoleculeName((ushort)m.WParam, sb, sbMaxLen);
				string sFilePath = sb.ToString();
				sb.Length = 0;
				PG5Messaging.GlobalGetAtomName((ushort)m.LParam, sb, 260);
				mainForm.OnSPMNotifyFileSaved(sb.ToString(), sFilePath);
				m.Result = (IntPtr)1;
			}
			// some other application asking for our main window handle
			else if (m.Msg == msgGetWindowHandle)
			{
				// return the handle, if the form is available
				m.Result = (mainForm == null || mainForm.IsDisposed) ? IntPtr.Zero : mainForm.Handle;
			}
			// other applications or S-RIO via messaging is asking us to do something for it
			else if (m.Msg == msgCommandLine)
			{
				this.Enabled = false;
				// This value is returned unless the command line is both accepted and executed,
				// which changes it to 0x3030. The window is disabled while the command runs.
				m.Result = (IntPtr)0x3031;

				if (m.WParam != IntPtr.Zero)
				{
					sb.Length = 0;
					PG5Messaging.GlobalGetMoleculeName((ushort)m.WParam, sb, sbMaxLen);
					// The sender hands ownership of the molecule over with this message, so it is
					// freed here right after reading.
					PG5Messaging.GlobalDeleteMolecule((ushort)m.WParam);
					string[] args = null;

					string sCmdLine = sb.ToString();
					// Text containing newlines is taken as one argument per line, with spaces
					// kept. Otherwise it is split like a command line, honouring quotes.
					if (sCmdLine.Contains("\n"))
						args = sCmdLine.Split(new char[] { '\n' });
					else
						args = SplitCommandLine(sCmdLine);

					if (mainForm.ProcessCommandLine(args))
					{
						mainForm.ExecuteCommandLine();
						m.Result = (IntPtr)0x3030;
					}
				}

				this.Enabled = true;
			}
			// some other application is searching for S-RIO
			else if (m.Msg == msgIsDeviceWnd)
			{
				m.Result = IntPtr.Zero;

				// The LParam will have an atom holding the path and file name we are 
				// expecting to see. If it is the one we are editing then return "ok"
				if (m.LParam != IntPtr.Zero)
				{
					sb.Length = 0;
					// The result is a culture-sensitive, case-sensitive comparison, so 0 means the
					// path equals the master path.
					PG5Messaging.GlobalGetAtomName((ushort)m.LParam, sb, 260);
					// tell the caller if this is the correct window
					if (!string.IsNullOrEmpty(Program.sMasterPath))
						m.Result = (IntPtr)string.Compare(sb.ToString(), Program.sMasterPath);
				}
			}
			// some other application is asking for the full path to the network file 
			// we are editing.
			else if (m.Msg == msgGetDevicePath)
			{
				if (string.IsNullOrEmpty(Program.sMasterPath))
					m.Result = IntPtr.Zero;
				else
				{
					ushort nAtom = PG5Messaging.GlobalAddAtom(Program.sMasterPath);
					// The atom is returned as the result and is not deleted here, so freeing it
					// falls to the caller.
					m.Result = (IntPtr)(int)nAtom;
				}
			}
			// SPM wants us to save pending changes (does not care if there are any or not) 
			else if (m.Msg == msgSaveIfModified)
			{
                // ReplyMessage releases SPM's blocked SendMessage at once, so SPM does not wait
                // while DoSave runs. The real outcome follows later as msgAckMsg, posted to the
                // window handle SPM passed in WParam.
                PG5Messaging.ReplyMessage((IntPtr)1);

				// This stays 1 when nothing needed saving, the file was never read, or the save
				// succeeded. It becomes 0 only when a save was attempted and DoSave returned
				// false.
				int nModified = 1;
				if (Program.Network.IsModified && Program.Network.bFileRead &&
					false == Program.MainForm.DoSave(true))
				{
					nModified = 0;
				}

				// The ack carries this window's handle as WParam and the save outcome (1 or 0) as
				// LParam.
				PG5Messaging.PostMessage((IntPtr)m.WParam, msgAckMsg, this.Handle, (IntPtr)nModified);
			}
			// some other application is asking if we are modified (this should only be SPM)
			else if (m.Msg == msgAnyChangedFiles)
			{
				// A global symbol rename is checked first, so 3 wins over a plain modification
				// (1). 0 means unchanged.
				if (Program.Network.GlobalSymbolRenamed())
					m.Result = (IntPtr)3;
				else if (Program.Network.IsModified)
					m.Result = (IntPtr)1;
				else
					m.Result = (IntPtr)0;
			}
			// some other application is asking if we are editing a particular file
			else if (m.Msg == msgIsFileEdited)
			{
				m.Result = IntPtr.Zero;

				if (!string.IsNullOrEmpty(Program.sMasterPath) && !string.IsNullOrEmpty(Network.RioFileName))
				{
					sb.Length = 0;
					PG5Messaging.GlobalGetAtomName((ushort)m.LParam, sb, 260);

					// The edited file sits beside the master file. For example, master C:\P\dev.x
					// with RioFileName net.rio gives C:\P\net.rio, compared ignoring case. The
					// result is 1 for the file unmodified, 2 for modified, 3 for renamed global
					// symbols, and 0 for another file.
					string sFilePath = System.IO.Path.Combine(
											System.IO.Path.GetDirectoryName(Program.sMasterPath), 
											Network.RioFileName);

					// SPM checks this every time it is in focus - no modifications
					if (0 == string.Compare(sb.ToString(), sFilePath, StringComparison.OrdinalIgnoreCase))
					{
						// tell the caller this is the correct file
						if (Program.Network.GlobalSymbolRenamed())
							m.Result = (IntPtr)3;
						else if (Program.Network.IsModified)
							m.Result = (IntPtr)2;
						else
							m.Result = (IntPtr)1;
					}
				}
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		/// <summary>
		/// Splits on whitespace outside double quotes and removes every quote from each token. For
		/// example, a "b c" d gives a, b c, d, and x"y z" gives xy z. Empty or all-blank input
		/// gives an empty array.
		/// </summary>
		public static string[] SplitCommandLine(string sCommandLine)
		{
			ArrayList list = new ArrayList();
			string s;

			bool bNoSplit = false;
			int start = -1;
			int i = 0;
			for (i = 0; i < sCommandLine.Length; i++)
			{
				char c = sCommandLine[i];
				if (char.IsWhiteSpace(c))
				{
					if (bNoSplit == false && start >= 0)
					{
						s = sCommandLine.Substring(start, i - start);
						s = s.Replace("\"", "");
						list.Add(s);
						start = -1;
					}
				}
				else
				{
					if (start < 0)
						start = i;
					// Each quote toggles whether whitespace ends the token. An unbalanced quote
					// keeps the rest of the line in one token.
					if (c == '"')
						bNoSplit = !bNoSplit;
				}
			}

			// The last token has no trailing whitespace to end it, so it is flushed here.
			if (start >= 0)
			{
				s = sCommandLine.Substring(start, i - start);
				s = s.Replace("\"", "");
				list.Add(s);
			}

			return (string[])list.ToArray(typeof(string));
		}
	
		// find the window belonging to the current SPM instance and remember its handle
		public bool FindSPMWindow(string sProjectPath)
		{
			// Cleared first, so a failed search leaves no stale handle behind.
			hSpmWnd = IntPtr.Zero;
			IntPtr h = FindWindow("Lanverex52:SpmWClass", null);

			if (h == IntPtr.Zero)
				return false;

			// Registered lazily on the first search. The same name gives the same message id in
			// every process.
			if (msgGetProjectPath == 0)
				msgGetProjectPath = RegisterWindowMessage("Lanverex52.GetProjectPath");

			// SPM answers with an atom holding its project path, or 0. The atom is deleted here
			// once it has been read.
			ushort nAtom = (ushort)SendMessage(h, msgGetProjectPath, IntPtr.Zero, IntPtr.Zero);
			if (nAtom == 0)
				return false;

			uint l = GlobalGetAtomName(nAtom, sb, sbMaxLen);
			GlobalDeleteAtom(nAtom);

			if (l == 0)
				return false;

			string sPath = sb.ToString();

			// Only an SPM whose project path matches, ignoring case, is remembered.
			if (0 != string.Compare(sPath, sProjectPath, StringComparison.OrdinalIgnoreCase))
				return false;

			hSpmWnd = h;
			return true;
		}

		// find the device configurator window, if it is editing a particular file
        public IntPtr FindDeviceConguratorWindow(string sPath)
        {
			// get the device configurator window handle
			IntPtr h = FindWindow(null, "Lanverex52:SDevConfWnd");
			// With no path given, any configurator window found is returned, or zero if there is
			// none.
			if (string.IsNullOrEmpty(sPath) || h == IntPtr.Zero)
				return h;

			// find out if this is the device we are editing
			ushort nAtom = GlobalAddAtom(sPath);
			int n = (int)SendMessage(h, msgIsFileEdited, IntPtr.Zero, (IntPtr)nAtom);
			GlobalDeleteAtom(nAtom);

			// Only 1 (matching, unmodified) and 2 (matching, modified) count as editing the file.
			// 3 does not.
			if (n == 1 || n == 2)
				return h;

			return IntPtr.Zero;
        }

		// find the window belonging to an S-RIO instance editing a particular file
        public IntPtr FindSRIOWindow(string sPath)
        {
			// EnumSRIO is a static callback, so the search state passes through static fields.
			if (m_sb == null)
				m_sb = new StringBuilder(32);

			// global for the callback function
			m_hWndSRIO = IntPtr.Zero;
			m_atomPath = GlobalAddAtom(sPath);

			// Enumerate the windows until we find one that is editing this network
			EnumWindows(new EnumWindowsDelegate(EnumSRIO), IntPtr.Zero);

			GlobalDeleteAtom(m_atomPath);
			return m_hWndSRIO;
		}

		private static bool EnumSRIO(IntPtr hWnd, IntPtr lParam)
		{
			m_sb.Length = 0;
			// Titles are read up to 29 characters, which are compared case-sensitively with
			// sWindowName.
			PG5Messaging.GetWindowText(hWnd, m_sb, 30);

			// find out if this is the a device window
			if (0 == string.Compare(sWindowName, m_sb.ToString(), false))
			{
				// find out if this is the device we are editing
				int n = (int)SendMessage(hWnd, msgIsFileEdited, IntPtr.Zero, (IntPtr)m_atomPath);
				// Any non-zero answer counts as a match. Returning false stops EnumWindows. The
				// handle kept is the instance's main form, which is zero if that form is gone.
				if (n != 0)		/* file paths match */
				{
					// stop the search as soon as we find a conveniently matching window
					m_hWndSRIO = SendMessage(hWnd, msgGetWindowHandle, IntPtr.Zero, IntPtr.Zero);
					return false;
				}
			}

			return true;
		}

		public uint SendWmCopyDataMessage(IntPtr hWnd, string sMsg)
		{
			COPYDATASTRUCT cd = new COPYDATASTRUCT();
			// This is the same id as Program.AppID.
			cd.dwData = 0x5352494F;
			cd.cbData = sMsg.Length;
			cd.lpData = sMsg;

			return SendWmCopyDataMsg(hWnd, WM_COPYDATA, 0, ref cd);
		}

		private uint SendWmCopyDataMsg(IntPtr hWnd, int msg, int hwndFrom, ref COPYDATASTRUCT cd)
		{
			// Only one send may be pending at a time. A second caller gets 0, which every caller
			// treats as a refused or failed request.
			if (bSending)
				return 0;
			bSending = true;

			ThreadMessageData arg = new ThreadMessageData();
			arg.CopyData = cd;
			arg.hSpmWnd = hWnd;

			bDone = false;
			// The send runs on a pool thread while this thread keeps pumping messages. Messages
			// that arrive during a blocking WM_COPYDATA send are still handled here.
			ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProc), arg);

			// DoEvents can re-enter this class. A nested send meets bSending set and returns 0
			// without sending.
			while (!bDone)
			{
				Application.DoEvents();
				Thread.Sleep(0);
			}

			bSending = false;
			return result;
		}

		private static void ThreadProc(Object oData)
		{
            ThreadMessageData data = (ThreadMessageData)oData;
			result = sendWmCopyDataMsg(data.hSpmWnd, WM_COPYDATA, 0, ref data.CopyData);
			// bDone must be set after result, because the waiting loop reads result as soon as
			// bDone turns true.
			bDone = true;
		}

		public uint SendMessageToSPM(uint appID, string sMessage)
		{
			// SPM is searched for again only when the cached handle no longer names a window.
			if (!PG5Messaging.IsWindow(hSpmWnd) && !FindSPMWindow(Program.sProjectPath))
				return 0;

			COPYDATASTRUCT cd = new COPYDATASTRUCT();
			cd.dwData = (int)appID;
			cd.cbData = sMessage.Length;
			cd.lpData = sMessage;

			return SendWmCopyDataMsg(hSpmWnd, WM_COPYDATA, 0, ref cd);
		}

        /// <summary>
        /// Repeats the Lock request for up to 10 seconds and stops early if the SPM window
        /// disappears. A send refused because another one is pending counts as a failed attempt.
        /// </summary>
        public bool LockSPM()
        {
            Stopwatch watch = new Stopwatch();

			watch.Start();

			// try to lock the project for a while
			do
			{
				// no spm window - nothing to lock
				if (!PG5Messaging.IsWindow(hSpmWnd))
					return false;


				// an accepted response means that SPM has locked us
				if (1 == this.SendWmCopyDataMessage(hSpmWnd, "Lock"))
					return true;

			} while (watch.ElapsedMilliseconds <= 10000);

            return false;
        }

        public bool UnlockSPM()
        {
			// This is true only when SPM answers 1. It is false while another send is pending.
			return (1 == this.SendWmCopyDataMessage(hSpmWnd, "Unlock"));
		}

        public bool SPMNotifyFileSaved(string sDevicePath, string sFilePath)
        {
			// find SPM if we haven't got it yet
			if (!PG5Messaging.IsWindow(hSpmWnd))
            {
                if (string.IsNullOrEmpty(Program.sProjectPath))
                    return false;
                if (!this.FindSPMWindow(Program.sProjectPath))
                    return false;
            }

			// send the address of the file to SPM
			ushort file = PG5Messaging.GlobalAddMolecule(sFilePath);

			// and the device path
			ushort device = PG5Messaging.GlobalAddAtom(sDevicePath);

			// .. and pass the message on
			IntPtr result = PG5Messaging.SendMessage(this.hSpmWnd, this.msgNotifyFileSaved, (IntPtr)file, (IntPtr)device);
			// Any non-zero reply from SPM counts as success.
			return result != IntPtr.Zero;
        }

		public static bool SPMIsBuilding()
		{
			// SPM signals a running build through the existence of this global atom.
			return (0 == PG5Messaging.GlobalFindAtom("Lanverex52.BuildInProgress")) ? false : true;
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(20, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(229, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Hidden window to receive messages from SPM";
			// 
			// PG5Messaging
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(303, 76);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PG5Messaging";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Lanverex52:RioConfiguratorWnd";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
