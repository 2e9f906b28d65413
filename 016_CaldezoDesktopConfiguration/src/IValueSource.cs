using System;

namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// An abstraction of value provider.
  /// </summary>
  public interface IValueSource
  {
    ///<summary>
    ///Gets/Sets the value.
    ///</summary>
    object Value { get; set; }
    
    ///<summary>
    ///This event occurs when the value is changed.
    ///</summary>
    event EventHandler ValueUpdated;
  };

}
