/*
 * Exercises the integrator's database layer without windows. TestApplication opens a database
 * file, optionally built from an XML template, and each test reads and writes tables through
 * TableView objects fetched by name from the master context. The tests cover the tables of a new
 * file, rows kept across shutdown and reopen, a template with an empty field, export and import
 * into a new file, adding to a vector view, and merging a file whose row is renumbered. Every
 * application is shut down before its file is reopened, and each test's temp directory is deleted
 * in Dispose.
 */
using System;
using System.Collections;
using System.IO;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Management;
using Xunit;

namespace Caldezo.Tests.Integrator
{
	/// <summary>
	/// The smallest application over a SimpleContextFactory: its database file and its template.
	/// </summary>
	class TestApplication : Caldezo.Integrator.Application
	{
		/// <summary>
		/// Database file path, template path (empty string for none) and merge flag, all handed to
		/// the factory.
		/// </summary>
		string m_File, m_Template;
		bool m_Merge;

		public TestApplication(string file, string template, bool merge)
		{
			m_File = file;
			m_Template = template;
			m_Merge = merge;
		}

		protected override IContextFactory CreateContextFactory()
		{
			// Only the file, template and merge flag vary between tests; the other arguments are
			// fixed.
			return new SimpleContextFactory(this, m_File, null, 4, false, m_Template, m_Merge);
		}

		public override DomainContext CreateMasterContext(string domainName, bool creating) { return null; }

		/// <summary>
		/// Any exception the application reports is rethrown with its source as message, so it
		/// fails the running test.
		/// </summary>
		public override void ProcessException(Exception ex, string source) { throw new Exception(source, ex); }

		public static TestApplication Open(string file, string template = null, bool merge = false)
		{
			// A null template becomes the empty string before reaching the factory; Initialize
			// must run before MasterContext is used.
			TestApplication app = new TestApplication(file, template ?? "", merge);
			app.Initialize();
			return app;
		}
	}

	public class DatabaseTests : System.IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own directory, removed
		/// with its contents by Dispose.
		/// </summary>
		string m_Dir = Path.Combine(Path.GetTempPath(), "caldezo-" + Guid.NewGuid().ToString("N"));

		public DatabaseTests() { Directory.CreateDirectory(m_Dir); }
		public void Dispose() { Directory.Delete(m_Dir, true); }

		string PathOf(string name) { return Path.Combine(m_Dir, name); }

		/// <summary>
		/// Collects one field from every row in view order, so the assertions compare positions;
		/// callers sort when order is not relied on.
		/// </summary>
		static ArrayList Column(TableView view, string name)
		{
			ArrayList values = new ArrayList();
			for (int i = 0; i < view.Count; i++) values.Add(view[i][name]);
			return values;
		}

		[Fact]
		public void NewDatabaseListsItsTables()
		{
			// A file that does not exist yet, opened with no template, holds exactly the five
			// tables checked below, compared sorted.
			TestApplication app = TestApplication.Open(PathOf("new.db"));
			using (TableView tables = Caldezo.Management.Utilites.GetView(app.MasterContext, "Tables"))
			{
				ArrayList names = Column(tables, "Name");
				names.Sort();
				Assert.Equal(new object[] { "Attributes", "Fields", "Messages", "Tables", "Types" }, names.ToArray());
			}
			using (TableView attributes = Caldezo.Management.Utilites.GetView(app.MasterContext, "Attributes"))
				Assert.Contains("ReadOnly", Column(attributes, "Name").ToArray());
			Assert.Equal(Caldezo.Specialized.Concepts.ReadOnlyAttribute,
				Caldezo.Management.Utilites.ResolveHandle(app.MasterContext, "Attributes", "Name", "ReadOnly"));
			// A name with no matching row resolves to ObjectHandle.Null rather than throwing.
			Assert.Equal(ObjectHandle.Null, Caldezo.Management.Utilites.ResolveHandle(app.MasterContext, "Components", "Name", "x"));
			app.Shutdown();
		}

		[Fact]
		public void RowsComeBackAfterReopen()
		{
			string file = PathOf("rows.db");
			TestApplication app = TestApplication.Open(file);
			ObjectHandle added;
			using (TableView messages = Caldezo.Management.Utilites.GetView(app.MasterContext, "Messages"))
			{
				// The new row counts at once; its handle is kept to compare after the reopen.
				ComponentItemView row = messages.AddNew();
				row["Name"] = "Open";
				row["Description"] = "Opens a file";
				added = row.ObjectHandle;
				Assert.Equal(1, messages.Count);
			}
			// The application must be shut down before the same file is opened again.
			app.Shutdown();

			app = TestApplication.Open(file);
			using (TableView messages = Caldezo.Management.Utilites.GetView(app.MasterContext, "Messages"))
			{
				Assert.Equal(1, messages.Count);
				Assert.Equal(added, messages[0].ObjectHandle);
				Assert.Equal("Open", messages[0]["Name"]);
				Assert.Equal("Opens a file", messages[0]["Description"]);
				// A field never set reads back as DBNull.Value, not as null or an empty string.
				Assert.Equal(DBNull.Value, messages[0]["DisplayName"]);
				// The stored row is backed by a MessageDescriptor component.
				Assert.IsType<Caldezo.Reflection.MessageDescriptor>(messages[0].GetComposite().Component);
			}
			app.Shutdown();
		}

