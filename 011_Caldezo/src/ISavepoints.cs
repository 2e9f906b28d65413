/*
 * Contract for a numbered set of savepoints that can be created, selected, accepted, rejected or
 * flushed.
 */
namespace Caldezo
{
	public interface ISavepoints
	{
		int Count { get; }
		int Current { get; }
		void Flush();
		int Create(bool safepoint);
		void Select(int index);
		void Accept();
		void Reject();
	}
}
