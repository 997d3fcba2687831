using System;
using System.Collections.Generic;
using System.IO;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// User options: "key=value" lines of an INI-style file (section lines and ';' comments are
	/// skipped, keys ignore case). Load remembers the path that Save writes back to.
	/// </summary>
	public class Options
	{
		private Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string sFilePath;

		public void Load(string sPath)
		{
			sFilePath = sPath;
			values.Clear();
			try
			{
				if (!File.Exists(sPath))
					return;
				foreach (string sLine in File.ReadAllLines(sPath))
				{
					int n = sLine.IndexOf('=');
					if (n > 0 && !sLine.StartsWith(";"))
						values[sLine.Substring(0, n).Trim()] = sLine.Substring(n + 1).Trim();
				}
			}
			catch (Exception)
			{
				// An unreadable file leaves every option at its default.
			}
		}

		public string Get(string sKey, string sDefault)
		{
			string s;
			return values.TryGetValue(sKey, out s) ? s : sDefault;
		}

		public void Set(string sKey, string sValue)
		{
			values[sKey] = sValue;
		}

		public bool Save()
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(sFilePath));
				using (StreamWriter sw = new StreamWriter(sFilePath, false))
				{
					sw.WriteLine("[Options]");
					foreach (KeyValuePair<string, string> kv in values)
						sw.WriteLine("{0}={1}", kv.Key, kv.Value);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
