/*
 * Hooks the Elex editor windows into the host application's menu commands and creates new Elex
 * databases. ComponentActivated switches the Compile and Calculate commands to match the active
 * window. CreateDocument runs the create-database dialog and builds a domain context from its
 * settings. It then registers the domain with ElexApplication.Instance, imports the bundled
 * database from a folder next to the assembly, and opens an ElexDatabase window on that workspace.
 */
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using Caldezo;
using Caldezo.Management;
using Caldezo.Runtime;
using Caldezo.Runtime.Extension;
using Caldezo.Integrator;
using Caldezo.Data;
using Caldezo.Windows.Forms;
using Caldezo.Elex.Specialized;

using CInterop = Caldezo.Runtime.CInterop;
using Application = Caldezo.Windows.Forms.Application;
using ArrayList       = System.Collections.ArrayList;
using IDataReader     = System.Data.IDataReader;
using IDbCommand      = System.Data.IDbCommand;
using IDbTransaction  = System.Data.IDbTransaction;
using OleDbCommand    = System.Data.OleDb.OleDbCommand;
using Caldezo.Windows.Forms.Reflection;

namespace Caldezo.Expert
{
	public class ElexAppUiService : UiServiceDescriptor
	{
		static ElexAppUiService() 
		{
			// The static constructor runs once, before the first instance or static member of this
			// class is used, so the registration is done before CreateDocument builds any
			// workspace.
			Caldezo.Runtime.Extension.KernelObjectKindId.Register();
		}

		public ElexAppUiService( )
		{}


		public override void ComponentActivated(object component)
		{
			base.ComponentActivated(component);
			IPrimaryWindow w = Application.Instance.PrimaryWindow;
			IUiControl compile   = w.GetCommand("Compile");
			IUiControl calculate = w.GetCommand("Calculate");

			// An editor window enables only Compile and a database window only Calculate; any
			// other component, null included, turns both off.
			if (component is SourceEditor )
			{
				compile.Enabled = true;
				calculate.Enabled = false;
			}
			else if (component is ElexDatabase)
			{
				compile.Enabled = false;
				calculate.Enabled = true;
			}
			else 
			{
				compile.Enabled = false;
				calculate.Enabled = false;
			}
		}

		#region Opening & Creating Source
		public static ElexDatabase CreateDocument()
		{
			CreateDatabase dlg = new CreateDatabase(CreateDatabaseOptions.None);
			dlg.DomainName = "Caldezo.Expert.ElexApplication";
			dlg.ClusterFrameSize = 4;
			dlg.Versioning = true;

			if (dlg.ShowDialog(Application.Instance.PrimaryWindow) == DialogResult.OK)
			{
				// The import folder is resolved against this assembly's directory, not the working
				// directory, e.g. an assembly in dir gives dir\Elex\Import\elexdb.
				string importPath =Path.Combine( Path.GetDirectoryName( typeof(ElexAppUiService).Assembly.Location ), "Elex\\Import\\elexdb" );
				IContextService ctx = new SimpleContextService( Application.Instance, dlg.ClusterFileName, null, dlg.ClusterFrameSize, dlg.Versioning, importPath,true );
				IWorkspace w = ctx.InitContext(dlg.ClusterFileName,dlg.DomainName);
				DomainContext c = ((IConnector)w).Component as DomainContext;
				
				// The domain is added to the application before ImportDatabase fills it, and the
				// window is opened only after the import.
				ElexApplication.Instance.AddDomain( c );	
				ctx.ImportDatabase( c, true);
				dlg.Dispose();
				return OpenDocument(c);
			}
			// On cancel the dialog is disposed and null is returned, which SourceEditor.Compile
			// checks before compiling.
			dlg.Dispose();
			return null;
		}

		private static ElexDatabase OpenDocument(DomainContext c)
		{
			ElexDatabase ex = new ElexDatabase();
			// The window is bound to the new context's workspace through a SurrogateComposite
			// connector before it is shown.
			ex.SetConnector(SerializeDirection.Output, new SurrogateComposite(c.Workspace) );
			
			ex.MdiParent = Application.Instance.PrimaryWindow ;
			ex.Show();
			return ex;			
		}


		private void OpenSource(string fileName)
		{
			// The whole file is read into the editor, and the reader is closed when the using
			// block ends, after the window is shown.
			using (StreamReader r = new StreamReader(fileName))
			{
				SourceEditor e = new SourceEditor();
				e.MdiParent = Application.Instance.PrimaryWindow;
				e.SourceText = r.ReadToEnd();
				e.Show();
			}
		}


		private void CreateSource()
		{
			SourceEditor e = new SourceEditor();
			e.MdiParent = Application.Instance.PrimaryWindow;
			e.SourceText = "";
			e.Show();
		}


		#endregion

	}
}
