using System.IO;
using System.Linq;
using Caldezo.DesktopEngine;
using Caldezo.Windows.Forms;
using Xunit;
using WinApplication = Caldezo.Windows.Forms.Application;

namespace Caldezo.Tests.Desktop
{
	[Collection("Desktop")]
	public class ShellTests
	{
		/// <summary>
		/// D1: a first start makes the master database from Import/*.xvnn and shows its commands;
		/// closing asks to save and exports; a second start opens the saved database.
		/// </summary>
		[Fact]
		public void StartBuildsTheCommandsOfTheMasterDatabaseAndClosingAsksToSave()
		{
			Shell.Clean();
			Shell.Session(() =>
			{
				using (DialogAnswers answers = new DialogAnswers(DialogAnswers.Click("No")))
				{
					Shell.Start();
					Assert.Equal(new[] { "Save System Database" }, answers.Captions);
					Assert.Empty(answers.Unexpected);
				}
				PrimaryWindowForm window = Shell.Window;
				Assert.True(window.IsMdiContainer);
				Assert.Equal(new[] { "File", "Elex", "Data" }, window.Menu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Select(m => m.Text));
				Assert.True(window.GetCommand("Open").Enabled);
				Assert.False(window.GetCommand("Elex.Compile").Enabled);
				Assert.Equal(new[] { window.GetCommand("Open"), window.GetCommand("DataManager.Domains") }, window.GetCommands("Open"));

				// As the window's close box does: Form.Close, which the window may refuse.
				using (DialogAnswers answers = new DialogAnswers(DialogAnswers.Click("Yes")))
				{
					((System.Windows.Forms.Form)window).Close();
					Assert.Equal(new[] { "Save System Database" }, answers.Captions);
				}
				Assert.Null(WinApplication.Instance.PrimaryWindow);
			});
			Assert.True(File.Exists(Path.Combine(Shell.Directory, "Export", "export.xvnn")));

			// The Import file is still there (its import was not saved at start): the second start
			// asks whether to load it again; without it the saved database has the commands.
			Shell.Session(() =>
			{
				using (DialogAnswers answers = new DialogAnswers(DialogAnswers.Click("No")))
				{
					Shell.Start();
					Assert.Equal(new[] { "Load New Components" }, answers.Captions);
				}
				Assert.NotNull(Shell.Window.GetCommand("Elex.Compile"));
				using (new DialogAnswers())
					((System.Windows.Forms.Form)Shell.Window).Close();
			});
		}
	}
}
