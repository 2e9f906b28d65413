namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// An abstraction of single step in the coplex procedure.
  /// </summary>
  public interface IWizardEditor
  {
    /// <summary>
    /// Call this method when user presses the button 'Next' in the wizard manager.
    /// <returns>'true' if the choise is vaild</returns>
    /// </summary>
    bool Next();
    
    /// <summary>
    /// Call this method when user presses the button 'Previous' in the wizard manager.
    /// <returns>'true' if the current step is not the first one in the procedure</returns>
    /// </summary>
    bool Prev();

    /// <summary>
    /// Determines whether the current step is the last step in the procedure.
    /// </summary>
    bool IsFinish { get; }
    
    /// <summary>
    /// Determines whether the current step is the first step in the procedure.
    /// </summary>
    bool IsFirst { get; }
    
    /// <summary>
    /// Determines whether the next step is available.
    /// </summary>
    bool IsNext { get; }
  };
}
