/*
 * Declares a readable and writable Enabled flag for a component.
 */
namespace Caldezo.Integrator
{
    public interface IEnabledProperty
    {
        bool Enabled { get; set; }
    }
}
