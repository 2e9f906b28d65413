/*
 * Defines a contract for creating, loading and persisting domain workspaces, plus an abstract base
 * that builds them over a ground stream. To create or load a context, the base opens an external
 * handle for the database file (or, in the debug path, a liquid memory block) and wraps it in a
 * ground stream. It then asks the current runtime Environment to create or revive a domain,
 * passing itself as the factory. Each path finally records the ground handle and file name on the
 * resulting DomainContext. Subclasses supply export, import, activity saving and context creation.
 */
using System;

using Caldezo.Runtime;

using Environment = Caldezo.Runtime.Environment;

namespace Caldezo.Integrator
{
	public interface IContextService
	{
		string DatabaseFileName
		{
			get;
		}

		IWorkspace InitContext(string pathName, string domainName);
		IWorkspace LoadContext(string pathName);
		void ExportDatabase(DomainContext c);
		void ImportDatabase(DomainContext c, bool isNew);
		void SaveActivity(DomainContext c);
	}

	public abstract class ContextServiceBase : GenericComponent, IContextService, IDomainFactory
	{
		protected bool m_Versions = false;
		protected int m_ClusterFrameSize;
		protected Application m_Application;
		protected string m_DatabaseFileName;
		protected string m_ActivityFileName;

		public abstract void ExportDatabase(DomainContext c);
		public abstract void SaveActivity(DomainContext c);
		public abstract void ImportDatabase(DomainContext c, bool isNew);
		public abstract object CreateContext(string domainName, bool creating);

		public ContextServiceBase()
		{
			// With the default constructor the cluster frame size is 4 and both file names stay
			// null, so their properties throw until they are assigned.
			m_ClusterFrameSize = 4;
		}

		public ContextServiceBase(Application application,
									string databaseFileName,
									string activityFileName,
									int clusterFrameSize, 
									bool versions)
		{
			m_ClusterFrameSize = clusterFrameSize;
			m_Application = application;
			m_DatabaseFileName = databaseFileName;
			m_ActivityFileName = activityFileName;
			m_Versions = versions;
		}
		public int ClusterFrameSize
		{
			get
			{
				return m_ClusterFrameSize;
			}
			set
			{
				m_ClusterFrameSize = value;
			}
		}

		public string DatabaseFileName
		{
			get
			{
				// A null name means the service has no database file, which is reported as
				// NotSupportedException rather than returned as null.
				if (m_DatabaseFileName != null)
				{
					return m_DatabaseFileName;
				}
				else
				{
					throw new NotSupportedException();
				}
			}
		}

		public string ActivityFileName
		{
			get
			{
				if (m_ActivityFileName != null)
				{
					return m_ActivityFileName;
				}
				else
				{
					throw new NotSupportedException();
				}
			}
		}

		public virtual IWorkspace LoadContext(string databaseFileName)
		{
			Environment e = Environment.Current;

			IConnector i = e.CurrentStreamVendor;
			// The current stream vendor must be a NativeWarden; otherwise the cast gives null and
			// the Extern call throws NullReferenceException.
			NativeWarden iNative = i as NativeWarden;
			ObjectHandle hGround = iNative.Extern("", databaseFileName);

			IConnector iGround = e.ReviveGroundStream(
					i,
					hGround);

			// The domain is revived from a fixed handle value, not from one read back from the
			// file.
			ObjectHandle hGCtx = new ObjectHandle(1);

			IWorkspace w = e.ReviveDomain(iGround, hGCtx, this);
			DomainContext c = w.Component as DomainContext;

			// Both paths record the ground handle and file name on the context after the domain
			// exists.
			c.m_GroundHandle = hGround;
			c.m_FileName = databaseFileName;

			return w;
		}

		public virtual IWorkspace InitContext(string databaseFileName, string domainName)
		{
			Environment e = Environment.Current;

			IConnector i = e.CurrentStreamVendor;
			NativeWarden iNative = i as NativeWarden;
			ObjectHandle hGround = iNative.Extern("", databaseFileName);

			NativeWarden iGround = e.CreateGroundStream(
				i, hGround, m_ClusterFrameSize, 8 + 8) as NativeWarden;

			// This new block in the ground stream is the handle CreateDomain receives.
			ObjectHandle hGroundLiquid1 = iGround.Create(8, 0);

			IWorkspace w = e.CreateDomain(
				domainName,
				iGround,
				hGroundLiquid1,
				this,
				m_Versions);
		
			DomainContext c = w.Component as DomainContext;

			c.m_GroundHandle = hGround;
			c.m_FileName = databaseFileName;

			return w;
		}

		public virtual IWorkspace InitContextDebug(string domainName)
		{
			DomainContext c;
			Environment e = Environment.Current;

			ObjectHandle hGround;

			// The debug path backs the ground stream with liquid memory instead of a file, so the
			// file name is empty and versions are always off.
			IConnector g = e.CreateLiquidMemory(-1, -1);

			NativeWarden gNative = g as NativeWarden;
			hGround = gNative.Create(4, 0);

			NativeWarden iGround = e.CreateGroundStream(
				g, hGround, m_ClusterFrameSize, 8 + 8) as NativeWarden;

			ObjectHandle hGround1 = iGround.Create(8, 0);

			IWorkspace w = e.CreateDomain(
				domainName,
				iGround,
				hGround1,
				this,
				false);

			c = w.Component as DomainContext;

			c.m_GroundHandle = hGround;
			c.m_FileName = String.Empty;

			return w;

		}

	}

}