		// A template as one would write it by hand: a Notes table with a Priority column, two rows,
		// the second with its Priority left empty; its columns name Description by lookup.
		const string NotesTemplate = @"<?xml version='1.0'?>
<!DOCTYPE vnpidb>
<workspace sequence='1100' SectorGround='1'>
  <warden GroundHandle='1'>
    <item PlasmaHandle='1001' GroundHandle='10'/>
    <item PlasmaHandle='1002' GroundHandle='20'/>
    <item PlasmaHandle='1003' GroundHandle='30'/>
    <item PlasmaHandle='1004' GroundHandle='40'/>
    <item PlasmaHandle='19' GroundHandle='50'/>
    <item PlasmaHandle='17' GroundHandle='60'/>
  </warden>
  <!-- the Priority attribute, an Int32 -->
  <warden GroundHandle='10' TypeId='9'><item PlasmaHandle='5' GroundHandle='11'/><item PlasmaHandle='12' GroundHandle='12'/></warden>
  <scalar GroundHandle='11' Type='System.String'>Priority</scalar>
  <scalar GroundHandle='12' Type='Caldezo.ObjectHandle'>27</scalar>
  <warden GroundHandle='20' TypeId='16'>
    <item PlasmaHandle='5' GroundHandle='21'/><item PlasmaHandle='12' GroundHandle='22'/>
    <item PlasmaHandle='7' GroundHandle='23'/><item PlasmaHandle='8' GroundHandle='24'/>
  </warden>
  <scalar GroundHandle='21' Type='System.String'>Notes</scalar>
  <scalar GroundHandle='22' Type='Caldezo.ObjectHandle'>10</scalar>
  <warden GroundHandle='23'><item PlasmaHandle='4'/><item PlasmaHandle=""?Attributes.Name='Description'""/><item PlasmaHandle='1001'/></warden>
  <warden GroundHandle='24'><item PlasmaHandle='1003'/><item PlasmaHandle='1004'/></warden>
  <warden GroundHandle='30' TypeId='10'><item PlasmaHandle='6' GroundHandle='31'/><item PlasmaHandle='1001' GroundHandle='32'/></warden>
  <scalar GroundHandle='31' Type='System.String'>first</scalar>
  <scalar GroundHandle='32' Type='System.Int32'>5</scalar>
  <warden GroundHandle='40' TypeId='10'><item PlasmaHandle='6' GroundHandle='41'/><item PlasmaHandle='1001' GroundHandle='42'/></warden>
  <scalar GroundHandle='41' Type='System.String'>second</scalar>
  <scalar GroundHandle='42' Type='System.Int32'></scalar>
  <warden GroundHandle='50'><item PlasmaHandle='8' GroundHandle='51'/></warden>
  <warden GroundHandle='51'><item PlasmaHandle='1002'/></warden>
  <warden GroundHandle='60'><item PlasmaHandle='8' GroundHandle='61'/></warden>
  <warden GroundHandle='61'><item PlasmaHandle='1001'/></warden>
</workspace>";

		[Fact]
		public void TemplateWithAnEmptyFieldMakesItsTable()
		{
			string template = PathOf("notes.xml");
			File.WriteAllText(template, NotesTemplate);
			TestApplication app = TestApplication.Open(PathOf("notes.db"), template);
			using (TableView notes = Caldezo.Management.Utilites.GetView(app.MasterContext, "Notes"))
			{
				Assert.Equal(new object[] { "first", "second" }, Column(notes, "Description").ToArray());
				// The second row's empty Int32 scalar reads as DBNull.Value, and writing 7 to it
				// then reads back as the int.
				Assert.Equal(new object[] { 5, DBNull.Value }, Column(notes, "Priority").ToArray());
				notes[1]["Priority"] = 7;
				Assert.Equal(7, notes[1]["Priority"]);
			}
			// Priority keeps the handle the template gave it, 1001, instead of a newly allocated
			// one.
			Assert.Equal(new ObjectHandle(1001), Caldezo.Management.Utilites.ResolveHandle(app.MasterContext, "Attributes", "Name", "Priority"));
			app.Shutdown();
		}

