namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// An abstraction of inteface for any configurable object.<br/>
  /// The custom editors will use this inteface to obtain values of required attributes.<br/>
  /// </summary>
  public interface IConfigurable
  {
    /// <summary>
    /// Gets the value of the specified attribute.
    /// </summary>
    object GetValue(string attributeName);

    /// <summary>
    /// Sets the specified attribute to a new value.
    /// </summary>
    void SetValue(string attributeName, object value);

    /// <summary>
    /// Determines whether the value of specified attribute is a default one.
    /// </summary>
    bool HasDefault(string attributeName);
  };
}
