using System;
using System.ComponentModel;

namespace Caldezo.Data
{
  /// <summary>
  /// One row of a SimpleView. Values are read and written by column name through the view's
  /// property descriptors.
  /// </summary>
  public abstract class ComponentItemView
  {
    protected internal SimpleView m_View;

    protected ComponentItemView(SimpleView view)
    {
      m_View= view;
    }

    public SimpleView View { get { return m_View; } }

    public abstract ObjectHandle ObjectHandle { get; }

    /// <summary>
    /// The row's stored object, or null for a row that has none yet; the caller disposes it.
    /// </summary>
    public abstract IComposite GetComposite();

    public object this[string propertyName]
    {
      get { return GetProperty(propertyName).GetValue(this); }
      set { GetProperty(propertyName).SetValue(this, value); }
    }

    private PropertyDescriptor GetProperty(string propertyName)
    {
      PropertyDescriptor pd= m_View.GetItemProperties(null)[propertyName];
      if (pd == null)
        throw new ArgumentException("No column '" + propertyName + "'", "propertyName");
      return pd;
    }

    /// <summary>
    /// Two views of one stored object in one list are equal; a row without an object equals only
    /// itself.
    /// </summary>
    public override bool Equals(object obj)
    {
      ComponentItemView other= obj as ComponentItemView;
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      return other.m_View == m_View && this.ObjectHandle != ObjectHandle.Null && other.ObjectHandle == this.ObjectHandle;
    }

    public override int GetHashCode()
    {
      return this.ObjectHandle.GetHashCode();
    }
  }
}