		[Fact]
		public void ExportedDatabaseImportsIntoANewOne()
		{
			string template = PathOf("notes.xml"), exported = PathOf("export.xml");
			File.WriteAllText(template, NotesTemplate);
			TestApplication app = TestApplication.Open(PathOf("a.db"), template);
			using (TableView notes = Caldezo.Management.Utilites.GetView(app.MasterContext, "Notes"))
				notes.AddNew()["Description"] = "third";
			using (System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(exported, System.Text.Encoding.UTF8))
				Caldezo.Management.Utilites.ExportDatabase(app.MasterContext.Workspace, xw, true);
			app.Shutdown();

			// The exported file seeds a second database file, so what follows reads the import,
			// not the first file reopened.
			app = TestApplication.Open(PathOf("b.db"), exported);
			using (TableView notes = Caldezo.Management.Utilites.GetView(app.MasterContext, "Notes"))
			{
				Assert.Equal(new object[] { "first", "second", "third" }, Column(notes, "Description").ToArray());
				Assert.Equal(new object[] { 5, DBNull.Value, DBNull.Value }, Column(notes, "Priority").ToArray());
				// a handle given out after the import is none of the imported ones
				ArrayList handles = Column(notes, "ObjectHandle");
				Assert.DoesNotContain(notes.AddNew().ObjectHandle, handles.ToArray());
			}
			using (TableView tables = Caldezo.Management.Utilites.GetView(app.MasterContext, "Tables"))
				Assert.Equal(6, tables.Count);
			app.Shutdown();
		}

		[Fact]
		public void VectorTakesANewRowByItsObjectHandle()
		{
			TestApplication app = TestApplication.Open(PathOf("vector.db"));
			ObjectHandle readOnly = Caldezo.Specialized.Concepts.ReadOnlyAttribute;
			using (TableView tables = Caldezo.Management.Utilites.GetView(app.MasterContext, "Tables"))
			{
				// Find locates the Messages row by its Name property; its SelectedAttributes field
				// is read as a VectorView below.
				ComponentItemView messages = tables[tables.Find(tables.GetItemProperties(null)["Name"], "Messages")];
				int count;
				using (VectorView columns = messages["SelectedAttributes"] as VectorView)
				{
					count = columns.Count;
					int added = -1;
					// Only the first ListChanged index is kept, so events raised by setting the
					// handle cannot overwrite it; AddNew must report index count, the end of the
					// list.
					columns.ListChanged += delegate(object sender, System.ComponentModel.ListChangedEventArgs e) { if (added < 0) added = e.NewIndex; };
					ComponentItemView column = columns.AddNew();
					Assert.Equal(count, added);
					Assert.Same(column, columns[count]);
					// Setting the row's ObjectHandle field is what the second view must find:
					// count+1 entries, ReadOnlyAttribute among them.
					column[Caldezo.Specialized.KnownNames.ObjectHandle] = readOnly;
				}
				// A fresh view shows the addition was stored, not merely held by the first view.
				using (VectorView columns = messages["SelectedAttributes"] as VectorView)
				{
					Assert.Equal(count + 1, columns.Count);
					Assert.True(columns.ContainsObject(readOnly));
				}
			}
			app.Shutdown();
		}

		[Fact]
		public void MergeFileAddsARowWithANewHandle()
		{
			string template = PathOf("notes.xml");
			File.WriteAllText(template, NotesTemplate);
			TestApplication app = TestApplication.Open(PathOf("merge.db"), template);
			// the row 1003 of the file goes into the Notes table found by name, under a new handle
			const string merge = @"<workspace sequence='1' SectorGround='1'>
  <warden GroundHandle='1'><item PlasmaHandle='1003' GroundHandle='2'/><item PlasmaHandle='19' GroundHandle='3'/></warden>
  <warden GroundHandle='2' TypeId='10'><item PlasmaHandle='6' GroundHandle='4'/></warden>
  <scalar GroundHandle='4' Type='System.String'>merged</scalar>
  <warden GroundHandle='3'><item PlasmaHandle='8' GroundHandle='5'/></warden>
  <warden GroundHandle='5'><item PlasmaHandle=""?Tables.Name='Notes'"" GroundHandle='6'/></warden>
  <warden GroundHandle='6'><item PlasmaHandle='8' GroundHandle='7'/></warden>
  <warden GroundHandle='7'><item PlasmaHandle='1003'/></warden>
</workspace>";
			using (System.Xml.XmlTextReader xr = new System.Xml.XmlTextReader(new StringReader(merge)))
				Caldezo.Management.Utilites.ImportDatabase(app.MasterContext.Workspace, xr, new Hashtable());
			using (TableView notes = Caldezo.Management.Utilites.GetView(app.MasterContext, "Notes"))
			{
				// The merged row comes after the template's two rows.
				Assert.Equal(new object[] { "first", "second", "merged" }, Column(notes, "Description").ToArray());
				Assert.NotEqual(new ObjectHandle(1003), notes[2].ObjectHandle);
				// The next AddNew gets a handle other than the merged row's, so new handles do not
				// collide with it.
				Assert.NotEqual(notes[2].ObjectHandle, notes.AddNew().ObjectHandle);
			}
			app.Shutdown();
		}
	}
}
