/*
 * Binds a caller-supplied vector with a given column set, and allows one pending new row that is
 * not yet stored in the vector. AddNew creates an item view with a Null handle, keeps it in
 * m_NewRow and reports ItemAdded at base.Count. Count, the indexer and IndexOf then treat that row
 * as one extra last position.
 */
using System;
using System.ComponentModel;

using Caldezo.Runtime;

namespace Caldezo.Data {
public class VectorView : SimpleView 
{
  /// <summary>
  /// The view takes over the vector and the column descriptors and disposes them with itself.
  /// </summary>
  public VectorView(NativeWarden vector, PropertyDescriptorCollection attributes) {
    // The vector is kept as given and also cloned by Init into m_Components, so both copies are
    // disposed.
    m_Container = vector;
    m_Attributes = attributes;
    Init(vector);
  }

  protected override void Dispose(bool disposing) {
    if (disposing) {
      // dispose container
      if (m_Container != null) {
        m_Container.Dispose();
        m_Container = null;
      }
      // dispose attribute collection
      if (m_Attributes != null) {
        foreach (object item in m_Attributes) {
          IDisposable d = item as IDisposable;
          if (d != null) d.Dispose();
        }
        m_Attributes = null;
      }
    }
    base.Dispose (disposing);
  }

  protected internal NativeWarden m_Container;
  protected PropertyDescriptorCollection m_Attributes;

  //
  // IMPLEMENTATION
  //

  internal ComponentItemView m_NewRow;

  public override bool AllowNew { 
    get { return true; } 
  }
  public override ComponentItemView AddNew() {
    // A second call overwrites the pending row; Count stays one above base.Count.
    m_NewRow = CreateItemViewByObjectHandle(ObjectHandle.Null);
    OnListChanged(new ListChangedEventArgs(
      ListChangedType.ItemAdded, 
      base.Count));
    return m_NewRow;
  }

#region Count / this [ index ]
  public override ComponentItemView this[int index] { 
    get { 
      // An index at or past the stored rows returns the pending row. For example, with 3 stored
      // rows, index 3 gives m_NewRow.
      if (index < base.Count)
        return base[index];
      return m_NewRow;
    } 
    set { 
      base[index] = value;
    } 
  }

  public override int Count { 
    get { 
      if (m_NewRow == null) 
        return base.Count;
      return base.Count + 1; 
    } 
  }

  public override int IndexOf(object value) {
    // The pending row maps to the position just after the stored rows.
    if (value == m_NewRow)
      return base.Count;
    return base.IndexOf (value);
  }

  public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
    return m_Attributes;
  }

#endregion
}
}
