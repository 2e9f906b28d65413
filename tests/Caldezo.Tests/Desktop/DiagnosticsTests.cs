/*
 * Drives two diagnostic windows in a desktop session started on a new master database. The trace
 * window must show lines traced from its own thread and from a worker thread. The emergency
 * configurator is bound to the master workspace and driven button by button. Each test ends with
 * Shell.Close so the session's thread can finish.
 */
using System.Linq;
using System.Windows.Forms;
using Caldezo.Data;
using Caldezo.DesktopEngine;
using Caldezo.DesktopEngine.Diagnostics;
using Caldezo.Integrator;
using Xunit;
using WinApplication = Caldezo.Windows.Forms.Application;

namespace Caldezo.Tests.Desktop
{
	[Collection("Desktop")]
	public class DiagnosticsTests
	{
		/// <summary>
		/// First throws when nothing matches, which fails the test; buttons are matched by caption,
		/// text boxes by Name.
		/// </summary>
		static T Find<T>(Control parent, string text) where T : Control
		{
			return DialogAnswers.All(parent).OfType<T>().First(c => c.Text == text || c.Name == text);
		}

		/// <summary>
		/// The trace window, a child of the primary window, shows what is traced while it is open.
		/// </summary>
		[Fact]
		public void TraceWindowShowsTraceLines()
		{
			Shell.Clean();
			Shell.Session(() =>
			{
				PrimaryWindowForm window = Shell.StartNew();
				TraceWindowForm.ShowWindow();
				// The second call must not open another trace window, as the Single check below
				// requires.
				TraceWindowForm.ShowWindow();
				TraceWindowForm trace = Assert.Single(window.MdiChildren.OfType<TraceWindowForm>());
				System.Diagnostics.Trace.WriteLine("a trace line");
				Assert.Contains("a trace line", Find<TextBox>(trace, "txtActivity").Text);
				// A worker thread's line reaches the text box through the window's thread.
				System.Exception failure = null;
				// With the check on, a worker writing to the text box directly would throw; the
				// catch keeps that for Assert.Null, and the old setting is restored after Join.
				bool check = Control.CheckForIllegalCrossThreadCalls;
				Control.CheckForIllegalCrossThreadCalls = true;
				System.Threading.Thread worker = new System.Threading.Thread(() =>
				{
					try { System.Diagnostics.Trace.WriteLine("a worker's line"); }
					catch (System.Exception ex) { failure = ex; }
				});
				worker.Start();
				worker.Join();
				Control.CheckForIllegalCrossThreadCalls = check;
				Assert.Null(failure);
				// Pumps the queued call that carries the worker's line onto the text box.
				System.Windows.Forms.Application.DoEvents();
				Assert.Contains("a worker's line", Find<TextBox>(trace, "txtActivity").Text);
				Find<Button>(trace, "Close").PerformClick();
				// Tracing after the window has closed must raise nothing, or the session rethrows
				// it.
				System.Diagnostics.Trace.WriteLine("after closing");
				Shell.Close();
			});
		}

		/// <summary>
		/// The emergency configurator over the master database: collect, report, export to
		/// XML and import it back, a transaction rolled back, the Tables tab.
		/// </summary>
		[Fact]
		public void EmergencyConfiguratorWorksOnTheMasterDatabase()
		{
			Shell.Clean();
			Shell.Session(() =>
			{
				PrimaryWindowForm window = Shell.StartNew();
				DomainContext master = WinApplication.Instance.MasterContext;
				EmergencyConfigurator configurator = new EmergencyConfigurator();
				configurator.SetConnector(SerializeDirection.In, new Caldezo.Runtime.SurrogateComposite(master.Workspace));
				configurator.Show();
				Assert.True(Find<CheckBox>(configurator, "Has Changes").Checked);
				TextBox report = Find<TextBox>(configurator, "txtReport");

				Find<Button>(configurator, "Collect").PerformClick();
				Find<Button>(configurator, "Report").PerformClick();
				// Report fills txtReport; Export then puts XML with a workspace element into it,
				// which Import reads back.
				Assert.NotEqual("", report.Text);
				Find<Button>(configurator, "Export").PerformClick();
				Assert.Contains("<workspace", report.Text);
				Find<Button>(configurator, "Import").PerformClick();

				Find<Button>(configurator, "Begin Tran").PerformClick();
				using (TableView domains = Caldezo.Management.Utilites.GetView(master, "DomainContexts"))
					domains[0]["DisplayName"] = "changed";
				// The change was made through a view disposed before Rollback, so a new view reads
				// the shipped name again.
				Find<Button>(configurator, "Rollback Tran").PerformClick();
				using (TableView domains = Caldezo.Management.Utilites.GetView(master, "DomainContexts"))
					Assert.Equal("Elex knowledge base", domains[0]["DisplayName"]);
				Find<Button>(configurator, "Begin Tran").PerformClick();
				Find<Button>(configurator, "Commit Tran").PerformClick();

				TabControl tabs = Find<TabControl>(configurator, "tabControl1");
				// Once the second tab is selected, dgTables holds a TableSet whose list is the
				// TableView of the database's tables.
				tabs.SelectedIndex = 1;
				DataGrid tables = Find<DataGrid>(configurator, "dgTables");
				TableView view = (TableView)((TableSet)tables.DataSource).GetList();
				Assert.Contains("UiCommands", Enumerable.Range(0, view.Count).Select(i => view[i]["Name"]));
				configurator.Close();
				// Closing the configurator unbinds the grid.
				Assert.Null(tables.DataSource);
				Shell.Close();
			});
		}
	}
}
