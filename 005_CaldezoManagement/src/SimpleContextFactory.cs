/*
 * Creates and opens workspaces for the application, seeding new databases and optionally filling
 * them from an XML template. A new workspace is seeded by Utilites.InitDataBase under the
 * Management activator and then switched to the Integrator activator, which loaded workspaces also
 * get. ImportDatabase acts only on a new database and reports failures to the application instead
 * of throwing. Export and activity saving do nothing.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Xml;

using Caldezo.Runtime;


namespace Caldezo.Management
{

	public class SimpleContextFactory : Caldezo.Integrator.ContextFactoryBase
	{
		protected string m_TemplateFileName;
		protected bool m_MergeImport;

		public SimpleContextFactory( Caldezo.Integrator.Application application,
			string databaseFileName, string activityFileName,
			int clusterFrameSize, bool versions,
			string templateFileName, bool mergeImport )
			: base( application, databaseFileName, activityFileName,
					clusterFrameSize, versions )
		{
			// The template name and merge flag are used only by ImportDatabase; the other
			// arguments go to the base class.
			this.m_TemplateFileName	= templateFileName;
			this.m_MergeImport		= mergeImport;
		}

		public System.String ImportFileName
		{
			get
			{
				// With no template configured this throws NotSupportedException; inside
				// ImportDatabase that lands in the catch and is passed to ProcessException.
				if ( this.m_TemplateFileName != null )
				{
					return this.m_TemplateFileName;
				}
				else throw new NotSupportedException();
			}
		}

		public override void ExportDatabase( Caldezo.Integrator.DomainContext c )
		{
			return;
		}

		public override void SaveActivity( Caldezo.Integrator.DomainContext c )
		{
			return;
		}

		public override void ImportDatabase( Caldezo.Integrator.DomainContext c, bool isNew )
		{
			if ( !isNew ) return;
			try
			{
				String fileName = this.ImportFileName;
				if ( fileName != null && fileName.Length > 0 && File.Exists( fileName ) )
				{
					using ( FileStream realStream = new FileStream( fileName, FileMode.Open, FileAccess.Read ) )
					{
						StreamReader stream = new StreamReader( realStream, System.Text.Encoding.Default );
						XmlTextReader reader = new XmlTextReader( stream );
						// With no resolver, DTDs or external entities named in the file are not
						// fetched.
						reader.XmlResolver = null;
						IWorkspace w = c.Workspace;
						if ( this.m_MergeImport )
						{
							// Merge mode uses the overload that takes a fixup table, started empty
							// for each import.
							Hashtable fixupTable = new Hashtable();
							Utilites.ImportDatabase( w, reader, fixupTable );
						}
						else
						{
							Utilites.ImportDatabase( w, reader );
						}
						// If the import throws, these closes are skipped, but the using block
						// still disposes the file stream.
						reader.Close();
						stream.Close();
					}
				}
			}
			catch ( Exception e )
			{
				m_Application.ProcessException( e, "SimpleContextFactory.ImportIncoming" );
			}
		}

		public override IWorkspace LoadContext( string databaseFileName, bool readOnly )
		{
			IWorkspace result = base.LoadContext( databaseFileName, readOnly );
			result.Activator = new Caldezo.Integrator.Activator();
			return result;
		}

		public override IWorkspace InitContext( string databaseFileName, string domainName )
		{
			IWorkspace result = base.InitContext( databaseFileName, domainName );
			// Seeding must run before the switch below; the workspace then leaves with the same
			// activator that LoadContext installs.
			result.Activator = new Caldezo.Management.Activator();
			Utilites.InitDataBase( result );
			result.Activator = new Caldezo.Integrator.Activator();
			return result;
		}

		public override IWorkspace InitContextDebug( string domainName )
		{
			IWorkspace result = base.InitContextDebug( domainName );
			result.Activator = new Caldezo.Management.Activator();
			Utilites.InitDataBase( result );
			result.Activator = new Caldezo.Integrator.Activator();
			return result;
		}

		public override System.Object CreateContext( String domainName, bool creating )
		{
			// Both arguments are ignored; each call returns a new DomainContext bound to the
			// application.
			return new Caldezo.Integrator.DomainContext( m_Application );
		}

	}

}
