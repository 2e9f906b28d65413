/*
 * Event data for removing a connector; adds nothing to the container data.
 */
namespace Caldezo
{
	public class ConnectorRemoveEventArgs : ContainerEventArgs
	{
		public ConnectorRemoveEventArgs(bool handled, IConnector precedent, ObjectHandle plasmaHandle)
			: base(handled, precedent, plasmaHandle)
		{
		}
	}
}
