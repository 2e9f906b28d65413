/*
 * Persists the master database as XML files in Import and Export folders below a primary
 * directory. ImportDatabase reads full (.xvnn) and difference (.xvmg) files from the import folder
 * and marks the context changed. If the user agrees, it then calls ExportDatabase to save the
 * result as export.xvnn and deletes the imported files. Workspaces loaded or initialized here end
 * with the Integrator activator. File errors during import and export are reported through
 * ProcessException with a message key rather than thrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

using Caldezo;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Windows.Forms;
using Utilites = Caldezo.Management.Utilites;

namespace Caldezo.DesktopEngine
{
	public class MasterContextFactory : ContextFactoryBase
	{
		protected string m_ImportFolder;
		protected string m_ExportFolder;

		public MasterContextFactory(Caldezo.Windows.Forms.Application application, string primaryDirectory, string databaseFileName,
			string activityFileName, int clusterFrameSize, bool versions)
		 : base(application, databaseFileName, activityFileName, clusterFrameSize, versions)
		{
			m_ImportFolder = Path.Combine(primaryDirectory, "Import");
			m_ExportFolder = Path.Combine(primaryDirectory, "Export");
		}
		public string ImportFolder
		{
			get
			{
				if (m_ImportFolder != null)
					return m_ImportFolder;
				throw new NotSupportedException();
			}
		}
		public string ExportFolder
		{
			get
			{
				if (m_ExportFolder != null)
					return m_ExportFolder;
				throw new NotSupportedException();
			}
		}
		public override void ExportDatabase(DomainContext context)
		{
			FileStream stream = null;
			try
			{
				IWorkspace workspace = context.Workspace;
				if (!Directory.Exists(ExportFolder)) Directory.CreateDirectory(ExportFolder);
				// FileMode.Create overwrites any earlier export.xvnn. The workspace is written as
				// indented XML in the system default encoding, and HasChanges is cleared only once
				// the write completes without an exception.
				stream = new FileStream(Path.Combine(ExportFolder, "export.xvnn"),
					FileMode.Create, FileAccess.ReadWrite);
				XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.Default);
				writer.Formatting = Formatting.Indented;
				Utilites.ExportDatabase(workspace, writer, true);
				writer.Close();
				context.HasChanges = false;
			}
			catch (Exception e)
			{
				Application.ProcessException(m_Application, "SystemDatabaseWritingError", e);
			}
			finally
			{
				// This close covers the failure path; on success writer.Close has already closed
				// the stream, and closing it again has no effect.
				if (stream != null) stream.Close();
			}
		}

		/// <summary>
		/// Activity is not persisted by this factory.
		/// </summary>
		public override void SaveActivity(DomainContext context)
		{
		}

		public override void ImportDatabase(DomainContext context, bool isNew)
		{
			try
			{
				IWorkspace workspace = context.Workspace;
				string importFolder = ImportFolder;

				if (importFolder != null && Directory.Exists(importFolder))
				{
					string[] newFiles;
					string[] diffFiles;
					try
					{
						// A listing failure is reported and ends the import with nothing changed.
						newFiles = Directory.GetFiles(importFolder, "*.xvnn");
						diffFiles = Directory.GetFiles(importFolder, "*.xvmg");
					}
					catch (Exception exception)
					{
						m_Application.ProcessException(exception, "LocalContextFactory.ImportIncoming");
						return;
					}
					if ((newFiles != null && newFiles.Length > 0) || (diffFiles != null && diffFiles.Length > 0))
					{
						// For a new database the files load without asking; otherwise the user
						// must confirm, with the second button (No) as the default.
						if (isNew || Application.MessageBox((Caldezo.Windows.Forms.Application)m_Application,
							"LoadNewComponents", MessageBoxStyle.YesNo | MessageBoxStyle.DefaultIsSecond | MessageBoxStyle.Exclamation,
							System.Windows.Forms.MessageBoxIcon.Question, null) == System.Windows.Forms.DialogResult.Yes)
						{
							int numNewFiles = (newFiles == null ? 0 : newFiles.Length);
							int numDiffFiles = (diffFiles == null ? 0 : diffFiles.Length);
							bool[] successfulDataFile = new bool[numNewFiles + numDiffFiles];

							// One index runs over both lists, full files first: with 2 .xvnn and 3
							// .xvmg files, indices 0 and 1 read newFiles[0] and newFiles[1], and
							// indices 2 to 4 read diffFiles[0] to diffFiles[2].
							for (int index = 0; index < (numNewFiles + numDiffFiles); index++)
							{
								bool isDiff;
								string file = null;
								if (index < numNewFiles)
								{
									file = newFiles[index];
									isDiff = false;
								}
								else
								{
									file = diffFiles[index - numNewFiles];
									isDiff = true;
								}
								// Each file's success is recorded separately, and a failing file
								// is reported without stopping the rest.
								successfulDataFile[index] = false;
								FileStream stream = null;
								try
								{
									stream = new FileStream(file, FileMode.Open, FileAccess.Read);
									StreamReader reader = new StreamReader(stream, System.Text.Encoding.Default);
									XmlTextReader xReader = new XmlTextReader(reader);
									// A null XmlResolver stops the reader from fetching external
									// DTDs or entities referenced by the file.
									xReader.XmlResolver = null;
									IDictionary dictionary;

									// Difference files pass a fresh Hashtable to ImportDatabase
									// for each file, while full files pass null.
									if (isDiff)
									{
										dictionary = new Hashtable();
									}
									else
									{
										dictionary = null;
									}

									Utilites.ImportDatabase(workspace, xReader, dictionary);
									successfulDataFile[index] = true;
									xReader.Close();
									reader.Close();
								}
								catch (Exception exception)
								{
									Application.ProcessException(m_Application, "DataBaseChangesMergingError", exception);
								}
								finally
								{
									if (stream != null) stream.Close();
								}
							}
							// The imported components are changes until the export below saves them.
							context.HasChanges = true;
							// Declining keeps every file in the import folder and leaves the
							// context marked as changed.
							if (Application.MessageBox((Caldezo.Windows.Forms.Application)m_Application,
								"SaveSystemDatabaseChanges", MessageBoxStyle.YesNo | MessageBoxStyle.DefaultIsSecond | MessageBoxStyle.Exclamation,
								System.Windows.Forms.MessageBoxIcon.Question, null) == System.Windows.Forms.DialogResult.Yes)
							{
								ExportDatabase(context);
								for (int index = 0; index	< (numNewFiles + numDiffFiles); ++index)
								{
									string file = null;
									if (index < numNewFiles)
									{
										file = newFiles[index];
									}
									else
									{
										file = diffFiles[index - numNewFiles];
									}
									// Only files that imported cleanly are deleted, so a failed
									// file stays in the folder and is read again on the next
									// import.
									if (successfulDataFile[index])
									{
										try
										{
											File.Delete(file);
										}
										catch (Exception exception)
										{
											Application.ProcessException(m_Application, "ConfigurationDifferenceFileDeletionError", exception);
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				Application.ProcessException(m_Application, "DataBaseChangesMergingError", exception);
			}
		}
		public override IWorkspace LoadContext(string databaseFileName, bool readOnly)
		{
			IWorkspace workspace = base.LoadContext(databaseFileName, readOnly);

			// Loaded workspaces get the Integrator activator, the same one InitContext ends with.
			workspace.Activator = new Caldezo.Integrator.Activator();

			return workspace;
		}
		public override IWorkspace InitContext(string databaseFileName, string domainName)
		{
			IWorkspace workspace = base.InitContext(databaseFileName, domainName);

			// The Management activator is in place only while InitDataBase seeds the new
			// workspace; it is then replaced by the Integrator activator.
			workspace.Activator = new Caldezo.Management.Activator();
			Utilites.InitDataBase(workspace);
			workspace.Activator = new Caldezo.Integrator.Activator();

			return workspace;
		}
		public override IWorkspace InitContextDebug(string domainName)
		{
			IWorkspace workspace = base.InitContextDebug(domainName);

			workspace.Activator = new Caldezo.Management.Activator();
			Utilites.InitDataBase(workspace);
			workspace.Activator = new Caldezo.Integrator.Activator();

			return workspace;
		}
		public override object CreateContext(string domainName, bool creating)
		{
			// Context creation is delegated to the application.
			return m_Application.CreateMasterContext(domainName, creating);
		}
	}
}
