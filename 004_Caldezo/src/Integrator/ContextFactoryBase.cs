/*
 * Base context factory that builds or reopens DomainContext workspaces through the current runtime
 * environment, keeping the settings it uses: cluster frame size, database and activity file names,
 * and a versions flag. LoadContext reopens a file-backed domain, InitContext creates one in a new
 * file, and InitContextDebug creates one in memory. Each stores the ground handle and file name on
 * the resulting DomainContext. Export, import, activity saving and context creation are left to
 * subclasses.
 */
using System;
using Caldezo.Specialized;
using Caldezo.Runtime;

namespace Caldezo.Integrator
{
  /// <summary>
  /// Summary description for Caldezo.ContextFactoryBase.
  /// </summary>
  public abstract class ContextFactoryBase 
  : GenericComponent, IContextFactory, IDomainFactory
  {
    public ContextFactoryBase() : base()
    {
      // Default when no value is supplied; the full constructor overwrites it.
      m_ClusterFrameSize= 4;
    }

    public ContextFactoryBase(Application application
      , string databaseFileName, string activityFileName
      , int clusterFrameSize, bool versions) : this()
    {
      m_ClusterFrameSize= clusterFrameSize;
      m_Application= application;
      m_DatabaseFileName= databaseFileName;
      m_ActivityFileName= activityFileName;
      m_Versions= versions;
    }

    public virtual IWorkspace LoadContext(string databaseFileName, bool readOnly) 
    {
      Caldezo.Runtime.Environment rt= Caldezo.Runtime.Environment.Current;
      IConnector vendor= rt.CurrentStreamVendor;
      // The stream vendor must be a NativeWarden; otherwise env is null and the next call throws.
      NativeWarden env= vendor as NativeWarden;
      ObjectHandle groundHandle= env.Remote(string.Empty, databaseFileName, readOnly);
      IConnector ground= rt.ReviveGroundStream(vendor, groundHandle, readOnly);
      // The domain is always revived from handle 1 of the ground stream.
      IWorkspace workspace= rt.ReviveDomain(ground, new ObjectHandle(1), this);
      DomainContext context = workspace.Component as DomainContext;

      // Writes DomainContext fields directly, so the context keeps the ground handle and the file
      // it came from.
      context.m_GroundHandle= groundHandle;
      context.m_FileName= databaseFileName;

      return workspace;
    }

    public virtual IWorkspace InitContext(string databaseFileName, string domainName)
    {
      Caldezo.Runtime.Environment rt= Caldezo.Runtime.Environment.Current;

      IConnector vendor0= rt.CurrentStreamVendor;
      NativeWarden env0= vendor0 as NativeWarden;

      ObjectHandle groundHandle= env0.Remote(string.Empty, databaseFileName, false);
      // Unlike LoadContext, this creates a fresh ground stream over the file with the configured
      // cluster frame size and allocates a new context handle in it.
      IConnector vendor= rt.CreateGroundStream(vendor0, groundHandle, m_ClusterFrameSize, 16);
      NativeWarden env= vendor as NativeWarden;
      ObjectHandle contextHandle= env.Create(8, 0);
      IWorkspace workspace= rt.CreateDomain(domainName, vendor, contextHandle, this, m_Versions);
      DomainContext context = workspace.Component as DomainContext;

      context.m_GroundHandle= groundHandle; 
      context.m_FileName= databaseFileName;

      return workspace;
    }

    public virtual IWorkspace InitContextDebug(string domainName)
    {
      Caldezo.Runtime.Environment rt= Caldezo.Runtime.Environment.Current;
      // Backed by liquid memory rather than a file, so nothing is written to disk; versions are
      // off and the file name is left empty.
      IConnector vendor0= rt.CreateLiquidMemory(-1, -1);
      ObjectHandle groundHandle;
      NativeWarden env0=vendor0 as NativeWarden;
      groundHandle= env0.Create(4, 0); // root is not controlled
      IConnector vendor= rt.CreateGroundStream(vendor0, groundHandle, m_ClusterFrameSize, 16);
      NativeWarden env= vendor as NativeWarden;
      ObjectHandle contextHandle= env.Create(8, 0);
      IWorkspace workspace= rt.CreateDomain(domainName, vendor, contextHandle, this, false);
      DomainContext context = workspace.Component as DomainContext;

      context.m_GroundHandle= groundHandle; 
      context.m_FileName= string.Empty;

      return workspace;
    }

    // IContextFactory

    public int ClusterFrameSize 
    {
      get { return m_ClusterFrameSize; }
      set { m_ClusterFrameSize= value; }
    }

    public string DatabaseFileName
    {
      get { string result;

            // Throws NotSupportedException when no file name was given, as after the parameterless
            // constructor; Application.Initialize reads this property before anything else.
            if (m_DatabaseFileName != null) { result= m_DatabaseFileName; }
            else {
              throw new NotSupportedException();
            }
            
            return result; }
    }

    public string ActivityFileName
    {
      get { string result;

            if (m_ActivityFileName != null) { result= m_ActivityFileName; }
            else {
              throw new NotSupportedException();
            }
            
            return result; }
    }

    public abstract void ExportDatabase(DomainContext context);
    public abstract void SaveActivity(DomainContext context);
    public abstract void ImportDatabase(DomainContext context, bool isNew);
    
    public abstract object CreateContext(string domainName, bool creating);


    protected bool m_Versions;
    protected int m_ClusterFrameSize;
    protected Application m_Application;
    protected String m_DatabaseFileName;
    protected String m_ActivityFileName;
  }
}
