/*
 * Wraps the domain's connector, m_Connector, and exposes table views, component access, container
 * operations and savepoint transactions by casting it to IContainer, IWorkspace or INativeDomain.
 * The constructor subscribes to the current Environment's Disposing event, so the context disposes
 * itself along with that environment. Dispose acts once: Dispose(true) runs OnShutdown, which
 * flushes savepoints and disposes the workspace, and then unsubscribes.
 */
using System;
using System.ComponentModel;
using Caldezo.Data;
using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Specialized;

namespace Caldezo.Integrator {
public class DomainContext : GenericComponent, IContainer
{
    /// <summary>
    /// A null connector gives null; otherwise the workspace's component must be a DomainContext, or
    /// the cast throws.
    /// </summary>
    public static DomainContext FromConnector(IConnector connector) {
        if (connector != null) return (DomainContext) connector.Workspace.Component;
        return null;
    }
    
    private void m_Environment_Disposing(
        object sender, 
        EventArgs e)
    {
        // Reacts only to the environment captured at construction.
        if (m_Environment == sender)
            Dispose();
    }
    
    public virtual void Initialize()
    {
    }
    
    public string FileName {
        get { 
            return m_FileName; 
        }
    }
    public void Shutdown() {
        Dispose();
    }
    // Track whether Dispose has been called.
    private bool m_Disposed = false;
    
    //
    // ignore disposing
    //
    public override void Dispose()
    {
        // The flag makes repeated Dispose or Shutdown calls do nothing.
        if (!m_Disposed) {
            m_Disposed = true;
            base.Dispose();
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Shutdown runs before the environment handler is removed.
            OnShutdown();
            if (m_Environment != null) {
                m_Environment.Disposing -= 
                    new System.EventHandler(m_Environment_Disposing);
                m_Environment = null;
            }
        }
        base.Dispose (disposing);
    }

    /// <summary>
    /// Writes the database and closes the workspace.
    /// </summary>
    protected override void OnShutdown()
    {
        // Savepoints are flushed before the workspace is disposed; if the connector is not an
        // IWorkspace, nothing is written.
        IWorkspace workspace = m_Connector as IWorkspace;
        if (workspace != null) {
            workspace.Savepoints.Flush();
            workspace.Dispose();
        }
    }

    //
    // IMPLEMENTATION
    // 
    protected Caldezo.Runtime.Environment m_Environment;
    
    internal ObjectHandle m_GroundHandle;
    internal string m_FileName;
    protected bool m_HasChanges;
    protected object m_Application;

    //
    // access to environment manager
    //
    public Caldezo.Runtime.Environment Environment {
        get {
            return m_Environment;
        }
    }
    //
    // access to underlying ipc connector
    //
    public IWorkspace Workspace {
        get { 
            return m_Connector.Workspace;
        }
    }
    // 
    // indicates whether domain serialization performed 
    // while last job execution
    // 
    public bool HasChanges {
        get {
            return m_HasChanges;
        }
        set {
            m_HasChanges = value;
        }
    }

    //
    // socket proxy name
    //
    public string DomainName {
        get {
            return ((IWorkspace) m_Connector).Name;
        }
    }
    
    public object Application {
        get { 
            return m_Application;
        }
    }

    private IContextProperties m_Properties;

    public DomainContext(object application)
    : base()
    {
        m_Properties = new ContextProperties(this);
        // Binds this context to whichever environment is current at construction.
        m_Environment = Caldezo.Runtime.Environment.Current;
        m_Environment.Disposing +=
            new System.EventHandler(m_Environment_Disposing);

        m_HasChanges = false;
        m_Application = application;
    }

    public IContextProperties Properties {
        get {
            return m_Properties;
        }
    }

    // 
    // regular object node attribute handling
    //
    public TableView TablesView {
        get {
            return GetTableView(
                Specialized.Concepts.TablesTableId);
        }
    }

    public TableView GetTableView(ObjectHandle handle) {
        using (IConnector table = 
            ((IContainer) m_Connector).AttachConnector(handle)) {

            TableDescriptor tableDesc = 
                table.Component as TableDescriptor;
            // The handle must name a TableDescriptor; the table connector is disposed after the
            // view is built.
            return tableDesc.GetTableView();
        }
    }
    public IConnector GetTable(string name) {
        // Finds the first row whose Name column equals the given name. The tables view is disposed
        // in the finally block, even when returning.
        TableView tables = GetTableView(
          Specialized.Concepts.TablesTableId);
        try {
            // find in tables
            PropertyDescriptor nameProp = 
                tables.GetItemProperties(null)["Name"];
            int index = tables.Find(nameProp, name);
            if (index >= 0) {
                ComponentItemView tableView = 
                    tables[index] as ComponentItemView;
                
                return tableView.GetComposite();
            }
        } finally {
            if (tables != null) tables.Dispose();
        }
        return null;
    }
    // component management
    public object ObtainComponent(ObjectHandle plasma) {
        // Each call obtains a sector and disposes it afterwards.
        INativeDomain domain = m_Connector as INativeDomain;
        using (IContainer sector = domain.GetSector()) {
            return Utilites.ObtainComponent(sector, plasma);
        }
    }
    public void UpdateComponent(ObjectHandle plasma, object component) {
        INativeDomain domain = m_Connector as INativeDomain;
        using (IContainer sector = domain.GetSector()) {
            Utilites.UpdateComponent(sector, plasma, component);
        }
    }

    // Composite

    public IComposite AttachConnector(ObjectHandle plasma)
    {
        return ((IContainer) m_Connector).AttachConnector(plasma);
    }
    public IComposite CreateConnector(ObjectHandle plasma, ObjectHandle typeId)
    {
        return ((IContainer) m_Connector).CreateConnector(plasma, typeId);
    }
    public void RemoveConnector(ObjectHandle plasma)
    {
        ((IContainer) m_Connector).RemoveConnector(plasma);
    }
    public void EngageConnector(ObjectHandle plasma, IConnector connector)
    {
        ((IContainer) m_Connector).EngageConnector(plasma, connector);
    }

    public ObjectHandle NextSequence()
    {
        return ((IWorkspace) m_Connector).NextSequence();
    }

    public Caldezo.Runtime.NativeSector GetSector() {
        return (m_Connector as Caldezo.Runtime.INativeDomain).GetSector() as NativeSector;
    }

    /// <summary>
    /// Returns what Savepoints.Create returns for the given flag.
    /// </summary>
    public int BeginTransaction(bool safepoint) {
        return ((IWorkspace) m_Connector).Savepoints.Create(safepoint);
    }
    public void CommitTransaction() {
        ((IWorkspace) m_Connector).Savepoints.Accept();
    }
    public void RollbackTransaction() {
        ((IWorkspace) m_Connector).Savepoints.Reject();
    }
    /// <summary>
    /// With all set, it rejects until one savepoint is left; for example, a count of 4 means 3
    /// rejects.
    /// </summary>
    public void RollbackTransaction(bool all) {
        IWorkspace workspace = (IWorkspace) m_Connector;
        if (all) {
            while (workspace.Savepoints.Count > 1)
                workspace.Savepoints.Reject();
        } else {
            workspace.Savepoints.Reject();
        }
    }
}
}
