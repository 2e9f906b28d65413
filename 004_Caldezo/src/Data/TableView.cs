/*
 * Binds the rows of one table, taken from a table descriptor's selected-components vector, with
 * columns that come from the descriptor's internal view. The constructor clones the container and
 * the descriptor connector and then initializes the rows; the row vector is disposed once Init has
 * cloned it. AddNew creates a component in the container under a fresh sequence handle and the
 * table's component type, engages it into the view, and returns its row.
 */
using System.ComponentModel;

using Caldezo.Integrator;
using Caldezo.Reflection;
using Caldezo.Runtime;

namespace Caldezo.Data {
public class TableView : SimpleView 
{
  /// <summary>
  /// Both arguments are cloned, so the caller may dispose its own.
  /// </summary>
  public TableView(IContainer sector, IConnector tableDescConn) {
    m_Container = (NativeWarden) ((System.ICloneable) sector).Clone();
    m_TableDescConn = (IConnector) ((System.ICloneable) tableDescConn).Clone();
    // The TableDescriptor property reads m_TableDescConn, so the connector clone must be assigned
    // before this line.
    using (NativeWarden rows = TableDescriptor.GetSelectedComponentsVector()) {
      Init(rows);
    }
  }

  /// <summary>
  /// Only the view's own clones are disposed here; the base class then disposes the row warden.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if (disposing) {
      if (m_Container != null) {
        m_Container.Dispose();
        m_Container = null;
      }
      if (m_TableDescConn != null) {
        m_TableDescConn.Dispose();
        m_TableDescConn = null;
      }
    }
    base.Dispose (disposing);
  }

  //
  // IMPLEMENTATION
  // 
  public TableDescriptor TableDescriptor {
    get {
      return m_TableDescConn.Component as TableDescriptor;
    }
  }
  
  // objects
  private IConnector              m_TableDescConn;
  protected internal NativeWarden m_Container;

  //
  // interface impl.
  // 
  public override bool AllowNew { 
    get { return true; } 
  }
    
  public override ComponentItemView AddNew() {
    // The container must be a NativeSector; its NextSequence supplies the new row's handle.
    return AddNew((m_Container as NativeSector).NextSequence());
  }

    public ComponentItemView AddNew(ObjectHandle h) 
    {
        return AddNew(h, TableDescriptor.ComponentTypeIdHandle);
    }

    public ComponentItemView AddNew(ObjectHandle h, ObjectHandle typeId) {

    // After EngageConnector has registered the connector in the row warden, the using block
    // disposes the local connector. The returned index is then turned back into the item view.
    using (IComposite item = m_Container.CreateConnector(h, typeId)) {   
      //
      // refresh view 
      // 
      return this[EngageConnector(h, item)];
    }
  }

  public override string GetListName(PropertyDescriptor[] listAccessors) {
    // Null accessors mean the top-level list, which takes the table's name.
    if (listAccessors == null) return TableDescriptor.Name;
    return base.GetListName(listAccessors);
  }

  public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
    TableDescriptor  table = this.TableDescriptor;
    // The collection is shared with the descriptor's TableViewInternal, not copied, and that
    // object disposes it.
    if (table == null) return null;
    return table.InternalView.m_Attributes;
  }
}
}
