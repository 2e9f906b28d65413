/*
 * Contract for an object to serialize itself through a connector in the given direction.
 */
using System.IO;

namespace Caldezo
{
	public interface IPersistent
	{
		void Serialize(SerializeDirection direction, IConnector connector, Stream stream);
	}
}
