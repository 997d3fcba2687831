// Stand-in for the controller link (a device): online access to the data of the controller the
// project is connected to (data blocks and media). No controller is connected here: the values live
// in this process's memory image of the controller, per project and address; a data block is there at
// the size its symbol gives it once the program is downloaded (the symbols go online).
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolManager
{
	public class EditData
	{
		static Dictionary<string, List<uint>> s_Image = new Dictionary<string, List<uint>>(StringComparer.OrdinalIgnoreCase);
		object m_Conn;

		static List<uint> Block(object p_project, string p_type, int p_address)
		{
			string key = string.Format("{0}|{1}|{2}", p_project, p_type, p_address);
			List<uint> l;
			if (!s_Image.TryGetValue(key, out l))
				s_Image[key] = l = new List<uint>();
			return l;
		}

		// The program of the symbols is downloaded: each data block with an address gets the size of its symbol
		// (its values are kept while the size stays).
		public static void Download(Symbols p_program)
		{
			foreach (DataRow r in p_program.SymbolTable.Select("Deleted = 0 AND Type LIKE 'DB*' AND Address IS NOT NULL"))
			{
				int n;
				List<uint> l = Block(p_program.m_sProject, "DB", (int)r["Address"]);
				if (int.TryParse(r["Size"].ToString(), out n) && n >= 0 && n != l.Count)
				{
					l.Clear();
					l.AddRange(new uint[n]);
				}
			}
		}

		public void Init(object p_conn)
		{
			m_Conn = p_conn;
		}

		public void ReadPcdDBItem(object p_project, int p_address, uint p_station, uint p_index, out uint p_value)
		{
			List<uint> l = Block(p_project, "DB", p_address);
			p_value = p_index < l.Count ? l[(int)p_index] : 0;
		}

		public void WritePcdDBItems(object p_project, int p_address, uint p_station, uint p_index, uint p_count, uint p_value)
		{
			List<uint> l = Block(p_project, "DB", p_address);
			while (l.Count < p_index + p_count)
				l.Add(0);
			for (uint i = 0; i < p_count; i++)
				l[(int)(p_index + i)] = p_value;
		}

		public void ReadPcdDB(object p_project, int p_address, uint p_station, out uint p_size, out uint[] p_values)
		{
			p_values = Block(p_project, "DB", p_address).ToArray();
			p_size = (uint)p_values.Length;
		}

		// a window with the value at the address of the media type, editable
		public void ShowEditData(object p_project, string p_type, int p_address, object p_conn)
		{
			Init(p_conn);
			List<uint> l = Block(p_project, p_type, p_address);
			if (l.Count == 0)
				l.Add(0);
			Form f = new Form { Text = string.Format("Edit Data: {0} {1}", p_type, p_address), ClientSize = new Size(260, 80), FormBorderStyle = FormBorderStyle.FixedToolWindow };
			TextBox t = new TextBox { Text = l[0].ToString(), Dock = DockStyle.Top };
			Button b = new Button { Text = "Write", Dock = DockStyle.Bottom };
			b.Click += delegate { uint v; if (uint.TryParse(t.Text, out v)) l[0] = v; };
			f.Controls.Add(t);
			f.Controls.Add(b);
			f.Show();
		}
	}
}
