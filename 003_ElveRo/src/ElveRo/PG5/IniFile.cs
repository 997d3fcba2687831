/*
 * In-memory INI store. Read parses a file or reader into an ordered list of sections, each holding
 * its keys in first-seen order plus a value map. Lookups take a section index or name and fall
 * back to a default when the entry is missing. SetEntryValue adds or overwrites an entry, creating
 * its section when needed, and Write saves everything back in the kept order. Blank lines and
 * lines starting with ';' are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ElveRo.PG5
{
	// INI file read like the Win32 profile API does it: sections and keys are case-insensitive, the first
	// occurrence of a key wins, sections keep their order in the file.
	public class IniFile
	{
		class Section
		{
			public string Name;
			/// <summary>
			/// Keeps each key's first spelling and insertion order for Write, since the dictionary
			/// gives no order.
			/// </summary>
			public List<string> Keys = new List<string>();
			public Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		}

		readonly List<Section> sections = new List<Section>();

		public bool Read(string path)
		{
			try
			{
				using (StreamReader reader = new StreamReader(path, Encoding.Default))
				{
					Read(reader);
				}
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		internal void Read(TextReader reader)
		{
			// Reading again replaces all content. Key lines that come before any section header
			// have no section and are dropped.
			sections.Clear();
			Section section = null;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line[0] == ';')
					continue;
				if (line[0] == '[')
				{
					int end = line.IndexOf(']');
					// A header with no ']' takes the rest of the line, so "[Main" names section
					// Main. A repeated header reopens the earlier section, so its keys merge into
					// it.
					string name = (end < 0 ? line.Substring(1) : line.Substring(1, end - 1)).Trim();
					int index = GetSectionIndex(name);
					section = index < 0 ? Add(name) : sections[index];
					continue;
				}
				int eq = line.IndexOf('=');
				// eq > 0 skips lines with no '=' and lines whose key would be empty, such as "=x".
				if (section != null && eq > 0)
				{
					string key = line.Substring(0, eq).Trim();
					if (!section.Values.ContainsKey(key))
						Set(section, key, line.Substring(eq + 1).Trim());
				}
			}
		}

		public int GetNumSections()
		{
			return sections.Count;
		}

		public int GetSectionIndex(string name)
		{
			return sections.FindIndex(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public string GetEntryValue(int section, string key)
		{
			return GetEntryValue(section, key, "");
		}

		public string GetEntryValue(string section, string key)
		{
			return GetEntryValue(GetSectionIndex(section), key, "");
		}

		public string GetEntryValue(int section, string key, string sDefault)
		{
			string value;
			// An unknown section name gives -1 from GetSectionIndex, which lands here and returns
			// the default.
			if (section < 0 || section >= sections.Count || !sections[section].Values.TryGetValue(key, out value))
				return sDefault;
			return value;
		}

		internal void SetEntryValue(string section, string key, string value)
		{
			int index = GetSectionIndex(section);
			Set(index < 0 ? Add(section) : sections[index], key, value);
		}

		internal void Write(string path)
		{
			using (StreamWriter writer = new StreamWriter(path, false, Encoding.Default))
			{
				foreach (Section section in sections)
				{
					writer.WriteLine("[{0}]", section.Name);
					foreach (string key in section.Keys)
						writer.WriteLine("{0}={1}", key, section.Values[key]);
					writer.WriteLine();
				}
			}
		}

		Section Add(string name)
		{
			Section section = new Section { Name = name };
			sections.Add(section);
			return section;
		}

		static void Set(Section section, string key, string value)
		{
			// Only a new key is appended to Keys, so overwriting an existing key keeps its
			// position in the written file.
			if (!section.Values.ContainsKey(key))
				section.Keys.Add(key);
			section.Values[key] = value;
		}
	}
}
