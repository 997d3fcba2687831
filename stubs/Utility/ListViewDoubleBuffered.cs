// Stand-in for Utility.ListViewDoubleBuffered, written from its caller in NetworkView.cs.
using System.Windows.Forms;

namespace Utility
{
	public class ListViewDoubleBuffered : ListView
	{
		public ListViewDoubleBuffered()
		{
			DoubleBuffered = true;
		}
	}
}
