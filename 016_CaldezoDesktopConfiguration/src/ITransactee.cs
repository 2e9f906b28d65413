using System;

namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// An abstraction of any object which can change the status of the another one,
  /// depending of the state changes in it.
  /// </summary>
  public interface ITransactee
  {
    /// <summary>
    /// Called by the corresponding transactor when user accepts the changes
    /// in the the transactor.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void Accept(object sender, EventArgs e);
    
    /// <summary>
    /// Called by the corresponding transactor when user rejects the changes
    /// in the the transactor.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void Reject(object sender, EventArgs e);
  }
}
