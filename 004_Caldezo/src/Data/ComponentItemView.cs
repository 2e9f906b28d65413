using System;
using System.ComponentModel;

namespace Caldezo.Data
{
  /// <summary>
  /// One row of a SimpleView. Values are read and written by column name through the view's
  /// property descriptors, which are its properties too (a grid paints a parent row by them).
  /// </summary>
  public abstract class ComponentItemView : ICustomTypeDescriptor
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

    #region ICustomTypeDescriptor

    /// <summary>
    /// A grid keeps a parent row after it is bound to another list; once that row's view is
    /// disposed, the row has no columns left.
    /// </summary>
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
      if (m_View.m_Components == null) return PropertyDescriptorCollection.Empty;
      return m_View.GetItemProperties(null);
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
    {
      return ((ICustomTypeDescriptor) this).GetProperties();
    }

    object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
    {
      return this;
    }

    AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
    string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
    string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
    TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
    EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
    PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
    object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }

    #endregion
  }
}
