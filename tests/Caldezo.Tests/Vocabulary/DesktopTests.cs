/*
 * Drives the desktop shell through its menu commands, with DialogAnswers answering each dialog as
 * it appears. NewDictionary starts the shell, creates a dictionary file and imports four files
 * written in code page 1251, one of which ends with a bad row. The tests then check the grid, a
 * second import, the transform windows, the words list, the export, a reopen and the report
 * window. Export files are read back from the folder beside the program, which is emptied
 * beforehand so that old files cannot pass a check. Dispose closes the windows and the shell and
 * deletes the temporary directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Caldezo.Data;
using Caldezo.Tests.Desktop;
using Caldezo.Vocabulary;
using Caldezo.Vocabulary.Desktop;
using Caldezo.Windows.Forms;
using Xunit;

namespace Caldezo.Tests.Vocabulary
{
	/// <summary>
	/// The vocabulary in the desktop: a new dictionary from the Vocabulary menu, the import of
	/// its four files, and the jobs on it.
	/// </summary>
	[Collection("Desktop")]
	public class DesktopTests : System.IDisposable
	{
		/// <summary>
		/// Every file the tests write or read back goes through this code page, so the Cyrillic
		/// descriptions compare equal after a round trip.
		/// </summary>
		static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);
		readonly string m_Dir = Path.Combine(Path.GetTempPath(), "vocd-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Each table is a semicolon-separated header row followed by two data rows; the export
		/// test expects exactly these lines back.
		/// </summary>
		static readonly string[] Attributes = { "Name;DisplayName;Description", "Pl;множественное;число", "Sg;единственное;число" };
		static readonly string[] Specifiers = { "Name;Attributes;Description", "NPl;Pl;множественное|именительный", "NSg;Sg;единственное|именительный" };
		static readonly string[] Transforms = { "Name;Type;Wordform;Specifier;Flexia", "N1;1;cat;NSg;", "N1;0;cats;NPl;s" };

		public void Dispose()
		{
			// The child windows are disposed first, then the shell is closed with any dialog it
			// raises answered No; Shell.Window is null when a test failed before the shell
			// started.
			foreach (Form form in Shell.Window == null ? new Form[0] : Shell.Window.MdiChildren)
				form.Dispose();
			using (new DialogAnswers(DialogAnswers.Click("No")))
				if (Shell.Window != null) Shell.Window.Close();
			Directory.Delete(m_Dir, true);
		}

		string Write(string name, params string[] lines)
		{
			string path = Path.Combine(m_Dir, name);
			// Lines are joined with CRLF, and the last line gets a CRLF too.
			File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", Cp1251);
			return path;
		}

		/// <summary>
		/// Runs a shell command while the given answers are queued; any dialog recorded as
		/// unexpected fails the test.
		/// </summary>
		static void Run(string command, params Action<Form>[] answers)
		{
			using (DialogAnswers dialogs = new DialogAnswers(answers))
			{
				Shell.Window.GetCommand(command).ActivateCommand(false);
				Assert.Empty(dialogs.Unexpected);
			}
		}

		static T Find<T>(Control form, string name) where T : Control
		{
			// Searches nested controls too; a name that matches nothing throws on the [0] index
			// instead of returning null.
			return (T)form.Controls.Find(name, true)[0];
		}

		static void SetField(Form form, string name, object value)
		{
			// Reads a private instance field of the form by reflection and sets its text, so the
			// dialog's boxes are filled without typing; if the field name is absent, GetValue is
			// called on null.
			object field = form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
			((Control)field).Text = (string)value;
		}

		/// <summary>
		/// Starts the shell, makes a new dictionary and imports the files into it; the transforms
		/// file ends with a bad row, whose error is shown.
		/// </summary>
		VocabularyDatabaseForm NewDictionary(string[] messages)
		{
			Directory.CreateDirectory(m_Dir);
			// Resets the shell's state and starts it, answering No to any dialog raised at
			// start-up.
			Shell.Clean();
			using (new DialogAnswers(DialogAnswers.Click("No")))
				Shell.Start();
			// Creates the Export folder under the shell's directory, then empties the one beside
			// the program.
			Directory.CreateDirectory(Path.Combine(Shell.Directory, "Export"));
			CleanExport();
			string file = Path.Combine(m_Dir, "words.vnn");
			Run("Vocabulary.New", DialogAnswers.NewDatabase(file));
			// Single fails the test unless the command opened exactly one dictionary window.
			VocabularyDatabaseForm vdf = Shell.Window.MdiChildren.OfType<VocabularyDatabaseForm>().Single();

			string attributes = Write("ZlAttributes.csv", Attributes);
			string specifiers = Write("ZlSpecifiers.csv", Specifiers);
			// The appended row is row 4 of the file, counting the header as row 1, which is the
			// row number the import test expects in the failure message.
			string transforms = Write("ZlTransforms.csv", Transforms.Concat(new[] { "X;3;x;NSg;" }).ToArray());
			string statements = Write("ZlStatements.ini", "[N1]", "dog", "fox");
			// the import runs inside the answer to its dialog: its own dialogs are answered from there
			Run("Import", form =>
			{
				// The four file paths go into the import dialog's private text boxes before OK is
				// pressed.
				SetField(form, "textBoxAttributes", attributes);
				SetField(form, "textBoxSpecifiers", specifiers);
				SetField(form, "textBoxTransforms", transforms);
				SetField(form, "textBoxStatements", statements);
				using (DialogAnswers import = new DialogAnswers(DialogAnswers.Click("OK")))
				{
					DialogAnswers.Click("OK")(form);
					// The import's messages are passed back through the array, because the answer
					// is a lambda with no return value.
					messages[0] = string.Join("\n", import.Unexpected);
				}
			});
			return vdf;
		}

		[Fact]
		public void ImportFillsTheTablesAndReportsTheBadRow()
		{
			string[] messages = new string[1];
			VocabularyDatabaseForm vdf = NewDictionary(messages);
			Assert.Contains("Failure in row 4: 'X;3;x;NSg;'", messages[0]);

			// the tables of the dictionary in its grid
			ListBox tables = Find<ListBox>(vdf, "m_lstTables");
			// Selecting a table name in the list rebinds the grid to that table's view.
			tables.SelectedItem = "ZlStatements";
			TableView statements = (TableView)vdf.m_DataGrid1.DataSource;
			// cat is present even though the statements file names only dog and fox, because the
			// transform N1 brings its example base; sorting makes the check independent of row
			// order.
			Assert.Equal(new[] { "cat", "dog", "fox" }, Enumerable.Range(0, statements.Count).Select(i => Convert.ToString(statements[i]["WordBase"])).OrderBy(s => s));
			tables.SelectedItem = "ZlAttributes";
			// There are two attribute rows, because the header line is not imported.
			Assert.Equal(2, ((TableView)vdf.m_DataGrid1.DataSource).Count);
		}
		/// <summary>
		/// WorkInFile, the reader of the import's files: an INI file of LF line ends, with a comment
		/// before its first section and no line end after its last line; a file that another
		/// program holds open for reading.
		/// </summary>
		[Fact]
		public void WorkInFileReadsIniFilesAndFilesOpenElsewhere()
		{
			Directory.CreateDirectory(m_Dir);
			Shell.Clean();
			using (new DialogAnswers(DialogAnswers.Click("No")))
				Shell.Start();
			string ini = Path.Combine(m_Dir, "words.ini");
			// LF line ends, a leading comment and no final line end are the shapes the reader must
			// cope with.
			File.WriteAllText(ini, "; words\n[N1]\ndog\nfox", Cp1251);
			// The open-file dialog that LoadINI raises is answered with this path.
			using (DialogAnswers dialogs = new DialogAnswers(DialogAnswers.OpenFile(ini, null)))
			{
				System.Collections.Hashtable sections = WorkInFile.LoadINI("ini", "*.*|*.*");
				Assert.Empty(dialogs.Unexpected);
				// Section keys keep their brackets, and each holds the lines of its section as
				// strings.
				Assert.Equal(new[] { "dog", "fox" }, ((System.Collections.ArrayList)sections["[N1]"]).Cast<string>());
			}
			// Holds the file open for reading, with read-only sharing, while both loads run, so
			// they succeed only if they open it for reading alone.
			using (new FileStream(ini, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (DialogAnswers dialogs = new DialogAnswers(DialogAnswers.OpenFile(ini, null)))
			{
				// LoadFile takes the path directly and LoadFileText asks for it through the
				// dialog; both texts end with the last word, since the file has no final line end.
				Assert.EndsWith("fox", WorkInFile.LoadFile(ini).FileText);
				Assert.EndsWith("fox", WorkInFile.LoadFileText("ini", "*.*|*.*"));
				Assert.Empty(dialogs.Unexpected);
			}
		}

		/// <summary>
		/// The Export folder beside the program, where the vocabulary writes its files, empty.
		/// </summary>
		static void CleanExport()
		{
			string export = Path.Combine(System.Windows.Forms.Application.StartupPath, "Export");
			// Deletes the files the vocabulary writes so that a test never reads one left by an
			// earlier run, then makes sure the folder exists.
			foreach (string name in new[] { "ZlAttributes.csv", "ZlSpecifiers.csv", "ZlTransforms.csv", "ZlStatements.ini", "ZlWordsList.csv", "ZlWordsList.log", "Report.dup.rpt" })
				File.Delete(Path.Combine(export, name));
			Directory.CreateDirectory(export);
		}

		static string Export(string name)
		{
			return Path.Combine(System.Windows.Forms.Application.StartupPath, "Export", name);
		}

		static string[] Lines(string path)
		{
			// Blank lines are dropped, so trailing line ends do not count.
			return File.ReadAllLines(path, Cp1251).Where(l => l != "").ToArray();
		}

		[Fact]
		public void TransformsAndStatementsImportedAgainAreNotDuplicated()
		{
			VocabularyDatabaseForm vdf = NewDictionary(new string[1]);
			// The same transforms are imported again, with a statements file that repeats dog
			// beside two new words.
			string transforms = Write("Again.csv", Transforms);
			string statements = Write("More.ini", "[N1]", "dog", "wolf", "ow(l)");
			Run("Import", form =>
			{
				SetField(form, "textBoxTransforms", transforms);
				SetField(form, "textBoxStatements", statements);
				using (DialogAnswers import = new DialogAnswers(DialogAnswers.Click("OK")))
				{
					DialogAnswers.Click("OK")(form);
					// No message is expected, because the repeated rows are skipped without
					// complaint.
					Assert.Empty(import.Unexpected);
				}
			});
			// without word structure, a stored base is matched with its brackets left out
			string again = Write("Again.ini", "[N1]", "ow(l)");
			Run("Import", form =>
			{
				SetField(form, "textBoxStatements", again);
				Find<CheckBox>(form, "chkWordStructureSensitive").Checked = false;
				using (new DialogAnswers(DialogAnswers.Click("OK")))
					DialogAnswers.Click("OK")(form);
			});
			using (TableView transformsView = Caldezo.Management.Utilites.GetView(vdf.DomainContext, "ZlTransforms"))
				Assert.Equal(1, transformsView.Count);
			TableView view = (TableView)vdf.m_DataGrid1.DataSource;
			// Five words appear, each once, and ordinal order puts ow(l) before wolf.
			Assert.Equal(new[] { "cat", "dog", "fox", "ow(l)", "wolf" }, Enumerable.Range(0, view.Count).Select(i => Convert.ToString(view[i]["WordBase"])).OrderBy(w => w, StringComparer.Ordinal));
		}

		[Fact]
		public void TransformFormTransformsAnalysesAndLemmatizes()
		{
			VocabularyDatabaseForm vdf = NewDictionary(new string[1]);
			Find<TextBox>(vdf, "m_txtWordForm").Text = "dogs";
			Find<Button>(vdf, "m_btnTransform").PerformClick();
			Find<Button>(vdf, "btnMorphAnalysis").PerformClick();
			Find<Button>(vdf, "btnLemmatize").PerformClick();
			// There is one result window for each of the three buttons.
			string[] results = Shell.Window.MdiChildren.OfType<TransformForm>().Select(f => Find<TextBox>(f, "txtResult").Text).ToArray();
			Assert.Equal(3, results.Length);
			// The transform lists the whole paradigm of dogs, with each specifier and its display
			// name.
			Assert.Contains("dogs; Specifier: NPl (множественное)", results[0]);
			Assert.Contains("dog; Specifier: NSg (единственное)", results[0]);
			Assert.StartsWith("Word: dogs; Specifier=NPl; PrefixTransform=; EndingTransform=N1; Statement=", results[1]);
			Assert.EndsWith("; (множественное)", results[1].TrimEnd());
			Assert.Contains("dog", results[2]);
			Assert.DoesNotContain("dogs", results[2]);
			// the dictionary's commands are off while a result window is active, and on again once they are closed
			Assert.False(Shell.Window.GetCommand("Import").Enabled);
			foreach (TransformForm form in Shell.Window.MdiChildren.OfType<TransformForm>().ToArray())
				form.Close();
			Assert.True(Shell.Window.GetCommand("Import").Enabled);
		}

		[Fact]
		public void CreateWordsListWritesEveryForm()
		{
			NewDictionary(new string[1]);
			Run("CreateWordsList", DialogAnswers.Click("OK"));
			// Each statement is written in both forms: the NSg flexia is empty and the NPl flexia
			// appends s, so fox gives fox and foxs.
			Assert.Equal(new[] { "cat", "cats", "dog", "dogs", "fox", "foxs" }, Lines(Export("ZlWordsList.csv")));
		}

		[Fact]
		public void ExportWritesTheImportedFiles()
		{
			NewDictionary(new string[1]);
			Run("Export", DialogAnswers.Click("OK"), DialogAnswers.Click("OK"));
			Assert.Equal(Attributes, Lines(Export("ZlAttributes.csv")));
			Assert.Equal(Specifiers, Lines(Export("ZlSpecifiers.csv")));
			Assert.Equal(Transforms, Lines(Export("ZlTransforms.csv")));
			// The statements come back under the section [;N1] rather than the [N1] they were read
			// from, with cat coming from the transform's example.
			Assert.Equal(new[] { "[;N1]", "cat", "dog", "fox" }, Lines(Export("ZlStatements.ini")));
		}

		[Fact]
		public void ADictionaryOpensAgain()
		{
			VocabularyDatabaseForm vdf = NewDictionary(new string[1]);
			string file = vdf.DomainContext.FileName;
			// Closing the window and opening the file again checks that the imported data was
			// stored, not just held by the open form.
			vdf.Close();
			Run("Open", DialogAnswers.OpenFile(file, "Caldezo Database files (*.vnn)"));
			vdf = Shell.Window.MdiChildren.OfType<VocabularyDatabaseForm>().Single();
			Find<TextBox>(vdf, "m_txtWordForm").Text = "foxs";
			Find<Button>(vdf, "btnLemmatize").PerformClick();
			Assert.Contains("fox", Find<TextBox>(Shell.Window.MdiChildren.OfType<TransformForm>().Single(), "txtResult").Text);
		}

		[Fact]
		public void ReportFormSavesItsLines()
		{
			Directory.CreateDirectory(m_Dir);
			CleanExport();
			// The second argument becomes part of the file name: .dup gives Report.dup.rpt in the
			// Export folder.
			using (ReportForm report = new ReportForm(new System.Collections.ArrayList { "WordBase = a", "WordBase = b" }, ".dup"))
			{
				report.Show();
				using (new DialogAnswers(DialogAnswers.Click("OK")))
					Find<Button>(report, "btnSave").PerformClick();
			}
			Assert.Equal(new[] { "WordBase = a", "WordBase = b" }, Lines(Export("Report.dup.rpt")));
		}
	}
}
