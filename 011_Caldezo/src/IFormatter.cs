/*
 * Contract for reading and writing a connector's component to and from a stream.
 */
using System.IO;

namespace Caldezo
{
	public interface IFormatter
	{
		object Deserialize(IConnector connector, Stream stream);
		void Serialize(IConnector connector, Stream stream, object component);
	}
}
