/*
 * Routes the application's Open and New commands to MDI child windows, and keeps the Elex Compile
 * and Calculate commands in step with whichever child is active. Opening a domain context produces
 * an ElexDatabase form, which is reset and then filled with its questions. Opening a file name
 * loads that file's text into a SourceEditor, and New opens an empty editor. CreateDocument asks
 * the user for a new database through a dialog, builds and imports it, registers the domain with
 * ElexApplication and shows it in a window; SourceEditor.Compile relies on it.
 */
using Caldezo;
using Caldezo.Data;
using Caldezo.Management;
using Caldezo.Runtime;
using Caldezo.Runtime.Extension;
using Caldezo.Windows.Forms;
using Caldezo.Specialized;
using Caldezo.Windows.Forms.Reflection;
using Caldezo.Windows.Forms.IO;
using Caldezo.Integrator;
using Caldezo.Reflection;
using System.Windows.Forms;

using System.IO;


namespace Caldezo.Expert
{
	public class ElexAppUiService : UiServiceDescriptor
	{
		/// <summary>
		/// Runs once per process, before the first instance is built or the static CreateDocument
		/// is first called.
		/// </summary>
		static ElexAppUiService()
		{
			Caldezo.Runtime.Extension.KernelObjectKindId.Register();
		}

		public ElexAppUiService()
		:
		base()
		{
		}

		/// <summary>
		/// Open shows a knowledge base (a database of the Elex domain) or a rule source file, New
		/// starts an empty source; Compile and Calculate reach the active window through the base.
		/// </summary>
		public override bool CommandActivated(IConnector message, object sender, object argument)
		{
			// The message's component is cast directly, so a component that is not a
			// MessageDescriptor throws InvalidCastException here.
			switch (((MessageDescriptor)message.Component).Name)
			{
				case "Open":
					if (argument is DomainContextEventArgs)
					{
						ElexDatabase document = OpenDocument(((DomainContextEventArgs)argument).DomainContext);
						// PreInit clears any rows and refreshes the knowledge base cache, so
						// RefreshQuestions then builds rows from current data.
						document.PreInit();
						document.RefreshQuestions();
						return true;
					}
					if (argument is FileNameEventArgs)
					{
						OpenSource(((FileNameEventArgs)argument).FileName);
						return true;
					}
					// An Open with any other argument type falls through to the base handler, as
					// every other command does.
					break;
				case "New":
					CreateSource();
					return true;
			}
			return base.CommandActivated(message, sender, argument);
		}

		public override void ComponentActivated(object component)
		{
			// The base handles activation first; the command states below are then set on top of
			// it.
			base.ComponentActivated(component);
			IPrimaryWindow primary = Caldezo.Windows.Forms.Application.Instance.PrimaryWindow as IPrimaryWindow;

			IUiControl
			compile = primary.Commands["Elex.Compile"],
			calculate = primary.Commands["Elex.Calculate"];

			// Each component kind maps to one state: an editor enables only Compile, a database
			// only Calculate, and any other component disables both.
			if (component is SourceEditor)
			{
				if (compile != null)
				{
					compile.Enabled = true;
				}
				if (calculate != null)
				{
					calculate.Enabled = false;
				}
			}
			else if (component is ElexDatabase)
			{
				if (compile != null)
				{
					compile.Enabled = false;
				}
				if (calculate != null)
				{
					calculate.Enabled = true;
				}
			}
			else
			{
				if (compile != null)
				{
					compile.Enabled = false;
				}
				if (calculate != null)
				{
					calculate.Enabled = false;
				}
			}
		}

		public static ElexDatabase CreateDocument()
		{
			// These are only defaults; the user may change them, and the values are read back from
			// the form after OK.
			CreateDatabase form = new CreateDatabase(CreateDatabaseOptions.None);
			form.DomainName = Elex.Specialized.Concepts.CaldezoExpertElexDomainName;
			form.ClusterFrameSize = 4;
			form.Versioning = true;

			DialogResult result = form.ShowDialog(Caldezo.Windows.Forms.Application.Instance.PrimaryWindow);

			if (result == DialogResult.OK)
			{
				// The import files are looked up under Elex/Import/elexdb, next to this assembly,
				// not in the working directory.
				string filesPath = Path.Combine(Path.GetDirectoryName(typeof(ElexAppUiService).Assembly.Location), "Elex", "Import", "elexdb");

				IContextFactory factory = new SimpleContextFactory(Caldezo.Windows.Forms.Application.Instance, form.ClusterFileName, null, form.ClusterFrameSize, form.Versioning, filesPath, true);
				IWorkspace workspace = factory.InitContext(form.ClusterFileName, form.DomainName);
				DomainContext domainContext = ((IConnector)workspace).Component as DomainContext;
				// The domain is added to the application before its data is imported, and the same
				// context is later bound to the new window.
				ElexApplication.Instance.AddDomain(domainContext);
				factory.ImportDatabase(domainContext, true);

				form.Dispose();
				// The returned window is neither reset nor filled here; the caller does that.
				return OpenDocument(domainContext);
			}
			form.Dispose();
			// Cancel gives null, which callers must check before using the window.
			return null;
		}

		/// <summary>
		/// Initialize has to come before PreInit or RefreshQuestions, because it creates the
		/// knowledge base those methods read.
		/// </summary>
		private static ElexDatabase OpenDocument(DomainContext c)
		{
			ElexDatabase document = new ElexDatabase();
			document.Initialize(c);
			document.MdiParent = Caldezo.Windows.Forms.Application.Instance.PrimaryWindow;
			document.Show();
			return document;
		}

		private void OpenSource(string fileName)
		{
			// The whole file is read into memory, and the reader is closed when the block ends.
			using (StreamReader sourceFile = new StreamReader(fileName))
			{
				SourceEditor document = new SourceEditor();
				document.MdiParent = Caldezo.Windows.Forms.Application.Instance.PrimaryWindow;
				document.SourceText = sourceFile.ReadToEnd();
				document.Show();
			}
		}

		private void CreateSource()
		{
			SourceEditor document = new SourceEditor();
			document.MdiParent = Caldezo.Windows.Forms.Application.Instance.PrimaryWindow;
			document.SourceText = "";
			document.Show();
		}

	}
}
