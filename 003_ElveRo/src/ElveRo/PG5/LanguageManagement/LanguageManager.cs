using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ElveRo.PG5.LanguageManagement
{
	public interface ILanguage
	{
		void SetLanguage();
	}

	// Texts of the current language, from the string table Strings.<language>.ini embedded in this assembly
	// (English when there is no table for the language): [Section] / ID=text, "\n" in a text is a line break.
	// The texts of a control are kept in the section named like the control: its own caption under its own
	// name, its children's under theirs. GetMessage ids ("@...") are kept in the section [Messages].
	public class LanguageManager
	{
		static string language = "en";
		static string tableLanguage;
		static IniFile table;

		public LanguageManager()
		{
		}

		// owner: the form, control or object whose texts are asked for; all share the one table.
		public LanguageManager(object owner)
		{
		}

		public static string Language
		{
			get { return language; }
			set { language = string.IsNullOrEmpty(value) ? "en" : value; }
		}

		public string CurrentLanguage
		{
			get { return language; }
		}

		static IniFile Table
		{
			get
			{
				if (table == null || tableLanguage != language)
				{
					Assembly assembly = typeof(LanguageManager).Assembly;
					string[] names = assembly.GetManifestResourceNames();
					string name = names.FirstOrDefault(n => n.EndsWith("Strings." + language + ".ini", StringComparison.OrdinalIgnoreCase))
						?? names.FirstOrDefault(n => n.EndsWith("Strings.en.ini", StringComparison.OrdinalIgnoreCase));
					table = new IniFile();
					tableLanguage = language;
					if (name != null)
					{
						using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name)))
						{
							table.Read(reader);
						}
					}
				}
				return table;
			}
		}

		// The text of id in section, or null when the table has none.
		public string GetString(string section, string id)
		{
			string text = Table.GetEntryValue(Table.GetSectionIndex(section), id, null);
			return text == null ? null : text.Replace("\\n", "\n");
		}

		// The text of a "@..." message id; without one, the id itself without its '@'.
		public string GetMessage(string id)
		{
			return GetString("Messages", id) ?? (id.StartsWith("@") ? id.Substring(1) : id);
		}

		// Translates the control and its children; children that translate themselves (ILanguage) are asked to.
		public void SetControlLanguage(Control control)
		{
			SetText(control, control.Name, control.Name);
			SetChildren(control, control.Name, new HashSet<Control>());
		}

		// The main window's form. Docked views need not be children of the form (the docking manager may hold
		// them elsewhere), so the form's own control fields are visited as well.
		public void SetControlLanguage(Form form, object barManager, object dockingManager, object reserved)
		{
			HashSet<Control> done = new HashSet<Control>();
			SetText(form, form.Name, form.Name);
			SetChildren(form, form.Name, done);
			for (Type type = form.GetType(); type != typeof(Form); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ILanguage child = field.GetValue(form) as ILanguage;
					if (child is Control && done.Add((Control)child))
						child.SetLanguage();
				}
			}
		}

		void SetChildren(Control parent, string section, HashSet<Control> done)
		{
			foreach (Control child in parent.Controls)
			{
				if (!done.Add(child))
					continue;
				if (child is ILanguage)
				{
					((ILanguage)child).SetLanguage();
					continue;
				}
				SetText(child, section, child.Name);
				SetChildren(child, section, done);
			}
		}

		void SetText(Control control, string section, string id)
		{
			string text = GetString(section, id);
			if (!string.IsNullOrEmpty(text))
				control.Text = text;
		}
	}
}
