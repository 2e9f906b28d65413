using System.Drawing;

namespace Caldezo.Desktop.Configuration
{
	/// <summary>
  /// An abstraction of ConfigurationElement.<br/>
  /// It gives access to properies of element and a value wrapped to this element.<br/>
  /// <seealso cref="Caldezo.Desktop.Configuration.IValueSource"/>
  /// </summary>
  public interface IConfigurationElement: IValueSource, IComponentTypeProvider
  {
    /// <summary>
    /// Gets the Elements of this element.
    /// </summary>
    ElementsCollection Elements { get; }
    
    /// <summary>
    /// Gets/Sets the parent element.
    /// </summary>
    IConfigurationElement Parent { get; set; }
    
    /// <summary>
    /// Gets the caption of this element.
    /// </summary>
    string Caption { get; }
    
    /// <summary>
    /// Gets the description of this element.
    /// </summary>
    string Description { get; }
    
    /// <summary>
    /// Gets the image associated with this element.
    /// </summary>
    Image NormalNodeImage { get; }
    
    /// <summary>
    /// Gets the image associated with the seleted element.
    /// </summary>
    Image SelectedNodeImage { get; }
    
    /// <summary>
    /// Determines whether this element is a wizard
    /// </summary>
    bool IsWizard { get; }
    
    /// <summary>
    /// Determines whether the value of this element is a default one.
    /// </summary>
    bool Default { get; }
  };
}
