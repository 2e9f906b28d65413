/*
 * Declares a contract for an indexed set of milestones exposing current position and count, with
 * creation, selection, acceptance, rejection and flushing.
 */
namespace Caldezo
{
    public interface IMilestones
    {
        // ---- PROPERTIES --------------------------------------------

        int Current { get; }
        int Count { get; }

        // ---- METHODS -----------------------------------------------

        void Accept();
        int Create(
            bool safepoint);
        void Flush();
        void Reject();
        void Select(
            int index);
    }
}
