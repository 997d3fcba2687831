/*
 * Ties one document to its saved settings, a setup dialog, a preview window and printing. Each
 * output path first calls document.Layout, which returns the page count, and then DrawPage for
 * each page. A printer job does this inside the PrintPage callbacks, while the preview and the
 * PostScript path run their own loops. Sizes are 96-dpi pixels: printer bounds in hundredths of an
 * inch are scaled by 0.96, and the PostScript path scales them again to points.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ElveRo.PG5.Printing {

	// Setup, preview and print of one document. The settings are per user: an XML file in the local application data folder.
	public class PrintManager<TDocument, TSettings, TSetupForm> where TDocument : PrintDocument where TSettings : PrintSettings, new() where TSetupForm : PrintSetupForm, new() {
		/// <summary>
		/// One serializer per settings type, shared by loading, the setup copy and saving.
		/// </summary>
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(TSettings));
		private TDocument document;
		private string settingsFile;
		private System.Drawing.Printing.PrintDocument printDocument = new System.Drawing.Printing.PrintDocument();
		private int page, pageCount;

		public HelpManagement.HelpManager HelpManager { get; set; }

		public PrintManager(TDocument document, string settingsName) {
			this.document = document;
			// The file name comes from settingsName, so managers with different names keep
			// separate settings.
			settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), settingsName + ".PrintSettings.xml");
			if (File.Exists(settingsFile)) {
				// Without a saved file, the document gets the type's defaults.
				using (var s = File.OpenRead(settingsFile)) document.SpecificPrintSettings = (TSettings)serializer.Deserialize(s);
			} else {
				document.SpecificPrintSettings = new TSettings();
			}
			// Each print job starts from page 0, which makes OnPrintPage lay the document out
			// again.
			printDocument.BeginPrint += (s, e) => page = 0;
			printDocument.PrintPage += OnPrintPage;
		}

		// A4 when no printer is installed.
		private SizeF Paper() {
			// A4 at 96 dpi, that is 8.27 × 11.69 inches.
			if (!printDocument.PrinterSettings.IsValid) return new SizeF(794, 1123);
			var b = printDocument.DefaultPageSettings.Bounds;
			// Bounds are in hundredths of an inch; for example, 827 × 1169 becomes about 794 ×
			// 1122 pixels.
			return new SizeF(b.Width * 0.96f, b.Height * 0.96f);
		}

		private void OnPrintPage(object sender, PrintPageEventArgs e) {
			var paper = new SizeF(e.PageBounds.Width * 0.96f, e.PageBounds.Height * 0.96f);
			// Layout runs once per job, on the first page, with the printer's Graphics.
			if (page == 0) pageCount = document.Layout(e.Graphics, paper);
			document.DrawPage(e.Graphics, paper, page++);
			// For example, with 3 pages HasMorePages is true after pages 0 and 1 and false after
			// page 2.
			e.HasMorePages = page < pageCount;
		}

		public void ShowPrintSetup() {
			using (var form = new TSetupForm()) {
				// An XML round trip gives the form its own copy, so Cancel leaves the document's
				// settings untouched. The font travels through FontText, because Font itself is
				// not serialized.
				var copy = new StringWriter();
				serializer.Serialize(copy, document.SpecificPrintSettings);
				form.Settings = (TSettings)serializer.Deserialize(new StringReader(copy.ToString()));
				if (form.ShowDialog() != DialogResult.OK) return;
				document.SpecificPrintSettings = form.Settings;
				// Settings are saved only on OK, after the folder is created if it is missing.
				Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
				using (var s = File.Create(settingsFile)) serializer.Serialize(s, form.Settings);
			}
		}

		public void ShowPrintPreview(IWin32Window owner) {
			// The preview's Print button calls ShowPrintDialog.
			using (var form = new PrintPreviewForm(document, Paper(), ShowPrintDialog)) form.ShowDialog(owner);
		}

		// Mono's print system needs a CUPS printer; with none installed the job goes to a PostScript file.
		public void ShowPrintDialog() {
			// With no printer, the user picks a .ps file instead; cancelling that dialog prints
			// nothing.
			if (PrinterSettings.InstalledPrinters.Count == 0) {
				using (var dlg = new SaveFileDialog { Title = "No printer installed: print to file", Filter = "PostScript (*.ps)|*.ps", FileName = "print.ps" }) {
					if (dlg.ShowDialog() == DialogResult.OK) PrintToFile(dlg.FileName);
				}
				return;
			}
			using (var dlg = new PrintDialog { Document = printDocument, UseEXDialog = true }) {
				// Print raises BeginPrint and then PrintPage until HasMorePages is false.
				if (dlg.ShowDialog() == DialogResult.OK) printDocument.Print();
			}
		}

		public void PrintToFile(string fileName) {
			PostScript.Print(document, Paper(), fileName);
		}
	}

	// PostScript output of libgdiplus (under Mono), the one Mono's print system sends to CUPS; it needs no printer.
	internal static class PostScript {
		[DllImport("gdiplus.dll")]
		private static extern int GdipGetPostScriptGraphicsContext(string fileName, int width, int height, double dpiX, double dpiY, ref IntPtr graphics);
		[DllImport("gdiplus.dll")]
		private static extern int GdipGetPostScriptSavePage(IntPtr graphics);

		public static void Print(PrintDocument document, SizeF paper, string fileName) {
			var h = IntPtr.Zero;
			// The factor 0.75 turns 96-dpi pixels into 72-dpi points; for example, 794 × 1123
			// becomes 595 × 842.
			GdipGetPostScriptGraphicsContext(fileName, (int)(paper.Width * 0.75f), (int)(paper.Height * 0.75f), 72, 72, ref h);
			using (var g = Graphics.FromHdc(h)) {
				// All pages go to the one context, and each is closed with a save-page call after
				// it is drawn.
				for (int i = 0, n = document.Layout(g, paper); i < n; i++) {
					document.DrawPage(g, paper, i);
					GdipGetPostScriptSavePage(h);
				}
			}
		}
	}

	internal class PrintPreviewForm : Form {
		private PrintDocument document;
		private SizeF paper;
		private int page, count;
		private float zoom = 1;
		/// <summary>
		/// StretchImage lets zooming resize the box instead of redrawing the page.
		/// </summary>
		private PictureBox picture = new PictureBox { Location = new Point(8, 8), SizeMode = PictureBoxSizeMode.StretchImage };
		private ToolStripLabel label = new ToolStripLabel();

		public PrintPreviewForm(PrintDocument document, SizeF paper, Action print) {
			this.document = document;
			this.paper = paper;
			Text = "Print Preview";
			Size = new Size(900, Screen.PrimaryScreen.WorkingArea.Height - 40);
			StartPosition = FormStartPosition.CenterScreen;
			var zoomBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
			zoomBox.Items.AddRange(new object[] { "50%", "75%", "100%", "150%" });
			zoomBox.SelectedIndex = 2;
			// For example, "75%" gives a zoom of 0.75; only the picture's size changes.
			zoomBox.SelectedIndexChanged += (s, e) => { zoom = int.Parse(((string)zoomBox.SelectedItem).TrimEnd('%')) / 100f; Zoom(); };
			var tools = new ToolStrip();
			// After printing, the pages are laid out again and the current page is redrawn.
			tools.Items.AddRange(new ToolStripItem[] { new ToolStripButton("Print...", null, (s, e) => { print(); Relayout(); }), new ToolStripSeparator(),
				new ToolStripButton("<", null, (s, e) => ShowPage(page - 1)), label, new ToolStripButton(">", null, (s, e) => ShowPage(page + 1)),
				new ToolStripSeparator(), zoomBox, new ToolStripButton("Close", null, (s, e) => Close()) });
			var panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.DarkGray };
			panel.Controls.Add(picture);
			Controls.Add(panel);
			Controls.Add(tools);
			Relayout();
		}

		// Pages are measured and drawn at 96 dpi (text metrics differ at other resolutions) and zoomed as images.
		private Bitmap NewPage(int width, int height) {
			var b = new Bitmap(width, height);
			b.SetResolution(96, 96);
			return b;
		}

		private void Relayout() {
			// A 1 × 1 bitmap only supplies a 96-dpi Graphics for measuring.
			using (var b = NewPage(1, 1))
			using (var g = Graphics.FromImage(b)) count = document.Layout(g, paper);
			ShowPage(page);
		}

		private void ShowPage(int index) {
			// Clamped to the pages there are; for example, "<" on page 0 stays on page 0.
			page = Math.Max(0, Math.Min(count - 1, index));
			label.Text = string.Format("Page {0} of {1}", page + 1, count);
			var bmp = NewPage((int)paper.Width, (int)paper.Height);
			using (var g = Graphics.FromImage(bmp)) {
				g.Clear(Color.White);
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				document.DrawPage(g, paper, page);
			}
			// The old page image is disposed once it is replaced, so only one bitmap is kept.
			if (picture.Image != null) picture.Image.Dispose();
			picture.Image = bmp;
			Zoom();
		}

		private void Zoom() {
			picture.Size = new Size((int)(paper.Width * zoom), (int)(paper.Height * zoom));
		}
	}
}
