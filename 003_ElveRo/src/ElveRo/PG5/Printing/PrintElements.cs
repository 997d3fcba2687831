/*
 * Turns printable elements into Pieces: measured strips, each with a draw callback, stacked down a
 * page. A text element yields one piece. A table yields its title, its header row and one piece
 * per row, and each row points at the header so it can be repeated on a new page. Each row is as
 * tall as its tallest cell, measured at that cell's share of the width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ElveRo.PG5.Printing {

	// One unsplittable strip of the body: the page breaker places pieces one under another.
	internal class Piece {
		/// <summary>
		/// Height measured at the layout width; Draw later gets a rectangle for this strip.
		/// </summary>
		public float Height;
		public Action<Graphics, RectangleF> Draw;
		/// <summary>
		/// Tells the page breaker not to end a page after this piece.
		/// </summary>
		public bool KeepWithNext;
		public Piece Header;	// repeated at the top of a page that starts with this piece
	}

	public abstract class PrintElement {
		public int MarginTop { get; set; }

		internal abstract IEnumerable<Piece> Layout(Graphics g, float width);
	}

	public class PrintPrimitiveText : PrintElement {
		public string Text { get; set; }
		public Font Font { get; set; }

		public PrintPrimitiveText(string text, Font font) {
			Text = text;
			Font = font;
		}

		internal override IEnumerable<Piece> Layout(Graphics g, float width) {
			// KeepWithNext keeps a title on the same page as whatever follows it.
			yield return new Piece { Height = g.MeasureString(Text, Font, (int)width).Height, KeepWithNext = true, Draw = (gr, r) => PrimitiveRow.DrawText(gr, Text, Font, r, StringAlignment.Near) };
		}
	}

	public class PrimitiveCell {
		public string Text { get; set; }
		public float Width { get; set; }	// fraction of the row width
		public StringAlignment Alignment { get; set; }
		public Font Font { get; set; }	// null: the row's font

		public PrimitiveCell(string text, float width) : this(text, width, StringAlignment.Near) { }

		public PrimitiveCell(string text, float width, StringAlignment alignment) {
			Text = text ?? "";
			Width = width;
			Alignment = alignment;
		}

		public PrimitiveCell(string text, int width, Font font) : this(text, width) {
			Font = font;
		}
	}

	public class PrimitiveRow {
		/// <summary>
		/// Inner padding on each side of a cell's text, in the Graphics' units.
		/// </summary>
		private const float Pad = 2;

		public Font Font { get; set; }
		public List<PrimitiveCell> Cells { get; set; }
		public Color BackgroundColor { get; set; } = Color.Empty;
		public PrintElementTable.Border CellBorder { get; set; }
		public PrintElementTable.Border Border { get; set; }

		public PrimitiveRow(Font font, List<PrimitiveCell> cells) {
			Font = font;
			Cells = cells;
		}

		// Mono drops a last line that fits only just (as at another zoom), so the height is left open.
		internal static void DrawText(Graphics g, string text, Font font, RectangleF r, StringAlignment alignment) {
			using (var sf = new StringFormat { Alignment = alignment }) g.DrawString(text, font, Brushes.Black, new RectangleF(r.X, r.Y, r.Width, r.Height * 2), sf);
		}

		internal Piece Layout(Graphics g, float width) {
			float h = 0;
			foreach (var c in Cells) {
				// Text wraps within the cell's width minus padding, and Math.Max(1, ...) keeps
				// that width positive for very narrow cells. For example, a row width of 500 and a
				// cell width of 0.2 measure at 100 - 4 = 96.
				h = Math.Max(h, g.MeasureString(c.Text, c.Font ?? Font, Math.Max(1, (int)(c.Width * width - 2 * Pad))).Height);
			}
			// Both paddings are added back, so the row is the tallest cell plus 4.
			return new Piece { Height = h + 2 * Pad, Draw = Draw };
		}

		private void Draw(Graphics g, RectangleF r) {
			if (!BackgroundColor.IsEmpty) {
				using (var b = new SolidBrush(BackgroundColor)) g.FillRectangle(b, r);
			}
			float x = r.X;
			foreach (var c in Cells) {
				// Cells are placed left to right at their fraction of the drawn width. Text is
				// inset by Pad, while borders use the full cell.
				var cell = new RectangleF(x, r.Y, c.Width * r.Width, r.Height);
				DrawText(g, c.Text, c.Font ?? Font, RectangleF.Inflate(cell, -Pad, -Pad), c.Alignment);
				if (CellBorder != null) CellBorder.Draw(g, cell);
				x += cell.Width;
			}
			// The outer border is drawn last, over the cell borders.
			if (Border != null) Border.Draw(g, r);
		}
	}

	public class PrintElementTable : PrintElement {
		public class Border {
			public Color Color { get; set; }
			public int Width { get; set; }

			public Border(Color color, int width) {
				Color = color;
				Width = width;
			}

			internal void Draw(Graphics g, RectangleF r) {
				using (var p = new Pen(Color, Width)) g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
			}
		}

		private List<PrimitiveRow> rows = new List<PrimitiveRow>();

		public PrintPrimitiveText Title { get; set; }
		public PrimitiveRow HeaderRow { get; set; }

		public void AddPrimitive(PrimitiveRow row) {
			rows.Add(row);
		}

		internal override IEnumerable<Piece> Layout(Graphics g, float width) {
			if (Title != null) {
				foreach (var p in Title.Layout(g, width)) yield return p;
			}
			Piece header = null;
			if (HeaderRow != null) {
				header = HeaderRow.Layout(g, width);
				// With no rows, the header may end a page on its own.
				header.KeepWithNext = rows.Count != 0;
				yield return header;
			}
			foreach (var row in rows) {
				var p = row.Layout(g, width);
				// Every row refers to the same header piece, or to null when there is no header
				// row.
				p.Header = header;
				yield return p;
			}
		}
	}
}
