/*
 * Base class that raises a Disposing event before releasing its resources. Handlers live in an
 * EventHandlerList that is created lazily on the first subscription and keyed by one shared static
 * object. Dispose(true) frees and drops that list.
 */
using System;
using System.ComponentModel;
using Caldezo.Runtime;

namespace Caldezo
{
	/// <summary>
	/// Inside namespace Caldezo, IDisposable resolves to Caldezo.IDisposable, so this class must
	/// provide the Disposing event.
	/// </summary>
	public class DisposableObject : MarshalByRefObject, IDisposable
	{
		protected static readonly object DisposingEvent;

		protected internal EventHandlerList m_Events;

		static DisposableObject()
		{
			DisposingEvent = new object();
		}

		~DisposableObject()
		{
			// The finalizer passes false, so the handler list is not touched from the finalizer
			// thread.
			this.Dispose(false);
		}

		public event EventHandler Disposing
		{
			add    { this.GetEventHandlerList().AddHandler(DisposingEvent, value); }
			// Removing before any add or after disposal does nothing instead of creating a new
			// list.
			remove { if (m_Events != null) m_Events.RemoveHandler(DisposingEvent, value); }
		}

		public virtual void Dispose() {
			// Disposing fires first, while the handler list still exists; Dispose(true) then
			// clears it.
			this.OnDisposing(EventArgs.Empty);

			this.Dispose(true);

			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				if (m_Events != null) {
					m_Events.Dispose();
					m_Events = null;
				}
			}
		}

		protected internal EventHandlerList GetEventHandlerList() {
			if (m_Events == null)
				m_Events = new EventHandlerList();

			return m_Events;
		}

		/// <summary>
		/// The explicit System.IDisposable path goes through the virtual Dispose, so overrides and
		/// the Disposing event still run.
		/// </summary>
		void System.IDisposable.Dispose() {
			this.Dispose();
		}

		protected internal virtual void OnDisposing(EventArgs e) {
			if (m_Events != null) {
				EventHandler handler = (EventHandler)m_Events[DisposingEvent];
				if (handler != null)
					handler(this, e);
			}
		}
	}
}
