using System.Windows.Forms;
using ElveRo.PG5.MessageWindow;
using Xunit;

namespace Tests
{
	// The editor glue (001) through its own entries, on native blocks of the host stand-in.
	public unsafe class GlueTests
	{
		[Fact]
		public void LastWin32ErrorBecomesHResultException()
		{
			Sfup52.Module1.LastError = 5;
			Assert.Equal(unchecked((int)0x80070005), Assert.Throws<COleException>(() => Sfup52.Module1.ThrowLastWin32Error()).m_sc);
			Sfup52.Module1.LastError = 14;
			Assert.Throws<CMemoryException>(() => Sfup52.Module1.ThrowLastWin32Error());
		}

		[Theory]
		[InlineData(0x42001, 30)]
		[InlineData(0x220591, 28)]
		[InlineData(0x250990, 26)]
		[InlineData(0x42003, 0)]
		public void DatabaseVersionGivesSizeCode(int version, int size)
		{
			int* db = stackalloc int[16];
			db[13] = 99;
			Module1.SetDatabaseVersion((CSymDataBase*)db, version);
			Assert.Equal(size, db[13]);
			Assert.Equal(size == 0 ? 0 : version, db[12]);
		}

		[Fact]
		public void MessagesReachTheListThroughTheManager()
		{
			MsgWnd wnd = new MsgWnd();
			CWnd* pane = Module1.CWnd_Create((CWnd*)Module1.OperatorNew(40), null, 1, null);
			Module1.CWnd_Create((CWnd*)Sfup52.Module1.CreateMessageView(), pane, 0xE900, wnd);
			CMessageManager* m = (CMessageManager*)Module1.OperatorNew(4);
			Assert.True(Sfup52.Module1.AttachMessageView(m, pane, 1));
			fixed (char* text = "bad value", key = "k1", none = "")
			{
				Assert.Equal(0, Sfup52.Module1.AddMessage(m, pane, 0, text, 7, none, none, 0, key));
				Assert.Equal(1, Sfup52.Module1.AddMessage(m, pane, 1, text, 8, none, none, 0, key));
				Assert.Equal(1, Sfup52.Module1.RemoveMessage(m, pane, key));
				Assert.Equal(0, Sfup52.Module1.RemoveMessage(m, pane, key));
			}
			Assert.Equal(0, ((ListView)wnd.Controls[0]).Items.Count);
		}
	}
}
