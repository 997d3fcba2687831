/*
 * Static helpers that parse typed addresses, build numbered station and symbol names, and convert
 * dotted IPv4 text to and from a packed 32-bit value. They also provide a natural-order string
 * comparison and read device settings from the INI-style .5hw file next to a device path through
 * the Win32 profile API. Most profile readers and name builders share the single static
 * StringBuilder m_sb and clear it with Length = 0 before use. A value read into it must therefore
 * be turned into a string before the next such helper runs. Other helpers start companion
 * executables from the application directory and pass symbols to the watch window as global atoms
 * through SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ElveRo.PG5.Build;

namespace ElveRo.PG5.SRIO
{
    /// <summary>
    /// Holds only static members, and the Win32 imports are public, so AddSymbolsToWatchWindow
    /// calls FindWindow, GlobalAddAtom and SendMessage through this class.
    /// </summary>
    public static class Utils
    {
        #region DLL Import stuff

        /// <summary>
        /// Capacity of m_sb and the nSize passed by the profile-string wrapper; the device-file
        /// readers below pass smaller limits of 40 or 100 instead.
        /// </summary>
        private const int m_sbSize = 2048;
		/// <summary>
		/// Shared scratch buffer for the Win32 string calls and the name builders; each user clears
		/// it first, so its contents last only until the next user.
		/// </summary>
		private static StringBuilder m_sb = new StringBuilder(m_sbSize);


		// kernel32 calls

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        public static extern Int64 WritePrivateProfileString(
            string sSection,
            string sKey,
            string sValue,
            string sFilePath);


        /// <summary>
        /// Copies the value of sKey in sSection into sReturnedString, cut to fit nSize, or copies
        /// sDefault when the key or file is missing; the wrappers read the result from the
        /// StringBuilder, not from the return value.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto)]
        public static extern Int64 GetPrivateProfileString(
            string sSection,
            string sKey,
            string sDefault,
            [Out] StringBuilder sReturnedString,
            uint nSize,
            string sFilePath);

		// in SaiaConf52.dll

		[DllImport("SaiaConf52", CharSet = CharSet.Ansi)]
		public static extern string PcdGetPcdTypeString(
			int PcdType);

		// SendMessage stuff
        const int WM_USER = 0x0400;
        /// <summary>
        /// Private message number sent to the watch window by AddSymbolsToWatchWindow, with wParam
        /// and lParam each carrying a global atom.
        /// </summary>
        const uint WM_ADDSYMBOL = WM_USER + 0x1005;

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// A global atom lets another process look up a string from a 16-bit number, which is how
        /// strings fit into the message parameters.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern UInt16 GlobalAddAtom(string lpString);

        [DllImport("kernel32.dll")]
        public static extern UInt16 GlobalDeleteAtom(UInt16 nAtom);

        [DllImport("kernel32.dll")]
        public static extern UInt16 GlobalFindAtom(string lpString);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint uiMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr PostMessage(IntPtr hWnd, uint uiMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool AllowSetForegroundWindow(uint dwProcessId);

        #endregion

        ////////////////////////////////////

        public static bool GetTypeAndAddress(string sTypeAdds, out DataType Type, out int Address)
        {
            // Parses text such as "R 100" into a type and address: the first char picks Flag,
            // Register, Input or Output, the second must be a space, and the rest must be a
            // decimal number. Both outputs are reset first, so every false return leaves the
            // default type and address 0.
            Type = default(DataType);
            Address = 0;
            if (String.IsNullOrEmpty(sTypeAdds) || sTypeAdds.Length < 3)
            {
                return false;
            }

            switch(sTypeAdds[0])
            {
                case 'F':
                    Type = DataType.Flag;
                    break;

                case 'R':
                    Type = DataType.Register;
                    break;

                case 'I':
                    Type = DataType.Input;
                    break;

                case 'O':
                    Type = DataType.Output;
                    break;

                default:
                    return false;
            }

            // Requiring a digit at index 2 rejects a sign or extra blank before the number, such
            // as "F -5" or "F  5", which int.TryParse would otherwise accept.
            if (sTypeAdds[1] != ' ' || !Char.IsDigit(sTypeAdds[2]))
            {
                return false;
            }

            // Trailing chars such as "R 12x" fail here, and so does a number too large for int.
            return int.TryParse(sTypeAdds.Substring(2), out Address);
        }

        public static string CreateStationName(string sMask, int nIndex)
        {
            // Appends nIndex to sMask with at least two digits. If sMask already ends in digits,
            // up to six of them are removed and added to nIndex as a starting offset. For example,
            // "Station10" with nIndex 3 gives "Station13", and "Node" with 3 gives "Node03".
            int endMask = sMask.Length;

            // find last non-digit char.

            for (; endMask > 0; endMask--)
            {
                char c = sMask[endMask-1];

                if (!Char.IsDigit(c))
                {
                    break;
                }
            }

            // check if the mask ended with a number.

            if (endMask != sMask.Length)
            {
                // only last 6 digit are valid.

                if (sMask.Length - endMask > 6)
                {
                    // Digits before the last six stay in the mask: "A1234567" keeps "A1" as the
                    // mask and counts on from 234567.
                    endMask = sMask.Length - 6;
                }

                // get the starting number for the counter.

                string sStartIndex = sMask.Substring(endMask);

                int nStartIndex;

                // If the digits cannot be parsed, as with non-ASCII digits that Char.IsDigit
                // accepts, the mask is kept whole and nIndex is appended unchanged.
                if (int.TryParse(sStartIndex, out nStartIndex))
                {
                    nIndex += nStartIndex;
                    sMask = sMask.Substring(0, endMask);
                }
            }

            // d2 pads to two digits but never truncates, so index 123 is written in full.
            return string.Format("{0}{1:d2}", sMask, nIndex);
        }

		public static string GetSymbolFromName(string sName)
		{
			// Null or empty names return an empty string without calling Sasm52; otherwise the
			// result is read back from the shared buffer that the call fills.
			if (string.IsNullOrEmpty(sName))
			{
				return string.Empty;
			}

            m_sb.Length = 0;
            Sasm52.PcdGetSymbolFromFileName(sName, m_sb);
            return m_sb.ToString();
		}

		public static string GetNextIPAddress(string sLastAdds)
		{
			// convert to integer.

			uint uiLastAdds;
			StrToIPAdds(sLastAdds, out uiLastAdds);

			if ((uiLastAdds & 0xFF) >= 254)
			{
				uiLastAdds &= ~(uint)0xFF;
			}

			return IPAddsToStr(++uiLastAdds);
		}

		public static bool StrToIPAdds(string sAdds, out uint ipAdds)
		{
			ipAdds = 0;

			if (string.IsNullOrEmpty(sAdds))
			{
				return false;
			}

			// Exactly four dot-separated parts are required, so "10.0.0" fails, and so does
			// "10.0.0.1." because it splits into five parts.
			string[] elements = sAdds.Split('.');

			if (elements.Length != 4)
			{
				return false;
			}

			uint i1;
			uint i2;
			uint i3;
			uint i4;

			// uint.TryParse rejects empty parts and negatives like "-1". It accepts surrounding
			// whitespace and leading zeros, so " 010" reads as 10.
			if (!uint.TryParse(elements[0], out i1) ||
				!uint.TryParse(elements[1], out i2) ||
				!uint.TryParse(elements[2], out i3) ||
				!uint.TryParse(elements[3], out i4))
			{
				return false;
			}

			if (i1 > 255 || i2 > 255 || i3 > 255 || i4 > 255)
			{
				return false;
			}

			ipAdds = (i1 << 24) + (i2 << 16) + (i3 << 8) + (i4);
			return true;
		}

		public static string IPAddsToStr(uint ipAdds)
		{
			string sText = string.Format("{0}.{1}.{2}.{3}", new object[]{ 
				(ipAdds >> 24) & 0xFF,
				(ipAdds >> 16) & 0xFF,
				(ipAdds >> 8 ) & 0xFF,
				(ipAdds      ) & 0xFF });

			return sText;
		}

		public static string NormalizeIPAdds(string sIPAdds)
		{
			uint iIPAdds;

			if (!StrToIPAdds(sIPAdds, out iIPAdds))
			{
				return "";
			}

			return IPAddsToStr(iIPAdds);
		}
        /// <summary>
        /// Performs a case insensative sorting of two strings.
        /// </summary>
        public static int OrdinalCompare(string sa, string sb)
        {
            // Natural-order comparison: runs of digits are compared by their numeric value, so
            // "Item9" sorts before "Item10", and other chars are compared without case, with '_'
            // treated as a space. Only the sign of the result matters; its size is a char or
            // number difference.
            int ret = 0;

            int ia = 0;
            int ib = 0;

            while (true)
            {
                // Once either string is used up, the one with more chars in total sorts later, so
                // "A10" against "A010" compares lengths 3 and 4 and returns -1.
                if (ia >= sa.Length || ib >= sb.Length)
                {
                    return sa.Length - sb.Length;
                }

                char ca = sa[ia];
                char cb = sb[ib];

                // handle case when comparing numbers.

                if (char.IsDigit(ca) && char.IsDigit(cb))
                {
                    int ca1 = 0;

                    while (true)
                    {
                        // Reads the digit run into a number and stops once it reaches 0xFFFFFFF;
                        // any digits after that point are read as a new number on the next pass.
                        ca1 = ca1*10 + (ca - '0');
                        
                        if (++ia >= sa.Length)
                        {
                            break;
                        }

                        ca = sa[ia];

                        if (!char.IsDigit(ca))
                        {
                            break;
                        }

                        if (ca1 >= 0xFFFFFFF)
                        {
                            break;
                        }
                    }

                    int cb1 = 0;

                    while (true)
                    {
                        cb1 = cb1*10 + (cb - '0');
                        
                        if (++ib >= sb.Length)
                        {
                            break;
                        }

                        cb = sb[ib];

                        if (!char.IsDigit(cb))
                        {
                            break;
                        }

                        if (cb1 >= 0xFFFFFFF)
                        {
                            break;
                        }
                    }

                    // Equal values written differently, such as "07" and "7", do not end the
                    // comparison; it goes on with the following chars.
                    ret = ca1 - cb1;

                    if (ret != 0)
                    {
                        return ret;
                    }

                    continue;
                }

                // convert underscore chars to spaces so they sort first.

                if (ca == '_')
                {
                    // A space has a lower code than digits and letters, so "A_B" sorts before
                    // "AB".
                    ca = ' ';
                }

                if (cb == '_')
                {
                    cb = ' ';
                }

                // compare chars.

                ret = Char.ToUpper(ca) - Char.ToUpper(cb);

                if (ret != 0)
                {
                    return ret;
                }

                ia++;
                ib++;
            }
        }

        public static bool IsValidIPAddressKey(Keys k)
        {
            // Accepts only the listed editing and navigation keys, the period from the main or
            // numeric keyboard, and the digits below.
            switch (k)
            {
                case Keys.Back    : 
                case Keys.Left    : 
                case Keys.Right   : 
                case Keys.Home    : 
                case Keys.End     : 
                case Keys.Decimal :
                case Keys.OemPeriod :
                case Keys.Delete : 
                {
                    return true;
                }
            }

            // D0..D9 and NumPad0..NumPad9 are each contiguous in Keys, so these ranges cover all
            // ten digits; a value with modifier bits set falls outside both and is rejected.
            if ((k >= Keys.NumPad0 && k <= Keys.NumPad9) || (k >= Keys.D0 && k <= Keys.D9)) 
            {
                return true;
            }

            return false;
        }

        public static bool OpenDeviceConfigurator(string sDevFilePath, string sCmdLine, bool bWait)
        {
            // Shows a status message, starts the configurator executable on the quoted device
            // path, then waits either for it to exit or for its main window to appear. It returns
            // false only when starting fails, and the status message is cleared on every path out.
            string sText = Program.MainForm.GetString("M076", "Starting Device Configurator...");
            Program.MainForm.StatusBarMessage(sText, false);

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "SDevConf52.exe");

            if (!string.IsNullOrEmpty(sCmdLine))
            {
                // Only the device path is quoted; sCmdLine is appended as given, so the caller
                // must quote its own arguments that contain spaces.
                process.StartInfo.Arguments = string.Format("\"{0}\" {1}", sDevFilePath, sCmdLine);
            }
            else
            {
                process.StartInfo.Arguments = string.Format("\"{0}\"", sDevFilePath);
            }

            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;

            try
            {
                if (!process.Start())
                {
                    Program.MainForm.StatusBarMessage(null, false);
                    return false;
                }
            }
            catch
            {
                Program.MainForm.StatusBarMessage(null, false);
                return false;
            }

            // wait for to exit

            if (bWait)
            {
                // Pumps the UI message loop while polling so this window stays responsive; this
                // wait has no time limit.
                while (!process.HasExited)
                {
                    System.Windows.Forms.Application.DoEvents();
                } 
            }
            else
            {
                // otherwise wait for to start.

                int timeout = System.Environment.TickCount + 10000; // wait 10 seconds to open.

                while (timeout > System.Environment.TickCount)
                {
                    try
                    {
                        // A zero timeout makes WaitForInputIdle return at once; it throws if the
                        // process has exited or has no message loop, which ends the wait without
                        // focusing any window.
                        process.WaitForInputIdle(0);
                    }
                    catch
                    {
                        break;
                    }

                    // Once the main window exists it is shown and brought to the front; if it does
                    // not appear within the 10 seconds, the method still returns true.
                    if (PG5Messaging.IsWindow(process.MainWindowHandle))
                    {
                        PG5Messaging.ShowWindow(process.MainWindowHandle, 5 /* SW_SHOW */);
                        PG5Messaging.SetForegroundWindow(process.MainWindowHandle); 
                        break;
                    }
                }
            }

            Program.MainForm.StatusBarMessage(null, false);

            return true;
        }

		#region External tools

        public static bool OpenProjectManager(string sProjectPath)
        {
            // Starts the project manager executable on the quoted project path and returns what
            // Process.Start reports, or false if starting throws; it does not wait for the
            // program.
            Program.PG5Messaging.FindSPMWindow(null);

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "Spm52.exe");
            process.StartInfo.Arguments = string.Format("\"{0}\"", sProjectPath);

            try
            {
                return process.Start();
            }
            catch
            {
                // ignore exceptions.
            }

            return false;
        }

		#endregion

        /// <summary>A wrapper around the GetPrivateProfileString API function.</summary>
        static public string GetPrivateProfileString(string sSection, string sKey, string sDefault, string sFilePath)
        {
            // Uses the full m_sbSize capacity, so a long value is cut to fit the buffer; sDefault
            // comes back when the key or file is missing.
            m_sb.Length = 0;
            GetPrivateProfileString(sSection, sKey, sDefault, m_sb, m_sbSize, sFilePath);
            return m_sb.ToString();
        }
        /// <summary>Gets the IP address of a device from a .5hw file.</summary>
        static public string GetIPAddress(string sDevicePath)
        {
            // Device settings are read from the file with the device path's name and a .5hw
            // extension; a missing file or key reads as "", and so does an invalid address after
            // NormalizeIPAdds.
            string sFile = Path.ChangeExtension(sDevicePath, ".5hw");
            m_sb.Length = 0;
            GetPrivateProfileString("IPModule", "IPAddress", "", m_sb, 40, sFile);
            return Utils.NormalizeIPAdds(m_sb.ToString());
        }

        /// <summary>Gets the IP settings for a device.</summary>
        static public bool GetIPSettings(string sDevicePath, out string sIPAddress, out string sSubnetMask, out string sDefaultRouter)
        {
            // Defaults are set first, so callers get usable values both when the file is missing
            // (false) and when a key is absent (true, with that default kept).
            sIPAddress     = "192.168.10.100";
            sSubnetMask    = "255.255.255.0";
            sDefaultRouter = "0.0.0.0";

            string sFile = Path.ChangeExtension(sDevicePath, ".5hw");

            if (!File.Exists(sFile))
            {
                return false;
            }

            m_sb.Length = 0;
            GetPrivateProfileString("IPModule", "IPAddress", "", m_sb, 40, sFile);

            if (m_sb.Length > 0)
            {
                // A key that is present but holds a malformed address replaces the default with
                // "", since NormalizeIPAdds returns that for bad input.
                sIPAddress = Utils.NormalizeIPAdds(m_sb.ToString());
            }

            m_sb.Length = 0;
            GetPrivateProfileString("IPModule", "IPSubnetMask", "", m_sb, 40, sFile);

            if (m_sb.Length > 0)
            {
                sSubnetMask = Utils.NormalizeIPAdds(m_sb.ToString());
            }

            m_sb.Length = 0;
            GetPrivateProfileString("IPModule", "IPDefaultRouter", "", m_sb, 40, sFile);

            if (m_sb.Length > 0)
            {
                sDefaultRouter = Utils.NormalizeIPAdds(m_sb.ToString());
            }

            return true;
        }

        /// <summary>Gets the PCD type for a device.</summary>
		static public int GetPcdType(string sDevicePath)
        {
            string sFile = Path.ChangeExtension(sDevicePath, ".5hw");
            m_sb.Length = 0;
            // A missing file, a missing key and a non-numeric value all yield 0, so 0 cannot be
            // told apart from a stored 0.
            GetPrivateProfileString("Pcd", "PcdType", "", m_sb, 100, sFile);

			int iType;
			if (!int.TryParse(m_sb.ToString(), out iType))
			{
				return 0;
			}

			return iType;
        }

        /// <summary>Checks if the device supports EthernetRIO Masters.</summary>
        static public bool IsRioMaster(string sDevicePath)
        {
            string sFile = Path.ChangeExtension(sDevicePath, ".5hw");
            m_sb.Length = 0;
            GetPrivateProfileString("IPModule", "EthernetRIO", "", m_sb, 100, sFile);
            // Only the first char is checked, so "1" and "10" both count as set, while a missing
            // file or key gives false.
            return (m_sb.Length > 0 && m_sb[0] == '1');
        }

        /// <summary>Returns the first line of a multi-line string.</summary>
        static public string GetFirstLineOfDescription(string sDesc)
        {
            // Cuts at whichever of '\r' and '\n' comes first, so "abc\r\ndef" gives "abc"; sDesc
            // must not be null.
            int nNewLine     = sDesc.IndexOf('\n');
            int nCarriageRet = sDesc.IndexOf('\r');

            if (nNewLine > 0 || nCarriageRet > 0)
            {
                int nEol;

                if (nCarriageRet != -1 && nNewLine != -1)
                {
                    nEol = nCarriageRet < nNewLine ? nCarriageRet : nNewLine;
                }
                else
                {
                    nEol = nNewLine < 0 ? nCarriageRet : nNewLine;
                }

                return sDesc.Substring(0, nEol);
            }

            return sDesc;
        }

        /// <summary>Saves the width off a column in a listview to the registry.</summary>
        static public void SaveColumnWidths(ListView listView, string sAppName, string sName)
        {
            // Builds the widths in column order, e.g. "120,80,200", with no trailing comma;
            // RestoreColumnWidths expects the same order and count.
            m_sb.Length = 0;

            for (int ii = 0; ii < listView.Columns.Count; )
            {
                ColumnHeader header = listView.Columns[ii];
                m_sb.Append(header.Width.ToString());
                
                // The index moves forward here so that a comma goes only between entries.
                if (++ii < listView.Columns.Count)
                {
                    m_sb.Append(',');
                }
            }

            LanverexLib.WriteSettingsString(sAppName, "Columns", sName, m_sb.ToString());
        }

        /// <summary>Restores the width off a column in a listview from the registry.</summary>
        static public void RestoreColumnWidths(ListView listView, string sAppName, string sName, int[] defWidths)
        {
            string sWidths = LanverexLib.ReadSettingsString(sAppName, "Columns", sName);
            // An empty setting splits into one empty field, which fails the count check for any
            // list with more than one column and so brings in the defaults.
            string[] fields = sWidths.Split(',');

            // fall back to default widths if something doesn't look right.

            if (fields.Length != listView.Columns.Count)
            {
                // Defaults are applied for each entry of defWidths, so it must not have more
                // entries than the list has columns.
                for (int ii = 0; ii < defWidths.Length; ii++)
                {
                    listView.Columns[ii].Width = defWidths[ii];
                }

                return;
            }

            for (int ii = 0; ii < fields.Length; ii++)
            {
                int width;

                // check for a valid field.

                if (int.TryParse(fields[ii], out width))
                {
                    // Saved widths outside 5..500 are replaced one column at a time, e.g.
                    // "0,120,900" keeps 120 and uses the defaults for the first and last columns.
                    if (width >= 5 && width <= 500)
                    {
                        listView.Columns[ii].Width = width;
                        continue;
                    }
                }

                // fall back to default widths if a column is too small or large.

                listView.Columns[ii].Width = defWidths[ii];
            }
        }

        /// <summary>Builds the next symbol name in a sequence.</summary>
        static public string GetNextSymbolName(string sSymbolName)
        {
            // Increments the trailing number of a symbol name and keeps its digit width: "Input07"
            // gives "Input08", "Input99" gives "Input100", and "Valve" with no trailing digits
            // gives "Valve01".
            m_sb.Length = 0;

            // find digits at the end of the symbol name.

            bool bFound = false;
            int endName = sSymbolName.Length;

            // The loop stops at index 1, so the first char always stays in the name: "12" keeps
            // "1" as the name and gives "13".
            for (; endName > 1; endName--)
            {
                char ch = sSymbolName[endName - 1];

                if (!Char.IsDigit(ch))
                {
                    break;
                }

                bFound = true;
            }

            // determine the first digit to use and the number of digits to preserve.

            int startIndex = 2;
            int nValue = 0;

            if (bFound)
            {
                string sSufix = sSymbolName.Substring(endName);

                // A digit run that int cannot hold, or digits that are not ASCII, restarts the
                // count at 1, so the result ends in 2 padded to the run's width.
                if (!int.TryParse(sSufix, out nValue))
                {
                    nValue = 1;
                }

                startIndex = sSymbolName.Length - endName;
            }

            // build format string.

            string sFormat = string.Format("{{0:d{0}}}", startIndex);

            // construct the answer.

            m_sb.Append(sSymbolName, 0, endName);
            m_sb.AppendFormat(sFormat, nValue+1);

            return m_sb.ToString();
        }

        /// <summary>Deletes a file.</summary>
        static public bool DeleteFile(string sPath)
        {
            // Returns true when the file is gone or never existed, and false only if deleting
            // throws, e.g. when the file is in use or read-only.
            try
            {
                if (File.Exists(sPath))
                {
                    File.Delete(sPath);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Converts a date-time to a string with no illegal chars.</summary>
        static public string DateTimeToString(DateTime dt)
        {
            // The layout has no separators, so the text can go into file names; seconds are kept
            // and milliseconds are dropped, and StringToDateTime reads this layout back.
            return dt.ToString("yyyyMMddHHmmss");
        }

        /// <summary>Converts a string built by DateTimeToString into a DateTime.</summary>
        static public DateTime StringToDateTime(string s)
        {
            // Any string that is not exactly 14 chars long, or that holds a non-numeric or
            // out-of-range field such as month 13, gives DateTime.MinValue instead of throwing; s
            // must not be null.
            if (s.Length == 14)
            {
                try
                {
                    int nYear   = int.Parse(s.Substring(0,4));
                    int nMonth  = int.Parse(s.Substring(4,2));
                    int nDay    = int.Parse(s.Substring(6,2));
                    int nHour   = int.Parse(s.Substring(8,2));
                    int nMinute = int.Parse(s.Substring(10,2));
                    int nSecond = int.Parse(s.Substring(12,2));
                    DateTime dt = new DateTime(nYear,nMonth,nDay,nHour,nMinute,nSecond,0);
                    return dt;
                }
                catch
                {
                    // do nothing.
                }
            }

            return DateTime.MinValue;
        }

		/// <summary>Sends a message to the watch window with some symbols.</summary>
		static public bool AddSymbolsToWatchWindow(string sDevPath, List<string> symbolList)
		{
            // find window.

			IntPtr hWnd = Utils.FindWindow("Saia52:SwwWClass", null);

            // start if not running.

			if (hWnd == IntPtr.Zero)
			{
				// Runs when no watch window is found: it starts the watch window executable on the
				// device's .5ww file, creating an empty one if needed, waits up to 20 seconds for
				// it to become idle, then searches for the window again. False is returned if
				// starting fails or the window still cannot be found.
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "Sww52.exe");

				// check if a watch window file exists.
				string sWwFilePath = Path.ChangeExtension(sDevPath, ".5ww");

				// create an empty watch window file. 

                process.StartInfo.Arguments = string.Format("\"{0}\" /device=\"{1}\"", sWwFilePath, sDevPath);

				try
				{
					if (!File.Exists(sWwFilePath))
					{
						// File.Create returns an open stream; closing it at once releases the file
						// before the started program opens it.
						File.Create(sWwFilePath).Close();
					}

					if (!process.Start())
					{
						return false;
					}
				}
				catch
				{
					return false;
				}

				// wait for the editor to open.

                process.WaitForInputIdle(20000); // 20 seconds
			    hWnd = Utils.FindWindow("Saia52:SwwWClass", null);

                if (hWnd == IntPtr.Zero)
                {
                    return false;
                }
            }

            // send messages.

            string sSymbolFile = Path.Combine(Path.GetDirectoryName(sDevPath), "_RIO Symbols.sy5");

			foreach (string sSymbol in symbolList)
			{
                // Each message carries two atoms: wParam names "_RIO Symbols.sy5" in the device's
                // folder and lParam names one symbol; SendMessage waits until the window has
                // handled the message.
                UInt16 wParam = Utils.GlobalAddAtom(sSymbolFile);
                UInt16 lParam = Utils.GlobalAddAtom(sSymbol);
                Utils.SendMessage(hWnd, WM_ADDSYMBOL, (System.IntPtr)wParam, (System.IntPtr)lParam);
            }

            // True means every message was sent; the values SendMessage returns are not checked.
            return true;
        }

        public static bool IsValidRIOName(string sName)
        {
            // Allows at most 19 chars of printable ASCII with no space, and rejects the chars
            // Windows forbids in file names as well as '.'; an empty name passes.
            if (sName.Length > 19)
            {
                return false;
            }

            foreach (char ch in sName)
            {
                // ch <= 32 rejects control chars and the space; ch >= 127 rejects DEL and every
                // non-ASCII char.
                if (ch <= 32)
                {
                    return false;
                }

                if (ch >= 127)
                {
                    return false;
                }

                // these are the invalid characters.

                if ("\\/:*?\"<>|.".IndexOf(ch) >= 0)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool CanRenameGlobalSymbolReferences()
        {
            // Renaming is allowed unless the option is exactly "0", so an empty or missing value
            // counts as allowed.
            string value = LanverexLib.GetSPMOption("RenamePublicSymbols"); // returns null in project manager has been closed.

            if (String.IsNullOrEmpty(value) || value != "0")
            {
                return true;
            }
            
            return false;
        }
	}

    /// <summary>
    /// Lets a caller update and run commands by string ID: OnUpdateUI may change a command's text,
    /// enabled and checked state through its ref parameters, and DoCommand runs the command.
    /// </summary>
    interface ISRIOView
    {
        bool OnUpdateUI(string sID, ref string sText, ref bool bEnabled, ref bool bChecked);
        bool DoCommand(string sID);
    }
}
