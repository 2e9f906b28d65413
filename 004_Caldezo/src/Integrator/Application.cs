/*
 * Base for an application host that owns one runtime environment, one master DomainContext and a
 * list of other opened domain contexts. Initialize builds whatever is missing. It creates the
 * environment and hooks its events, then uses the subclass's context factory to load the master
 * database file if it exists or create it if not, and finally creates the opened-domains list.
 * Shutdown tears these down in reverse, and Dispose calls it. Events live in the base class's
 * handler list under static key objects, and Disposing handlers drop references to contexts or an
 * environment that go away on their own.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading;

using Caldezo.Runtime;
using Caldezo.Specialized;

namespace Caldezo.Integrator
{
  public abstract class Application : DisposableObject, IReleasable, IEnabledProperty, IEnabledChangedEvent
  {
    public Application()
    {
      this.m_Enabled= true;
      this.m_OpenedDomains= null;

      this.m_Environment= null;
      // Default domain name, used only when Initialize has to create a new master database.
      this.m_MasterContextDomainName= "Caldezo.Integrator.Application";
      this.m_IsMasterDomainReadOnly= false;
    }

    public virtual void Initialize()
    {
      // Each stage has its own null check, so calling Initialize again only builds the parts still
      // missing.
      if (m_Environment == null) {
        m_Environment= Caldezo.Runtime.Environment.ConstructInstance();
        m_Environment.RuntimeException += new ThreadExceptionEventHandler(this.Environment_RuntimeException);
        m_Environment.Collecting += new EventHandler(this.Environment_Collecting);
        m_Environment.Disposing += new EventHandler(this.Environment_Disposing);
      }

      if (m_MasterContext == null)
      {
        IContextFactory factory= this.CreateContextFactory();
        String dbFileName= factory.DatabaseFileName;

        IWorkspace workspace;
        bool isNew;

        // An existing file is opened, read-only if IsMasterDomainReadOnly is set; otherwise a new
        // database is created under MasterContextDomainName. isNew tells ImportDatabase which case
        // it got.
        if ( File.Exists(dbFileName) == true)
        {
          workspace= factory.LoadContext(dbFileName, m_IsMasterDomainReadOnly);
          isNew= false;
        }
        else {
          workspace= factory.InitContext(dbFileName, m_MasterContextDomainName);
          isNew= true;
        }

        // If the workspace's component is not a DomainContext, the cast gives null and the next
        // line throws.
        this.m_MasterContext= workspace.Component as DomainContext;
        this.m_MasterContext.Disposing += new EventHandler(this.m_MasterContext_Disposing);
        factory.ImportDatabase(this.m_MasterContext, isNew);
        
        this.m_MasterContext.Initialize();

        // Raised once the master context is ready, even though Enabled itself did not change.
        this.OnEnabledChanged(new EventArgs());
      }

      if (m_OpenedDomains == null) {
        // The list is created last, so AddDomain must not be called before Initialize.
        m_OpenedDomains= new ArrayList();
      }
    }

    public virtual void Shutdown()
    {
      if (m_OpenedDomains != null)
      {
        // Iterates a copy because shutting a context down can raise its Disposing event, whose
        // handler removes the context from m_OpenedDomains.
        foreach (DomainContext context in (ArrayList) m_OpenedDomains.Clone()) {
          context.Shutdown();
        }
        m_OpenedDomains= null;
      }

      if (m_MasterContext != null) {
        // The master context goes after the other domains, and then the environment subscriptions
        // are dropped.
        m_MasterContext.Shutdown();
        m_MasterContext= null;
      }

      DetachEnvironment();
    }

    #region Read-Only Access to Inner Components

    public DomainContext MasterContext { get { return m_MasterContext; } }
    #endregion // Read-Only Access to Inner Components

    private void m_MasterContext_Disposing(object sender, EventArgs e)
    {
      // Only the current master context is forgotten; a Disposing from any other sender is
      // ignored. Unsubscribing with a new delegate works because delegates with the same target
      // and method compare equal.
      if (this.m_MasterContext == sender)
      {
        this.m_MasterContext.Disposing -= new EventHandler(this.m_MasterContext_Disposing);
        this.m_MasterContext= null;
      }
    }

    #region IReleasable

    // IReleasable implementation.
    public virtual bool Release(bool cancel)
    {
      // Starts from the caller's cancel value and returns whatever the Releasing handlers leave in
      // Cancel, so true means the release was vetoed. With no handlers, the input comes back
      // unchanged.
      CancelEventArgs e= new CancelEventArgs(cancel);

      CancelEventHandler handler= (CancelEventHandler) base.GetEventHandlerList()[Caldezo.Specialized.EventKeys.ReleasingEvent];
      if (handler != null) {
        handler(this, e);
      }

      return e.Cancel;
    }

    public event CancelEventHandler Releasing 
    { 
      add 
      { 
        base.GetEventHandlerList().AddHandler(Caldezo.Specialized.EventKeys.ReleasingEvent, value); 
      } 
      remove 
      { 
        base.GetEventHandlerList().RemoveHandler(Caldezo.Specialized.EventKeys.ReleasingEvent, value); 
      } 
    }
    #endregion // IReleasable

    #region Enabled => EnabledChanged
  
    // IEnabledProperty implementation...
    public event EventHandler EnabledChanged 
    { 
      add 
      { 
        base.GetEventHandlerList().AddHandler(Application.EnabledChangedEvent, value); 
      } 
      remove 
      { 
        base.GetEventHandlerList().RemoveHandler(Application.EnabledChangedEvent, value); 
      } 
    }

    public bool Enabled
    { 
      get { return this.m_Enabled; } 
      set 
      { 
        // EnabledChanged is raised only on an actual change.
        if (this.m_Enabled != value) { 
          this.m_Enabled= value;
          this.OnEnabledChanged(new EventArgs());
        }
      } 
    }

    protected virtual void OnEnabledChanged(EventArgs e)
    {
      EventHandler handler= (EventHandler) base.GetEventHandlerList()[Application.EnabledChangedEvent];
      if (handler != null) { handler(this, e); }
    }
    #endregion

    #region Domains (Cache)

    public IList OpenedDomains 
    { 
      get { return m_OpenedDomains; } 
    }

    public void AddDomain(DomainContext c)
    {
      // Subscribing first lets Context_Disposing later remove the context from the list and raise
      // DomainClosed.
      c.Disposing += new EventHandler(this.Context_Disposing);
      m_OpenedDomains.Add(c);

      this.OnDomainOpened(new DomainContextEventArgs(c));
    }

    /// <summary>
    /// Identity-only keys into the event handler list; the objects carry no data.
    /// </summary>
    protected internal static readonly object DomainContextOpenedEvent = new object();
    protected internal static readonly object DomainContextClosedEvent = new object();

    protected virtual void OnDomainOpened(DomainContextEventArgs e)
    {
      DomainContextEventHandler handler= (DomainContextEventHandler) base.GetEventHandlerList()[DomainContextOpenedEvent];
      if (handler != null)
      {
        handler(this, e);
      }
    }
    
    protected virtual void OnDomainClosed(DomainContextEventArgs e)
    {
      DomainContextEventHandler handler= (DomainContextEventHandler) base.GetEventHandlerList()[DomainContextClosedEvent];
      if (handler != null)
      {
        handler(this, e);
      }
    }


    public event DomainContextEventHandler DomainOpened 
    { 
      add 
      { 
        base.GetEventHandlerList().AddHandler(Application.DomainContextOpenedEvent, value); 
      }
      remove 
      { 
        base.GetEventHandlerList().RemoveHandler(Application.DomainContextOpenedEvent, value); 
      }
    }
    
    public event DomainContextEventHandler DomainClosed
    { 
      add 
      { 
        base.GetEventHandlerList().AddHandler(Application.DomainContextClosedEvent, value); 
      }
      remove 
      { 
        base.GetEventHandlerList().RemoveHandler(Application.DomainContextClosedEvent, value); 
      }
    }

    private void Context_Disposing(object sender, EventArgs e)
    {
      DomainContext c= (DomainContext) sender;

      c.Disposing -= new EventHandler(this.Context_Disposing);
      // The list is null after Shutdown, so a context disposed after that is still announced but
      // nothing is removed.
      if (this.m_OpenedDomains != null) {
        this.m_OpenedDomains.Remove(c);
      }

      this.OnDomainClosed(new DomainContextEventArgs(c));
    }
    #endregion // Domains (Cache)

    #region Abstract
    // Factory method
    protected abstract IContextFactory CreateContextFactory();
    public abstract DomainContext CreateMasterContext(string domainName, bool creating);
    #endregion // Abstract

    #region Exception handling

    public abstract void ProcessException(Exception ex, string source);
    #endregion // Exception handling

    public string MasterContextDomainName 
    {
      get { return this.m_MasterContextDomainName; } 
      set { this.m_MasterContextDomainName= value; }
    }

    protected bool IsMasterDomainReadOnly
    {
      get { return m_IsMasterDomainReadOnly; }
      set { this.m_IsMasterDomainReadOnly= value; }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing) {
        // Shutdown runs only on explicit disposal, not from a finalizer.
        Shutdown();
      }
      base.Dispose (disposing);
    }

    #region Events

    private void Environment_RuntimeException(object sender, ThreadExceptionEventArgs e)
    {
      ProcessException(e.Exception, "Runtime Exception");
    }

    private void Environment_Collecting(object sender, EventArgs e)
    {
      try 
      {
        // Forces a full collection and waits for pending finalizers whenever the environment asks;
        // any exception from this is swallowed.
        GC.Collect();
        GC.WaitForPendingFinalizers();
      }
      catch {}
    }

    private void DetachEnvironment()
    {
      Caldezo.Runtime.Environment runtime= this.m_Environment;
      if (runtime != null)
      {
        // The field is cleared before unsubscribing, so a Disposing that arrives during detach
        // finds no current environment.
        this.m_Environment= null;

        runtime.RuntimeException -= new ThreadExceptionEventHandler(this.Environment_RuntimeException);
        runtime.Collecting -= new EventHandler(this.Environment_Collecting);
        runtime.Disposing -= new EventHandler(this.Environment_Disposing);
      }
    }

    private void Environment_Disposing(object sender, EventArgs e)
    {
      // Environments other than the one currently held are ignored.
      if (this.m_Environment == sender) {
        DetachEnvironment();
      }
    }
    #endregion

    #region Members

    protected internal static readonly object EnabledChangedEvent = new object();
    protected Caldezo.Runtime.Environment m_Environment;

    protected string m_MasterContextDomainName;
    private bool m_IsMasterDomainReadOnly;
    protected DomainContext m_MasterContext=	null;

    protected bool m_Enabled;
    protected ArrayList m_OpenedDomains;
    #endregion // Members
  }
}
