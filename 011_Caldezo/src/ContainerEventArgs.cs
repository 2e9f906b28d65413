/*
 * Base event data for connector events. It holds the container connector, a plasma handle and a
 * Handled flag that handlers can set.
 */
using System;

namespace Caldezo {
	public class ContainerEventArgs : EventArgs
	{
		protected internal IConnector m_Container;
		protected internal bool       m_Handled;
		protected internal ObjectHandle m_PlasmaHandle;

		/// <summary>
		/// Derived classes pass their precedent connector here, so Container returns that
		/// precedent.
		/// </summary>
		public ContainerEventArgs(bool handled, IConnector container, ObjectHandle plasmaHandle)
		{
			m_Handled = handled;
			m_Container = container;
			m_PlasmaHandle = plasmaHandle;
		}

		public IConnector Container
		{
			get { return m_Container; }
		}

		public bool Handled
		{
			get { return m_Handled; }
			set { m_Handled = value; }
		}

		public ObjectHandle PlasmaHandle
		{
			get { return m_PlasmaHandle; }
		}
	}
}
