using System.IO;
using System.Linq;
using Caldezo.DesktopEngine;
using Caldezo.Expert;
using Caldezo.Windows.Forms;
using Xunit;
using WinApplication = Caldezo.Windows.Forms.Application;

namespace Caldezo.Tests.Desktop
{
	[Collection("Desktop")]
	public class ShellTests
	{
		/// <summary>
		/// A first start makes the master database from Import/*.xvnn and shows its commands;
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
				Assert.Equal(new[] { "File", "Elex", "Vocabulary", "Data" }, window.Menu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Select(m => m.Text));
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
	
		/// <summary>
		/// Open hands a file of a registered type (a rule source) to its service, and a
		/// database to the service of its domain (a knowledge base to Elex).
		/// </summary>
		[Fact]
		public void OpenRoutesAFileOfARegisteredTypeAndADatabaseToTheirServices()
		{
			string dir = Shell.TempDirectory();
			string rules = Path.Combine(dir, "rules.elex"), knowledgeBase = Path.Combine(dir, "kb.vnn");
			File.WriteAllText(rules, "out a :- b.");
			Shell.Clean();
			Shell.Session(() =>
			{
				PrimaryWindowForm window = Shell.StartNew();
				using (new DialogAnswers(DialogAnswers.OpenFile(rules, null)))
					window.GetCommand("Open").ActivateCommand(false);
				Assert.Equal("out a :- b.", Assert.Single(window.MdiChildren.OfType<SourceEditor>()).SourceText);

				using (new DialogAnswers(DialogAnswers.NewDatabase(knowledgeBase)))
					ElexAppUiService.CreateDocument().Close();
				Assert.Empty(window.MdiChildren.OfType<ElexDatabase>());

				using (DialogAnswers answers = new DialogAnswers(DialogAnswers.OpenFile(knowledgeBase, "Caldezo Database files (*.vnn)")))
				{
					window.GetCommand("Open").ActivateCommand(false);
					Assert.Empty(answers.Unexpected);
				}
				Assert.Single(window.MdiChildren.OfType<ElexDatabase>());
				Shell.Close();
			});
		}
	
		/// <summary>
		/// Tray mode: the icon's menu hides and shows the window, and Exit asks to save the
		/// master database, exports it and takes the icon away.
		/// </summary>
		[Fact]
		public void TrayMenuShowsHidesAndExits()
		{
			Shell.Clean();
			Shell.Session(() =>
			{
				using (new DialogAnswers(DialogAnswers.Click("No")))
					new BackgroundListener(typeof(Caldezo.DesktopEngine.Application), typeof(Caldezo.Integrator.DomainContext), typeof(PrimaryWindowForm));
				Caldezo.DesktopEngine.Application application = (Caldezo.DesktopEngine.Application)WinApplication.Instance;
				Assert.True(application.Show());
				System.Windows.Forms.NotifyIcon icon = application.NotifyIcon;
				Assert.Equal("Caldezo", icon.Text);
				System.Windows.Forms.MenuItem[] menu = icon.ContextMenu.MenuItems.Cast<System.Windows.Forms.MenuItem>().ToArray();
				Assert.Equal(new[] { "Show", "Hide", "Exit" }, menu.Select(m => m.Text));

				menu[1].PerformClick();
				Assert.False(application.Visible);
				menu[0].PerformClick();
				Assert.True(application.Visible);

				using (DialogAnswers answers = new DialogAnswers(DialogAnswers.Click("Yes")))
				{
					menu[2].PerformClick();
					Assert.Equal(new[] { "Save System Database" }, answers.Captions);
				}
				Assert.False(icon.Visible);
				Assert.Null(application.PrimaryWindow);
			});
			Assert.True(File.Exists(Path.Combine(Shell.Directory, "Export", "export.xvnn")));
		}
	}
}
