/*
 * Lays out a report into pages and draws one page at a time: Layout rebuilds the body, measures
 * each element into pieces and assigns each piece a page and a vertical offset, and DrawPage
 * paints the header, footer and that page's pieces. Layout must run before DrawPage, since it
 * creates the small font and the page list that DrawPage reads. Both calls set the drawing units
 * first, so every size is in 1/96 inch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ElveRo.PG5.Printing {

	public class PrintInfo {
		public string ProjectName { get; set; }
		public string CpuName { get; set; }
		public string FileName { get; set; }
		public string UserName { get; set; }
	}

	// A report: the derived class fills BodyElements in SetupBody; this base breaks them into pages under a header and
	// above a footer. All sizes are in 1/96 inch.
	public abstract class PrintDocument {
		private const float Margin = 48;	// half an inch

		/// <summary>
		/// One list per page; each entry is a piece and its offset from the body's top.
		/// </summary>
		private List<List<KeyValuePair<Piece, float>>> pages;
		private Font smallFont;

		public PrintSettings SpecificPrintSettings { get; set; }
		public List<PrintElement> BodyElements { get; set; } = new List<PrintElement>();
		public PrintInfo PrintInformation { get; } = new PrintInfo();

		public virtual void SetupBody() {
		}

		// libgdiplus (Mono) sizes fonts at 96 dpi whatever the device and lays out text right only in device units, so there
		// the scale is a transform.
		private static void SetUnits(Graphics g) {
			if (Type.GetType("Mono.Runtime") == null) {
				g.PageUnit = GraphicsUnit.Inch;
				g.PageScale = 1 / 96f;
			} else {
				g.PageUnit = GraphicsUnit.Pixel;
				g.ResetTransform();
				g.ScaleTransform(g.DpiX / 96, g.DpiY / 96);
			}
		}

		private RectangleF Body(SizeF paper) {
			// The header and footer bands are each two small-font lines. With paper 816 × 1056 and
			// a band of b, the body is 720 wide and 960 − 2b high, starting at (48, 48 + b).
			float band = smallFont.GetHeight() * 2;
			return new RectangleF(Margin, Margin + band, paper.Width - 2 * Margin, paper.Height - 2 * Margin - 2 * band);
		}

		// Rebuilds the body and breaks it into pages; returns the page count.
		internal int Layout(Graphics g, SizeF paper) {
			SetUnits(g);
			SetupBody();
			smallFont = new Font(SpecificPrintSettings.Font.FontFamily, 8);
			var body = Body(paper);
			var page = new List<KeyValuePair<Piece, float>>();
			pages = new List<List<KeyValuePair<Piece, float>>> { page };
			float y = 0;
			foreach (var element in BodyElements) {
				var pieces = new List<Piece>(element.Layout(g, body.Width));
				// Margin is added only between elements on the same page, so a page never starts
				// with a gap.
				if (page.Count != 0) y += element.MarginTop;
				for (int i = 0; i < pieces.Count; i++) {
					// Sums this piece and every following piece chained by KeepWithNext, so the
					// chain moves to a new page as a whole. For heights 20 and 30 with the first
					// chained, need is 50.
					float need = 0;
					for (int j = i; j < pieces.Count; j++) {
						need += pieces[j].Height;
						if (!pieces[j].KeepWithNext) break;
					}
					// On an empty page the piece is placed even if it is too tall, so an oversized
					// chain does not open page after page.
					if (y + need > body.Height && page.Count != 0) {
						page = new List<KeyValuePair<Piece, float>>();
						pages.Add(page);
						y = 0;
						// The piece's header, if it has one, is repeated at the top of the new
						// page, and the piece goes below it.
						if (pieces[i].Header != null) {
							page.Add(new KeyValuePair<Piece, float>(pieces[i].Header, 0));
							y = pieces[i].Header.Height;
						}
					}
					page.Add(new KeyValuePair<Piece, float>(pieces[i], y));
					y += pieces[i].Height;
				}
			}
			return pages.Count;
		}

		internal void DrawPage(Graphics g, SizeF paper, int index) {
			SetUnits(g);
			var body = Body(paper);
			float top = Margin, bottom = paper.Height - Margin - smallFont.GetHeight(), right = paper.Width - Margin;
			var info = PrintInformation;
			var far = new StringFormat { Alignment = StringAlignment.Far };
			g.DrawString(string.Join(" - ", new[] { info.ProjectName, info.CpuName }.Where(s => !string.IsNullOrEmpty(s))), smallFont, Brushes.Black, Margin, top);
			g.DrawString(info.FileName, smallFont, Brushes.Black, right, top, far);
			g.DrawLine(Pens.Gray, Margin, body.Top - 4, right, body.Top - 4);
			g.DrawLine(Pens.Gray, Margin, body.Bottom + 4, right, body.Bottom + 4);
			g.DrawString(info.UserName + "    " + DateTime.Now.ToString("g"), smallFont, Brushes.Black, Margin, bottom);
			g.DrawString(string.Format("Page {0} of {1}", index + 1, pages.Count), smallFont, Brushes.Black, right, bottom, far);
			foreach (var placed in pages[index]) {
				placed.Key.Draw(g, new RectangleF(body.X, body.Y + placed.Value, body.Width, placed.Key.Height));
			}
		}
	}
}
