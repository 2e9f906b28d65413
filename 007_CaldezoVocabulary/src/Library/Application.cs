/*
 * Opens the vocabulary kernel over a database file and picks a word master for lookups. The
 * constructors store the file names and then check a static registration state shared by every
 * instance. Only while that state is Unregister does an instance become the static Instance and
 * run Initialize and then PreOpen. CreateContextFactory resolves the file paths and sets the state
 * to Register on first use. PreOpen attaches an LFacade or HFacade master from two fixed handles.
 * Shutdown disposes that master and, for the current instance, resets the shared state so a later
 * instance initializes again.
 */
namespace Caldezo.Vocabulary.Library
{
	using System;
	using System.IO;
	using Caldezo;
	using Caldezo.Collections;
	using Caldezo.Collections.Specialized;
	using Caldezo.Integrator;
	using Caldezo.Management;
	using Caldezo.Runtime;
	using Caldezo.Runtime.Semiotics;
	using Caldezo.Specialized;
	using Caldezo.Vocabulary.Desktop;
	using Caldezo.Vocabulary.DataModel;
	using Caldezo.Vocabulary;
	using static Caldezo.Vocabulary.Concepts;

	/// <summary>
	/// Summary description for Application.
	/// </summary>
	public class Application : Caldezo.Integrator.Application
	{
		// Application instance
		protected static Application m_Instance;

		/// <summary>
		/// WMaster reservation field
		/// </summary>
		public ISemiotics m_WMaster = null;
        /// <summary>
        /// Static, so one instance's registration makes later constructors skip Initialize and
        /// PreOpen until Shutdown of the current instance resets it.
        /// </summary>
        private static KernelObjectKindIdState m_KernelObjectKindIdState = KernelObjectKindIdState.Unregister;
		private string DatabaseFileName;
		private string ActivityFileName;
		private string MergeFileName;
		// Public constructor(default version)
        public Application(string databaseFileName, string activityFileName, string mergeFileName)
		{
			DatabaseFileName = databaseFileName;
			ActivityFileName = activityFileName;
			MergeFileName = mergeFileName;

			//2006-06-26
			//до обработки
			m_WMaster = null;

			// A constructor called while the state is Register keeps its file names but never
			// becomes Instance and never opens a master.
			if(m_KernelObjectKindIdState == KernelObjectKindIdState.Unregister)
			{
				m_Instance = this;
				// Kernel initialization
				Initialize();

				// PreOpen reads MasterContext, so it must run after Initialize.
				PreOpen();
			}
		}

        /// <summary>
        /// With empty activity and merge names, CreateContextFactory combines them to the
        /// application directory itself, or to an empty string when the database path holds a
        /// colon.
        /// </summary>
        public Application(string databaseFileName)
        {
            DatabaseFileName = databaseFileName;
            ActivityFileName = "";
            MergeFileName = "";

            //2006-06-26
            //до обработки
            m_WMaster = null;

            if (m_KernelObjectKindIdState == KernelObjectKindIdState.Unregister)
            {
                m_Instance = this;
                // Kernel initialization
                Initialize();

                PreOpen();
            }
            
        }

		/// <summary>
		/// Application singleton instance
		/// </summary>
		public static Application Instance
		{
			get	{ return m_Instance; }
			set { m_Instance = value; }
		}

		/// <summary>
		/// Application configuration directory path
		/// </summary>
		public string ApplicationDirectory
		{
            // Uses the assembly of the runtime type, so a subclass in another assembly resolves
            // relative files beside that assembly.
            get { return Path.GetDirectoryName(this.GetType().Assembly.Location); }
		}


		public override Caldezo.Integrator.DomainContext CreateMasterContext(String domainName, bool creating)
		{
			return new DomainContext(this);
		}

		protected override IContextFactory CreateContextFactory()
		{
			IContextFactory factory = null;

			String applicationDir = "";
			String connString = "";
			// A name without a colon counts as relative and is joined to the assembly directory,
			// so "vocab.db" becomes that directory plus "vocab.db". A rooted name with a drive
			// colon is used as given.
			if (DatabaseFileName.IndexOf(":") < 0)
			{
				applicationDir = this.ApplicationDirectory;
				connString = Path.Combine(applicationDir, DatabaseFileName);
			}
			else
				connString = DatabaseFileName;

			// When the database path was taken as given, applicationDir stays empty, and the
			// activity and merge names pass through Path.Combine unchanged.
			String activityString = Path.Combine(applicationDir, ActivityFileName);
			String mergeString = Path.Combine(applicationDir, MergeFileName);

			factory = new SimpleContextFactory(
				this, 
				connString,
				activityString,
				4,
                true,
                mergeString,
                true
				);

			// Kind ids are registered once per Unregister period, and this flip is what makes
			// later constructors skip initialization.
			if(m_KernelObjectKindIdState == KernelObjectKindIdState.Unregister)
			{
				Caldezo.Runtime.Semiotics.KernelObjectKindId.Register();

				m_KernelObjectKindIdState = KernelObjectKindIdState.Register;
			}
			return factory;
		}

		// Exception handling
		public override void ProcessException(Exception ex, string source)
		{			
			Console.WriteLine(source);
			Console.WriteLine(ex.ToString());
		}
		
		public void PreOpen()
		{
			string info = string.Empty;

			ObjectHandle habML = ObjectHandle.Null;
			ObjectHandle habMH = ObjectHandle.Null;
			
			// Each connector is attached only to read its component as a handle and is disposed at
			// once; a null connector leaves the handle Null.
			using (IConnector connP = this.MasterContext.AttachConnector(new ObjectHandle(60001)))
				if(connP != null)
					habML = (ObjectHandle)connP.Component;

			using (IConnector connP = this.MasterContext.AttachConnector(new ObjectHandle(60002)))
				if(connP != null)
					habMH = (ObjectHandle)connP.Component;

			// The L handle wins when both resolve. When neither resolves, m_WMaster stays null and
			// Transform falls back to its quoted-string lookup.
			if ( habML != ObjectHandle.Null)
			{
				m_WMaster = LFacade.CreateInstance(this.MasterContext.Workspace);
				m_WMaster.ReviveSector(habML);
				info = info + "ML = " + habML.ToString();
			}
			else if(habMH != ObjectHandle.Null)
			{
				m_WMaster = HFacade.CreateInstance(this.MasterContext.Workspace);
				m_WMaster.ReviveSector(habMH);
				info = info + "MH = " + habMH.ToString();
			}
		}

		public override void Shutdown()
		{
			// The master is released before base shutdown, while the context it was created from
			// still exists.
			if(m_WMaster != null)
			{
				m_WMaster.Dispose();
				m_WMaster = null;
			}

			// Once this instance is shut down, a new one opens its database again.
			if(m_Instance == this)
			{
				m_Instance = null;
				m_KernelObjectKindIdState = KernelObjectKindIdState.Unregister;
			}

			base.Shutdown ();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
		}
	}
}
