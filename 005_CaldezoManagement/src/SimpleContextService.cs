/*
 * Provides the workspace context for a simple application, in which saving the database and
 * activity does nothing. An existing database only gets the Integrator activator attached on load.
 * A new one is seeded from an XML file, and each init variant fills the database under the
 * unqualified Activator before switching to the Integrator one. Import errors go to the
 * application's exception handler instead of propagating.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Caldezo.Integrator;

namespace Caldezo.Management
{
	/// <summary>
	/// Контекст для простого приложения
	/// </summary>
	public class SimpleContextService : ContextServiceBase
	{
		/// <summary>
		/// XML file imported into a new workspace; null makes ImportFileName throw
		/// NotSupportedException.
		/// </summary>
		protected string m_OrganizeFileName;
		/// <summary>
		/// True selects the import overload that takes a lookup table.
		/// </summary>
		protected bool m_MergeImport;

		public SimpleContextService(Application application, string databaseFileName, string activityFileName, int clusterFrameSize, bool versions, string organizeFileName, bool mergeImport)
        :   base(application, databaseFileName, activityFileName, clusterFrameSize, versions)
		{
			m_OrganizeFileName = organizeFileName;
			m_MergeImport = mergeImport;
		}
		#region Properties
		public string ImportFileName
		{
			get
			{
				// An empty string passes this check, and ImportDatabase then skips the import.
				if (null != m_OrganizeFileName) 
					return m_OrganizeFileName;
				throw new NotSupportedException();
			}
		}
		#endregion
		#region Public
		//=======================================
		// Save database
		//=======================================
		public override void ExportDatabase(DomainContext c)
		{
		}

		//=======================================
		// Save activity
		//=======================================
		public override void SaveActivity(DomainContext c)
		{
		}

		//=======================================
		// Import incoming
		//=======================================
		public override void ImportDatabase(DomainContext c, bool isNew)
		{
			// Only a freshly created workspace is seeded, so an existing database is never
			// re-imported.
			if (!isNew)
				return;

			try
			{
				string importFileName = ImportFileName;
				if((importFileName != null)&&(importFileName.Length>0)&&(File.Exists(importFileName)))
				{
					using(FileStream fs = new FileStream(importFileName, FileMode.Open, FileAccess.Read))
					{
						StreamReader sr = new StreamReader(fs, Encoding.Default);
						XmlTextReader xmlReader = new XmlTextReader(sr);
						// Without a resolver, external DTDs and entities referenced by the file
						// are not fetched.
						xmlReader.XmlResolver = null;
						IWorkspace ws = c.Workspace;
						if(m_MergeImport)
						{
							// The table is new for each import and dropped afterwards.
							Hashtable table = new Hashtable();
							Utilites.ImportDatabase(ws, xmlReader, table);							
						}
						else 
							Utilites.ImportDatabase(ws, xmlReader);
						xmlReader.Close();
						sr.Close();

					}

				}
			}
			catch(Exception e)
			{
				// This also catches the NotSupportedException from a null file name, so a missing
				// setting is reported, not thrown.
				m_Application.ProcessException(e, "SimpleContextService.ImportIncoming");
			}
		}


		public override IWorkspace LoadContext(string databaseFileName)
		{			
			IWorkspace ws = base.LoadContext(databaseFileName);
			ws.Activator = new Integrator.Activator();
			return ws;
		}	


		public override IWorkspace InitContext(string databaseFileName, string domainName)
		{
			IWorkspace ws = 	base.InitContext(databaseFileName, domainName);
			// Seeding runs under this activator, and the swap afterwards leaves the same activator
			// that LoadContext sets.
			ws.Activator = new Activator();
			Utilites.InitDataBase(ws);
			ws.Activator = new Integrator.Activator();
			return ws;
		}

		public override IWorkspace InitContextDebug(string domainName)
		{
			IWorkspace ws = 	base.InitContextDebug(domainName);
			ws.Activator = new Activator();
			Utilites.InitDataBase(ws);
			ws.Activator = new Integrator.Activator();
			return ws;
		}


		#endregion
		#region ContextService member
		public override object CreateContext(string domainName, bool creating)
		{
			// The domain name and creating flag do not affect the result.
			return new DomainContext(m_Application);
		}
		#endregion

	}
}
