using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ElveRo.PG5.Interop.Pm;

namespace ElveRo.PG5
{
	public static class LanverexLib
	{
		static readonly char[] separators = { '\\', '/' };

		public static string GetLanverexPG5LocalDirectory()
		{
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lanverex", "PG5");
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string GetUserLocalAppDataDir()
		{
			return GetLanverexPG5LocalDirectory();
		}

		public static string GetLanverexPG5ApplicationDirectory()
		{
			return Path.GetDirectoryName(typeof(LanverexLib).Assembly.Location);
		}

		// Settings of an application live in <local directory>\<app>.ini, one INI section per settings section.
		static string SettingsPath(string app)
		{
			return Path.Combine(GetLanverexPG5LocalDirectory(), app + ".ini");
		}

		public static string ReadSettingsString(string app, string section, string key)
		{
			IniFile ini = new IniFile();
			ini.Read(SettingsPath(app));
			return ini.GetEntryValue(section, key);
		}

		public static void WriteSettingsString(string app, string section, string key, string value)
		{
			string path = SettingsPath(app);
			IniFile ini = new IniFile();
			ini.Read(path);
			ini.SetEntryValue(section, key, value);
			ini.Write(path);
		}

		public static void SaveWindowPlacement(Form form, string app, string key)
		{
			Rectangle r = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
			int state = form.WindowState == FormWindowState.Maximized ? (int)FormWindowState.Maximized : (int)FormWindowState.Normal;
			WriteSettingsString(app, "WindowPlacement", key, string.Format("{0},{1},{2},{3},{4}", r.X, r.Y, r.Width, r.Height, state));
		}

		// bSize: restore the size too, not only the position.
		public static bool RestoreWindowPlacement(Form form, string app, string key, bool bSize)
		{
			string[] s = ReadSettingsString(app, "WindowPlacement", key).Split(',');
			int[] v = new int[5];
			if (s.Length != 5 || !Enumerable.Range(0, 5).All(i => int.TryParse(s[i], out v[i])))
				return false;
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new Point(v[0], v[1]);
			if (bSize)
				form.Size = new Size(v[2], v[3]);
			if (v[4] == (int)FormWindowState.Maximized)
				form.WindowState = FormWindowState.Maximized;
			return true;
		}

		// Paths are written relative with backslashes (the project files' form) and read back on any platform.
		static string Native(string path)
		{
			return path.Replace(Path.DirectorySeparatorChar == '/' ? '\\' : '/', Path.DirectorySeparatorChar);
		}

		public static string GetFullPath(string baseDir, string path)
		{
			return Path.GetFullPath(Path.Combine(Native(baseDir), Native(path)));
		}

		public static string GetRelativePath(string baseDir, string path)
		{
			string[] from = Path.GetFullPath(Native(baseDir)).TrimEnd(separators).Split(separators);
			string[] to = Path.GetFullPath(Native(path)).Split(separators);
			int n = 0;
			while (n < from.Length && n < to.Length && string.Equals(from[n], to[n], StringComparison.OrdinalIgnoreCase))
				n++;
			if (n == 0)
				return path;
			return string.Join("\\", Enumerable.Repeat("..", from.Length - n).Concat(to.Skip(n)));
		}

		// '*' matches any run of characters, '?' one character; the whole text must match, case ignored.
		public static bool WildcardCompare(string pattern, string text)
		{
			string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			return Regex.IsMatch(text, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		public static string GetAppLanguage()
		{
			string language = ReadSettingsString("PG5", "Options", "Language");
			return language.Length == 0 ? "en" : language;
		}

		// No licence is installed here, so there is no registered user.
		public static bool SPGGetRegisteredUserName(StringBuilder name)
		{
			return false;
		}

		// The Project Manager's message window is not here: the text goes to the standard output.
		public static void SPGDisplayMessage(string text, PMMESSAGE type)
		{
			Console.Out.Write(text);
			Console.Out.Flush();
		}

		// The Project Manager is not running, so none of its options can be read.
		public static string GetSPMOption(string key)
		{
			return null;
		}
	}
}
