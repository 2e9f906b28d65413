/*
 * Event data for engaging a connector; carries the dependent IConnector beside the container, and
 * here Dependent is read-only.
 */
namespace Caldezo
{
	public class ConnectorEngageEventArgs : ContainerEventArgs
	{
		protected internal IConnector m_Dependent;

		public ConnectorEngageEventArgs(bool handled, IConnector precedent, ObjectHandle plasmaHandle, IConnector dependent)
			: base(handled, precedent, plasmaHandle)
		{
			m_Dependent = dependent;
		}

		public IConnector Dependent { get { return m_Dependent; } }
	}
}
