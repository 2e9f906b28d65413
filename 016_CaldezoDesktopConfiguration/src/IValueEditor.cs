namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// An abstraction of value editor.
  /// </summary>
  public interface IValueEditor
  {
    /// <summary>
    /// Gets/sets a sourse for the value being displayed by this editor.
    /// </summary>
    IValueSource ValueSource { get; set; }
  };

  /// <summary>
  /// An extended abstraction of value editor.
  /// </summary>
  public interface IValueEditorEx: IValueEditor
  {
    /// <summary>
    /// Determines whether this editor is in valid state.
    /// </summary>
    bool IsValid { get; }
  };
}
