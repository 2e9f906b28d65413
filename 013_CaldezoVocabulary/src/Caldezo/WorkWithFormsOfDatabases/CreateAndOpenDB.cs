/*
 * Creates or opens Caldezo databases and registers each resulting DomainContext with the
 * application. CreateDocument asks for options in a CreateDatabase dialog, then initialises a new
 * cluster file from a template and imports it. The OpenDocument overloads load an existing file,
 * and one of them first checks that the file is listed in its directory.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Caldezo;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Runtime;
using Caldezo.Windows.Forms;
using Caldezo.Vocabulary;
using System.Collections;

namespace Caldezo.WorkWithFormsOfDatabases
{
	/// <summary>
	/// Summary description for CreateAndOpenDB.
	/// </summary>
	public class CreateAndOpenDB
	{
		public CreateAndOpenDB()
		{
		}
		public static DomainContext CreateDocument(Caldezo.Windows.Forms.Application application,string DomainName,string TemplateFileForCreateDB)
        {
            // Show the options dialog.
			CreateDatabase dlg = new CreateDatabase(CreateDatabaseOptions.WithoutImport);
			// These are preset values that the dialog may change; the values read back after OK
			// are the ones passed to the factory.
			dlg.ClusterFrameSize = 4;
			dlg.Versioning = false;
            if (dlg.ShowDialog(application.PrimaryWindow) == DialogResult.OK)
            {
                // Create new database.
				string path = TemplateFileForCreateDB;

				IContextFactory factory = new SimpleContextFactory(
					application,
					dlg.ClusterFileName,
					null,
					dlg.ClusterFrameSize,
					dlg.Versioning,
					path,true);

                IWorkspace con = factory.InitContext(dlg.ClusterFileName, DomainName);

                DomainContext m = ((IConnector)con).Component as DomainContext;
                // The context is added to the application before ImportDatabase runs on it.
                application.AddDomain(m);
                factory.ImportDatabase(m,true);

                // The dialog is disposed on both the confirmed path and the cancelled path; a null
                // return signals a cancelled dialog.
                dlg.Dispose();
                return m;
            }

            dlg.Dispose();
            return null;
        }

        /// <summary>
        /// Opens the database only when FilePath joined with FileName appears exactly in the directory
        /// listing. The comparison is a case-sensitive string match, so a different letter case
        /// gives null.
        /// </summary>
        public static DomainContext OpenDocument(string FileName,string FilePath)
		{
			DomainContext M_new = null;
			// Directory.GetFiles returns paths built from FilePath as given, so
			// Path.Combine(FilePath, FileName) matches that form; for example, "D:\db" and
			// "v.xvnn" look for "D:\db\v.xvnn". A missing directory throws, and nothing here
			// catches it.
			string [] fullName = System.IO.Directory.GetFiles(FilePath);
			ArrayList files = new ArrayList(fullName);
			if(files.Contains(Path.Combine(FilePath, FileName)))
			{
				M_new = OpenDocument(Path.Combine(FilePath, FileName));
			}

			return M_new;
		}
		public static DomainContext OpenDocument(string DBPath)
		{
			DomainContext Reval = null;
			Caldezo.Windows.Forms.Application app = Caldezo.Windows.Forms.Application.Instance;
			// Unlike CreateDocument, this passes no template path, fixes the frame size at 4 and
			// passes true for the versioning argument.
			IContextFactory Factory = new SimpleContextFactory
				(
				app,DBPath,null,4,true,"",false);

			IWorkspace IConn = Factory.LoadContext(DBPath, false);
			Reval = ((IConnector)IConn).Component as DomainContext;
			app.AddDomain(Reval);

			return Reval;
		}
	}
}
