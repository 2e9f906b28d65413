/*
 * Column descriptors for SimpleView rows, one class for each way a row object keeps an attribute:
 * its own handles, a scalar child, a warden child shown as a nested VectorView, or a stream child.
 * Most reads open the row object through the item's GetComposite, dispose it when done, and give
 * DBNull when the object or child is missing. Setters write through that object and then raise
 * OnValueChanged; the vector column is read-only and its setter does nothing.
 */
using System;
using System.ComponentModel;
using System.IO;

using Caldezo.Integrator;
using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Specialized;

namespace Caldezo.Data.Specialized
{
  /// <summary>
  /// A column of the row object's own handles. Setting the ObjectHandle of a vector's pending new
  /// row puts the object with that handle into the vector.
  /// </summary>
  public class HandleAttributePropertyDescriptor : AttributePropertyDescriptor
  {
    public HandleAttributePropertyDescriptor(IComposite column) : base(column) { }

    public override bool IsReadOnly
    {
      // Only the PlasmaHandle and TypeId columns are writable; the kind and ground handle columns
      // are read-only.
      get { return AttributePlasmaHandle != Concepts.PlasmaHandleAttribute && AttributePlasmaHandle != Concepts.TypeIdHandleAttribute; }
    }

    public override object GetValue(object component)
    {
      ComponentItemView item= (ComponentItemView) component;
      // The row's own handle comes from the item without opening its object, so it reads even
      // where GetComposite would give null.
      if (AttributePlasmaHandle == Concepts.PlasmaHandleAttribute) return item.ObjectHandle;
      using (IComposite row= item.GetComposite()) {
        if (row == null) return DBNull.Value;
        if (AttributePlasmaHandle == Concepts.TypeIdHandleAttribute) return row.TypeIdHandle;
        if (AttributePlasmaHandle == Concepts.KindIdHandleAttribute) return row.KindIdHandle;
        // Any other handle column reads the object's ground handle.
        return row.GroundHandle;
      }
    }

    public override void SetValue(object component, object value)
    {
      HandledComponentItemView item= component as HandledComponentItemView;
      VectorView vector= item == null ? null : item.View as VectorView;
      // The pending slot is cleared and the item takes the handle first; then the object attached
      // from the workspace under that handle is engaged under the same handle.
      if (AttributePlasmaHandle == Concepts.PlasmaHandleAttribute && vector != null && vector.m_NewRow == item) {
        ObjectHandle handle= (ObjectHandle) value;
        vector.m_NewRow= null;
        item.m_Handle= handle;
        using (IComposite target= vector.m_Components.Workspace.AttachConnector(handle)) {
          vector.EngageConnector(handle, target);
        }
      }
      else if (AttributePlasmaHandle == Concepts.TypeIdHandleAttribute) {
        // A TypeId write goes straight to the row object's TypeIdHandle.
        using (IComposite row= ((ComponentItemView) component).GetComposite()) {
          row.TypeIdHandle= (ObjectHandle) value;
        }
      }
      // This is raised on every call, whichever branch ran.
      OnValueChanged(component, EventArgs.Empty);
    }
  }

  /// <summary>
  /// A column of single values kept as scalar children of the row object; an absent value reads
  /// as DBNull, and DBNull written clears it.
  /// </summary>
  public class ScalarAttributePropertyDescriptor : AttributePropertyDescriptor
  {
    public ScalarAttributePropertyDescriptor(IComposite column) : base(column) { }

    public override bool IsReadOnly { get { return false; } }

    public override object GetValue(object component)
    {
      using (IComposite row= ((ComponentItemView) component).GetComposite()) {
        if (row == null) return DBNull.Value;
        // The attribute's handle is the key of the scalar child in the row object.
        object value= Caldezo.Integrator.Utilites.ObtainComponent((IContainer) row, AttributePlasmaHandle);
        return value == null ? DBNull.Value : value;
      }
    }

    public override void SetValue(object component, object value)
    {
      using (IComposite row= ((ComponentItemView) component).GetComposite()) {
        Caldezo.Integrator.Utilites.UpdateComponent((IContainer) row, AttributePlasmaHandle, Convert.IsDBNull(value) ? null : value);
      }
      OnValueChanged(component, EventArgs.Empty);
    }
  }

