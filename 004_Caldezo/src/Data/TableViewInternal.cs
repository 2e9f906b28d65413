/*
 * Builds a table's column property descriptors once, from the table's selected-attributes vector,
 * and keeps them together with the table. TableView.GetItemProperties hands out this shared
 * collection.
 */
using System;
using System.ComponentModel;

using Caldezo.Integrator;
using Caldezo.Reflection;
using Caldezo.Runtime;

namespace Caldezo.Data {
internal class TableViewInternal : GenericComponent  {
    
  /// <summary>
  /// Disposes every descriptor that implements IDisposable, which affects any view still returning
  /// this collection.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if (disposing) {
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

  public TableViewInternal(TableDescriptor table) {
    using (NativeWarden selectedAttributes = table.GetSelectedAttributesVector()) {
      m_Attributes = SimpleView.DescriptorsFromVector(selectedAttributes);
    }
    m_Table = table;
  }

  internal PropertyDescriptorCollection m_Attributes;
  internal TableDescriptor m_Table;
}
}
