using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace ElveRo.PG5.Printing {

	// Base of the per-user print settings; the PrintManager saves them as XML and the setup form edits them in a PropertyGrid.
	[Serializable]
	public class PrintSettings {
		[XmlIgnore]
		public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 8);

		[Browsable(false)]
		public string FontText {
			get { return new FontConverter().ConvertToInvariantString(Font); }
			set { Font = (Font)new FontConverter().ConvertFromInvariantString(value); }
		}
	}
}
