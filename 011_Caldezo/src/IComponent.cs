/*
 * Contract for a component to receive its connector for a given serialization direction.
 */
namespace Caldezo
{
	public interface IComponent
	{
		void SetConnector(SerializeDirection direction, IConnector connector);
	}
}
