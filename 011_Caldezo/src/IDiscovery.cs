/*
 * Contract that reports, through one read-only flag, whether an object has changed.
 */
namespace Caldezo
{
	public interface IDiscovery
	{
		bool IsChanged { get; }
	}
}
