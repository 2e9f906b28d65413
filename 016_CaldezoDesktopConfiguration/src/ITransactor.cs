using System;

namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// An abstraction of any object which can control the state of other objects.
  /// </summary>
  public interface ITransactor
  {
    /// <summary>
    /// Ocurrs when the transactor is turned into accepting state.
    /// </summary>
    event EventHandler Accepting;
    
    /// <summary>
    /// Ocurrs when the transactor is returned into its initial state.
    /// </summary>
    event EventHandler Rejecting;
  }
}
