using System.IO;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.HelpManagement
{
	// Opens topics of a compiled HTML help file. The help viewer is a host program: when the file is not
	// there, nothing is shown.
	public class HelpManager
	{
		public HelpManager() : this(null, LanguageManager.Language)
		{
		}

		public HelpManager(string helpFile, string language)
		{
			HelpFiles = helpFile;
			Language = language;
		}

		public string HelpFiles { get; set; }

		public string Language { get; set; }

		public void ShowTopic(string topic)
		{
			ShowTopic(null, topic);
		}

		public void ShowTopic(Control owner, string topic)
		{
			if (File.Exists(HelpFiles))
				Help.ShowHelp(owner, HelpFiles, HelpNavigator.Topic, topic + ".htm");
		}
	}
}
