/*
 * Supplies workspaces and domain contexts to the integrator application on top of
 * ContextFactoryBase. Creating, debug-creating or loading a workspace leaves an
 * Integrator.Activator on it, and fresh databases are first seeded through Utilites.InitDataBase
 * under a Management.Activator. When a new database is created, ImportDatabase can fill it from
 * the XML template named at construction, either merging or plain. CreateContext picks the context
 * class from the DomainContexts table by domain name and builds it reflectively around the stored
 * application.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using Caldezo;
using Caldezo.AttributeGraph;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Windows.Forms;
using Caldezo.Windows.Forms.IO;
using Caldezo.Windows.Forms.Reflection;
using Utilites = Caldezo.Management.Utilites;

namespace Caldezo.DesktopEngine
{
	public class SmartContextFactory : ContextFactoryBase
	{
		protected string m_TemplateFileName;
		protected bool m_MergeImport;
		public SmartContextFactory( Integrator.Application application,
									string databaseFileName,
									string activityFileName,
									int clusterFrameSize,
									bool versions,
									string templateFileName,
									bool mergeImport ):
			base( application, databaseFileName, activityFileName, clusterFrameSize, versions )
		{
			m_TemplateFileName = templateFileName;
			m_MergeImport = mergeImport;
		}

		#region Properties
			/// <summary>
			/// Yields the template path given at construction; a null template raises
			/// NotSupportedException, which ImportDatabase catches and passes to the application's
			/// exception handler.
			/// </summary>
			public string ImportFileName
			{
				get
				{
					if( m_TemplateFileName != null )
					{
						return m_TemplateFileName;
					}
					throw new NotSupportedException();
				}
			}
		#endregion

		#region Methods
			public override void ExportDatabase( Integrator.DomainContext c )
			{
			}

			public override void SaveActivity( Integrator.DomainContext c )
			{
			}

			public override void ImportDatabase( Integrator.DomainContext c, bool isNew )
			{
				// Only freshly created databases are seeded; existing ones are left untouched.
				if( !isNew )
					return;
				try
				{
					string fn = ImportFileName;
					// An empty template path, such as the one the Open command in SmartUiService
					// passes, or a missing file skips the import silently.
					if( fn != null && fn.Length > 0 && File.Exists( fn ) )
					{
						using( FileStream fs = new FileStream( fn, FileMode.Open, FileAccess.Read ) )
						{
							StreamReader sr = new StreamReader( fs, Encoding.Default );
							XmlTextReader xml = new XmlTextReader( sr );
							// No resolver is set, so external DTDs and entities referenced by the
							// template are not fetched.
							xml.XmlResolver = null;

							IWorkspace w = c.Workspace;
							if( m_MergeImport )
							{
								// The remap table lives only for this call; nothing here reads it
								// after the import.
								Hashtable importRemap = new Hashtable();
								Utilites.ImportDatabase( w, xml, importRemap );
							}
							else
							{
								Utilites.ImportDatabase( w, xml );
							}
								
							xml.Close();
							sr.Close();
						}
					}
				}
				catch( Exception e )
				{
					m_Application.ProcessException( e, "SimpleContextFactory.ImportIncoming" );
				}
			}
			public override IWorkspace LoadContext( string databaseFileName, bool readOnly )
			{
				IWorkspace w = base.LoadContext( databaseFileName, readOnly );
				w.Activator = new Integrator.Activator();
				return w;
			}
			public override IWorkspace InitContext( string databaseFileName, string domainName )
			{
				IWorkspace w = base.InitContext( databaseFileName, domainName );
				// InitDataBase runs while the Management activator is installed; the Integrator
				// activator replaces it before the workspace is returned, matching what
				// LoadContext installs.
				w.Activator = new Management.Activator();
				Utilites.InitDataBase( w );
				w.Activator = new Integrator.Activator();
				return w;
			}
			public override IWorkspace InitContextDebug( string domainName )
			{
				IWorkspace w = base.InitContextDebug( domainName );
				w.Activator = new Management.Activator();
				Utilites.InitDataBase( w );
				w.Activator = new Integrator.Activator();
				return w;
			}

			public override object CreateContext( string domainName, bool creating )
			{
				// Falls back to Integrator.DomainContext when the domain name has no row in
				// DomainContexts.
				Type t = typeof( Caldezo.Integrator.DomainContext );
				ObjectHandle dh = Utilites.ResolveHandle( DomainContext, "DomainContexts", "Name", domainName );
				if( !ObjectHandle.Null.Equals( dh ) )
				{
					IComposite composite = DomainContext.AttachConnector( dh );
					try
					{
						if( composite != null )
						{
							IConnector ci = composite as IConnector;
							DomainContextDescriptor d = ci.Component as DomainContextDescriptor;
							t = d.DomainType;
						}
					}
					finally
					{
						if( composite != null )
						{
							((IDisposable)composite).Dispose();
						}
					}
				}
				// The chosen type needs a public constructor taking one argument compatible with
				// the application object, or CreateInstance throws.
				return System.Activator.CreateInstance( t, new object[1]{ m_Application } );
			}
		#endregion
	}
}
