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
			return new SimpleContextFactory(this, m_File, null, 4, false, m_Template, m_Merge);
		}

		public override DomainContext CreateMasterContext(string domainName, bool creating) { return null; }

		public override void ProcessException(Exception ex, string source) { throw new Exception(source, ex); }

		public static TestApplication Open(string file, string template = null, bool merge = false)
		{
			TestApplication app = new TestApplication(file, template ?? "", merge);
			app.Initialize();
			return app;
		}
	}

	public class DatabaseTests : System.IDisposable
	{
		string m_Dir = Path.Combine(Path.GetTempPath(), "caldezo-" + Guid.NewGuid().ToString("N"));

		public DatabaseTests() { Directory.CreateDirectory(m_Dir); }
		public void Dispose() { Directory.Delete(m_Dir, true); }

		string PathOf(string name) { return Path.Combine(m_Dir, name); }

		static ArrayList Column(TableView view, string name)
		{
			ArrayList values = new ArrayList();
			for (int i = 0; i < view.Count; i++) values.Add(view[i][name]);
			return values;
		}

		[Fact]
		public void NewDatabaseListsItsTables()
		{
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
			Assert.Equal(ObjectHandle.Null, Caldezo.Management.Utilites.ResolveHandle(app.MasterContext, "Components", "Name", "x"));
			app.Shutdown();
		}
	}
}
