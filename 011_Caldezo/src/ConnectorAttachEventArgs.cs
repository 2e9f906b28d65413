/*
 * Event data for attaching a composite connector. It adds a Dependent composite to the container
 * data, and handlers can read or replace it.
 */
namespace Caldezo
{
	public class ConnectorAttachEventArgs : ContainerEventArgs
	{
		protected internal IComposite m_Dependent;
		
		public ConnectorAttachEventArgs(bool handled, IConnector precedent, ObjectHandle plasmaHandle, IComposite dependent)
			: base(handled, precedent, plasmaHandle)
		{
			m_Dependent = dependent;
		}

		/// <summary>
		/// Settable, so a handler can substitute a different composite before the event returns.
		/// </summary>
		public IComposite Dependent
		{
			get { return m_Dependent; }
			set { m_Dependent = value; }
		}
	}
}
