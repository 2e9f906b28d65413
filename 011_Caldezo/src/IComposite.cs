/*
 * Connector that has a precedent connector and a set of object handles, of which only TypeIdHandle
 * is settable.
 */
namespace Caldezo
{
	public interface IComposite : IConnector
	{
		IConnector GetPrecedent();
		ObjectHandle GroundHandle { get; }
		ObjectHandle LiquidHandle { get; }
		ObjectHandle PlasmaHandle { get; }
		ObjectHandle TypeIdHandle { get;set; }
		ObjectHandle KindIdHandle { get; }
	}
}
