/*
 * A Windows Forms form that keeps a connector handed in through IComponent and maps the form's
 * close lifecycle onto two events stored in the Events handler list. Closing raises the cancelable
 * Releasing event unless destruction has already begun. OnClosed or Dispose(true) then raise
 * Disposing, at most once, guarded by m_Disposed.
 */
using System;
using System.Windows.Forms;
using Caldezo.Integrator;
using Caldezo.Specialized;

namespace Caldezo.Windows.Forms
{
	public class VisualComponent:
		Form,
		IComponent,
		IReleasable,
		Caldezo.IDisposable,
		System.IDisposable
	{
		protected IConnector m_Connector;

		void IComponent.SetConnector(SerializeDirection direction, IConnector connector)
		{
			SetConnector(direction, connector);
		}

		/// <summary>
		/// Subclasses can override this to react to the direction. The base version ignores it and
		/// just replaces any earlier connector.
		/// </summary>
		protected virtual void SetConnector(SerializeDirection direction, IConnector connector)
		{
			this.m_Connector = connector;
		}

		#region IReleasable

		public VisualComponent()
		{
			this.m_Destroying = false;
			this.m_Disposed = false;
		}

		public DomainContext DomainContext
		{
			// Built again on each read from the current connector, so it follows whatever
			// SetConnector last stored.
			get { return DomainContext.FromConnector(m_Connector); }
		}

		protected override void OnClosed(EventArgs e)
		{
			m_Destroying = true;

			if (!m_Disposed)
			{
				m_Disposed = true;
				OnDisposing(this, e);
			}
			base.OnClosed(e);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			// Passes m_Destroying, so a close started through this class's Close does not raise
			// Releasing.
			OnReleasing(this, e, this.m_Destroying);
		}

		#endregion

		#region IDisposable

		protected virtual void OnReleasing(object sender, System.ComponentModel.CancelEventArgs e, Boolean destroying)
		{
			if (!destroying)
			{
				System.ComponentModel.CancelEventHandler h = (System.ComponentModel.CancelEventHandler)(Events[EventKeys.ReleasingEvent]);
				if (h != null)
				{
					h(this, e);
				}
			}
		}
		protected virtual void OnDisposing(object sender, EventArgs e)
		{
			EventHandler h = (EventHandler)(Events[EventKeys.DisposingEvent]);
			if (h != null)
			{
				h(this, e);
			}
		}
		/// <summary>
		/// Hides Form.Close, so only calls made through this type or a subclass set m_Destroying
		/// first. A call through a Form reference does not.
		/// </summary>
		public virtual new void Close()
		{
			this.m_Destroying = true;
			base.Close();

		}
		protected override void Dispose(bool disposing)
		{
			m_Destroying = true;
			if (!m_Disposed)
			{
				if (disposing)
				{
					m_Disposed = true;
					OnDisposing(this, EventArgs.Empty);
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Runs the closing step without closing the form. For example, Release(false) returns true
		/// if a Releasing handler set Cancel.
		/// </summary>
		public virtual bool Release(bool cancel)
		{
			System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(cancel);
			OnClosing(e);
			return e.Cancel;
		}
		event System.EventHandler Caldezo.IDisposable.Disposing
		{
			add { Events.AddHandler(EventKeys.DisposingEvent, value); }
			remove { Events.RemoveHandler(EventKeys.DisposingEvent, value); }
		}
		public event System.ComponentModel.CancelEventHandler Releasing
		{
			add { Events.AddHandler(EventKeys.ReleasingEvent, value); }
			remove { Events.RemoveHandler(EventKeys.ReleasingEvent, value); }
		}

		/// <summary>
		/// Set once destruction starts and never cleared afterwards.
		/// </summary>
		protected bool m_Destroying;
		protected bool m_Disposed;

		public bool IsCleaning
		{
			get { return m_Destroying; }
		}
		#endregion
	}
}
