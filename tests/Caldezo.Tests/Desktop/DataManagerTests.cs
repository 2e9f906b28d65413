using System.Linq;
using System.Windows.Forms;
using Caldezo.Data;
using Caldezo.Data.Manager;
using Caldezo.DesktopEngine;
using Xunit;

namespace Caldezo.Tests.Desktop
{
	[Collection("Desktop")]
	public class DataManagerTests
	{
		/// <summary>
		/// The data manager's command opens the domain list of the master database; a row is
		/// edited through the text-box column and the look-up (combo box) column; with another
		/// window open, the list closes.
		/// </summary>
		[Fact]
		public void DomainListEditsARowThroughItsColumnStyles()
		{
			Shell.Clean();
			Shell.Session(() =>
			{
				PrimaryWindowForm window = Shell.StartNew();
				window.GetCommand("Elex.NewSource").ActivateCommand(false);
				window.GetCommand("DataManager.Domains").ActivateCommand(false);
				DataGrid grid = Assert.Single(window.MdiChildren.OfType<frmDomainList>()).Grid;
				TableView domains = (TableView)grid.DataSource;
				Assert.Equal("Caldezo.Expert.ElexApplication", domains[0]["Name"]);
				GridColumnStylesCollection columns = grid.TableStyles[0].GridColumnStyles;

				Caldezo.Data.DataGridTextBoxColumn text = (Caldezo.Data.DataGridTextBoxColumn)columns["DisplayName"];
				grid.CurrentCell = new DataGridCell(0, 1);
				Assert.True(grid.BeginEdit(text, 0));
				text.TextBox.Text = "Knowledge bases";
				Assert.True(grid.EndEdit(text, 0, false));
				Assert.Equal("Knowledge bases", domains[0]["DisplayName"]);

				DataGridComboBoxColumn lookUp = (DataGridComboBoxColumn)columns["UiServiceId"];
				grid.CurrentCell = new DataGridCell(0, 2);
				Assert.True(grid.BeginEdit(lookUp, 0));
				Assert.Equal("Elex", lookUp.ComboBox.Text);
				lookUp.ComboBox.SelectedIndex = lookUp.ComboBox.FindStringExact("Data");
				Assert.True(grid.EndEdit(lookUp, 0, false));
				Assert.Equal(lookUp.ComboBox.SelectedValue, domains[0]["UiServiceId"]);
				Assert.NotEqual(ObjectHandle.Null, domains[0]["UiServiceId"]);
				using (DialogAnswers answers = new DialogAnswers())
				{
					grid.FindForm().Close();
					System.Windows.Forms.Application.DoEvents();
					Assert.Empty(answers.Unexpected);
				}
				Shell.Close();
			});
		}
	
		/// <summary>
		/// The grid starts an edit by a typed key with that text: committing it writes the text.
		/// </summary>
		class TypedColumn : Caldezo.Data.DataGridTextBoxColumn
		{
			public void Type(CurrencyManager source, int row, string text)
			{
				Edit(source, row, new System.Drawing.Rectangle(0, 0, 100, 20), false, text, true);
				Assert.True(Commit(source, row));
			}
		}

		[Fact]
		public void TextTypedIntoACellIsWritten()
		{
			System.Data.DataTable table = new System.Data.DataTable("Notes");
			table.Columns.Add("Name");
			table.Rows.Add("old");
			using (Form form = new Form())
			{
				DataGrid grid = new DataGrid();
				form.Controls.Add(grid);
				DataGridTableStyle style = new DataGridTableStyle();
				style.MappingName = "Notes";
				TypedColumn column = new TypedColumn();
				column.MappingName = "Name";
				style.GridColumnStyles.Add(column);
				grid.TableStyles.Add(style);
				grid.DataSource = table;
				column.Type((CurrencyManager)form.BindingContext[table], 0, "x");
				Assert.Equal("x", table.Rows[0]["Name"]);
			}
		}

		/// <summary>
		/// The grid commits each cell it leaves: a cell left unedited writes nothing, so a number is
		/// not written back as text, a date keeps its time of day and a look-up keeps a value that
		/// is not in its list.
		/// </summary>
		[Fact]
		public void CellsLeftUneditedAreNotWritten()
		{
			System.DateTime date = new System.DateTime(2024, 5, 6, 14, 35, 0);
			System.Data.DataTable table = new System.Data.DataTable("Notes");
			table.Columns.Add("Count", typeof(int));
			table.Columns.Add("Date", typeof(System.DateTime));
			table.Columns.Add("Kind");
			table.Rows.Add(5, date, "gone");
			int writes = 0;
			table.ColumnChanged += delegate { writes++; };
			using (Form form = new Form())
			{
				DataGrid grid = new DataGrid();
				form.Controls.Add(grid);
				DataGridTableStyle style = new DataGridTableStyle();
				style.MappingName = "Notes";
				style.GridColumnStyles.Add(new Caldezo.Data.DataGridTextBoxColumn() { MappingName = "Count" });
				style.GridColumnStyles.Add(new DataGridDatePickerColumn() { MappingName = "Date" });
				style.GridColumnStyles.Add(new DataGridComboBoxColumn() { MappingName = "Kind" });
				grid.TableStyles.Add(style);
				grid.DataSource = table;
				form.Show();
				foreach (System.Windows.Forms.DataGridColumnStyle column in style.GridColumnStyles)
				{
					Assert.True(grid.BeginEdit(column, 0));
					Assert.True(grid.EndEdit(column, 0, false));
				}
				Assert.Equal(0, writes);
				Assert.Equal(date, table.Rows[0]["Date"]);
				Assert.Equal("gone", table.Rows[0]["Kind"]);
			}
		}
	}
}
