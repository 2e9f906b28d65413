/*
 * Declares a single event that reports a change to an enabled state.
 */
using System;

namespace Caldezo.Integrator
{
    public interface IEnabledChangedEvent
    {
        event EventHandler EnabledChanged;
    }
}