  /// <summary>
  /// A column whose value is a list of objects (a warden child of the row object), shown as a
  /// VectorView. A field that names a precedent table shows that table's columns; any other
  /// vector shows the ObjectHandle column alone.
  /// </summary>
  public class VectorAttributePropertyDescriptor : AttributePropertyDescriptor
  {
    public VectorAttributePropertyDescriptor(IComposite column) : base(column) { }

    public override bool IsReadOnly { get { return true; } }

    public override object GetValue(object component)
    {
      using (IComposite row= ((ComponentItemView) component).GetComposite()) {
        if (row == null) return DBNull.Value;
        // A child under the handle that is not a warden, or no child at all, reads as DBNull.
        NativeWarden items= ((IContainer) row).AttachConnector(AttributePlasmaHandle) as NativeWarden;
        if (items == null) return DBNull.Value;
        // Each read makes a new VectorView over the warden, with columns taken from the
        // attribute's descriptor.
        return new VectorView(items, GetColumns(row.Workspace));
      }
    }

    private PropertyDescriptorCollection GetColumns(IWorkspace workspace)
    {
      // The attribute handle is looked up as a stored descriptor; both connectors and the column
      // vector are disposed once the descriptors are built.
      using (IConnector column= workspace.AttachConnector(AttributePlasmaHandle)) {
        FieldDescriptor field= column == null ? null : column.Component as FieldDescriptor;
        if (field != null && field.GetAttributeComponent(Concepts.PrecedentTableIdAttribute) != null) {
          using (IConnector table= field.GetRelatedTable())
          using (NativeWarden columns= (table.Component as TableDescriptor).GetSelectedAttributesVector()) {
            return SimpleView.DescriptorsFromVector(columns);
          }
        }
      }
      // Otherwise the columns come from the stored vector under SingleObjectHandleVectorId.
      using (NativeWarden columns= workspace.AttachConnector(Concepts.SingleObjectHandleVectorId) as NativeWarden) {
        return SimpleView.DescriptorsFromVector(columns);
      }
    }

    /// <summary>
    /// Left empty: the column is read-only and raises no change event.
    /// </summary>
    public override void SetValue(object component, object value)
    {
    }
  }

  /// <summary>
  /// A column of bytes kept in a stream child of the row object.
  /// </summary>
  public class StreamAttributePropertyDescriptor : AttributePropertyDescriptor
  {
    public StreamAttributePropertyDescriptor(IComposite column) : base(column) { }

    public override bool IsReadOnly { get { return false; } }

    public override object GetValue(object component)
    {
      using (IComposite row= ((ComponentItemView) component).GetComposite()) {
        // A row without a stream child under the handle reads as DBNull rather than as an empty
        // array.
        if (row == null || !((NativeWarden) row).HasMap(AttributePlasmaHandle)) return DBNull.Value;
        using (System.IO.Stream stream= Caldezo.Runtime.Stream.FromContainer((IContainer) row, AttributePlasmaHandle)) {
          MemoryStream bytes= new MemoryStream();
          // Each read copies the whole stream into a new array, so changing the returned bytes
          // leaves the stored stream as it was.
          stream.CopyTo(bytes);
          return bytes.ToArray();
        }
      }
    }

    public override void SetValue(object component, object value)
    {
      using (IComposite row= ((ComponentItemView) component).GetComposite()) {
        NativeWarden children= (NativeWarden) row;
        // The stream child is made on the first write, so setting a value on a row without one
        // works.
        if (!children.HasMap(AttributePlasmaHandle)) children.Newobj(AttributePlasmaHandle, KernelObjectKindId.Stream);
        using (System.IO.Stream stream= Caldezo.Runtime.Stream.FromContainer((IContainer) row, AttributePlasmaHandle)) {
          // DBNull or null writes an empty stream and does not remove the child.
          byte[] bytes= Convert.IsDBNull(value) || value == null ? new byte[0] : (byte[]) value;
          // Truncating first drops any older, longer content: writing 2 bytes over 5 leaves 2.
          stream.SetLength(0);
          stream.Write(bytes, 0, bytes.Length);
        }
      }
      OnValueChanged(component, EventArgs.Empty);
    }
  }
}
