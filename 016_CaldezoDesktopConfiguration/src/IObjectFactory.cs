using System;

namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// IObjectFactory creates instances of objects from their unique names.
  /// It is useful while an object instantiation depends of runtime argumens.
  /// </summary>
  public interface IObjectFactory
  {
    /// <summary>
    /// Creates an instace of object from it's type name.
    /// </summary>
    /// <exception cref="Exception">Raises it on error</exception>
    object CreateInstance(string componentTypeName);
  };
}
