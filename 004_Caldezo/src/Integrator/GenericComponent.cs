/*
 * Base component bound to a data connector and optionally sited in an IContainer. The attribute
 * getters and setters open the child component container for a single call and dispose it
 * afterwards. The connector arrives through IComponent.SetConnector, which forwards to an
 * overridable method. Disposal removes the component from its site's container and raises Disposed
 * under a lock on the instance, then drops the connector.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;

using Caldezo;
using Caldezo.Runtime;
using Caldezo.IO;

using Caldezo.Specialized;

// GenericComponent

namespace Caldezo.Integrator
{
  public partial class GenericComponent
    : DisposableObject, IComponent
  {
    #region Class members

    /// <summary>
    /// Identity key for the Disposed handlers in the event list.
    /// </summary>
    private static readonly object EventDisposed= new object();
    #endregion // Class members

    protected internal IConnector m_Connector;
    protected ISite m_Site;

    #region Constructors & Deconstructors
    
    public GenericComponent() : base() {}
    #endregion // Constructors & Deconstructors

    public object GetAttributeContainer(ObjectHandle handle)
    {
      // The child container is disposed as soon as the call returns, including when it throws.
      using (IContainer children= this.GetChildComponents()) {
        return children.AttachConnector(handle);
      }
    }

    public object GetAttributeComponent(ObjectHandle handle)
    {
      using (IContainer children= this.GetChildComponents()) {
        return Utilites.ObtainComponent(children, handle);
      }
    }

    public void SetAttributeComponent(ObjectHandle handle, object value)
    {
      using (IContainer children= this.GetChildComponents()) {
        Utilites.UpdateComponent(children, handle, value);
      }
    }

    //-----------------------
    // IComponent services...
    public IConnector GetConnector()
    {
      // Callers get the connector through InstanceConnector.FromConnector, never the raw field.
      return InstanceConnector.FromConnector(m_Connector);
    }

    public DomainContext DomainContext
    {
      get {
        return DomainContext.FromConnector(m_Connector);
      }
    }

    void IComponent.SetConnector(SerializeDirection direction, IConnector connector)
    {
      this.SetConnector(direction, connector);
    }

    #region Protected

    /// <summary>
    /// Subclasses override this to react to a new connector; the base only stores it, whatever the
    /// direction.
    /// </summary>
    protected virtual void SetConnector(SerializeDirection direction, IConnector connector)
    {
      this.m_Connector= connector;
    }
    #endregion

    public event EventHandler Disposed
    {
      add 
      {
        base.GetEventHandlerList().AddHandler(EventDisposed, value);
        return;
      }
      remove 
      {
        // Removal touches m_Events only if the list already exists, so unsubscribing never creates
        // it.
        if (m_Events != null) {
          m_Events.RemoveHandler(GenericComponent.EventDisposed, value);
        }

        return;
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="T:System.ComponentModel.ISite"></see> associated with the <see cref="T:Caldezo.Integrator.GenericComponent"></see>. 
    /// </summary>
    public ISite Site
    {
      get { return this.m_Site; }
      set { this.m_Site= value; }
    }

    private void connector_Disposing(object sender, EventArgs e)
    {
      if (sender == this.m_Connector)
      {
        m_Connector.Disposing -= new EventHandler(this.connector_Disposing);
        m_Connector= null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Locks the instance so site removal and the Disposed notice run as one step with respect
        // to other code locking on this component.
        Monitor.Enter(this);
        try
        {
          if (this.Site != null && this.Site.Container != null)
          {
            // The component leaves its container before Disposed is raised, so handlers see it
            // outside any container.
            this.Site.Container.Remove(this);
            this.m_Site= null;
          }

          // let the event subscribers know the component is about to be
          // disposed
          if (this.m_Events != null) 
          {
            EventHandler eh= (EventHandler) this.m_Events[GenericComponent.EventDisposed];
            if (eh != null) {
              eh(this, EventArgs.Empty);
            }
          }
        }
        finally {
          Monitor.Exit(this);
        }
      }

      // Runs on both the dispose and finalize paths: the Disposing handler is detached and the
      // connector reference is dropped.
      if (this.m_Connector != null)
      {
        m_Connector.Disposing -= new EventHandler(this.connector_Disposing);
        m_Connector= null;
      }

      base.Dispose(disposing);
    }
  }
}
