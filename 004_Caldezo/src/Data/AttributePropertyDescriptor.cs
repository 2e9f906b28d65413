/*
 * Describes one attribute of a data component as a PropertyDescriptor, filled once from the
 * IAttributeDescriptor carried by a connector's Component. It records the attribute's type, plasma
 * and type-id handles, derived flag and display name. It reports ComponentItemView as the owning
 * type and refuses reset and serialization. Reading and writing values is left to subclasses,
 * since GetValue, SetValue and IsReadOnly are not overridden here.
 */
using System;
using System.ComponentModel;

using Caldezo;
using Caldezo.Runtime;
using Caldezo.Data;

using Caldezo.Reflection;

namespace Caldezo.Data
{
  public abstract class AttributePropertyDescriptor 
    : PropertyDescriptor, System.IDisposable
  {
    private Type m_PropertyType;
    private ObjectHandle m_AttributePlasmaHandle;
    private ObjectHandle m_AttributeTypeIdHandle;
    private bool m_Derived;
    private String m_DisplayName;

    #region Properties
    public override string DisplayName
    {
      get
      {
        // An empty or missing display name falls back to the base value, which comes from the
        // attribute name passed to the constructor.
        if (m_DisplayName == null || m_DisplayName == String.Empty) {
          return base.DisplayName;
        }

        return m_DisplayName;
      }
    }
    #endregion // Properties

    public AttributePropertyDescriptor(IComposite connector) 
        : base(((IAttributeDescriptor)connector.Component).Name, null)
    {
      // connector.Component must be an IAttributeDescriptor, or the cast throws.
      IAttributeDescriptor descriptor= (IAttributeDescriptor)connector.Component;

      this.m_PropertyType= descriptor.AttributeType;
      this.m_AttributePlasmaHandle= connector.PlasmaHandle;
      this.m_AttributeTypeIdHandle= descriptor.AttributeTypeIdHandle;
      this.m_Derived= descriptor.Derived;
      this.m_DisplayName= descriptor.DisplayName;
    }

    public ObjectHandle AttributePlasmaHandle { get { return m_AttributePlasmaHandle; } }
    public ObjectHandle AttributeTypeIdHandle { get { return m_AttributeTypeIdHandle; } }

    public override Type ComponentType { get { return typeof(ComponentItemView); } }
    public override Type PropertyType { get { return m_PropertyType; } }
    public bool Derived { get { return m_Derived; } }

    public override bool CanResetValue(object component) { return false; }
    public override void ResetValue(object component) { }
    public override bool ShouldSerializeValue(object component) { return false; }

    //IDisposable
    public void Dispose() { /* Nothing yet!!! */ }
  }
}
