/*
 * Event data for creating a connector: the attach data plus a read-only type-id handle, while its
 * Dependent composite stays replaceable.
 */
namespace Caldezo
{
	public class ConnectorCreateEventArgs : ConnectorAttachEventArgs
	{
		protected internal ObjectHandle m_TypeIdHandle;

		public ConnectorCreateEventArgs(bool handled, IConnector precedent, ObjectHandle plasmaHandle, ObjectHandle typeIdHandle, IComposite dependent)
			: base(handled, precedent, plasmaHandle, dependent)
		{
			m_TypeIdHandle = typeIdHandle;
		}

		public ObjectHandle TypeIdHandle { get { return m_TypeIdHandle; } }
	}
}
