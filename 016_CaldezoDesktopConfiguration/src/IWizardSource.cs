namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// An abstraction of complex procedure defined as a set of steps.
  /// </summary>
  public interface IWizardSource: IValueEditor
  {
    /// <summary>
    /// Gets the IWizardEditor object.
    /// </summary>
    IWizardEditor GetWizardEditor { get; }
  }
}
