/*
 * Presents a set of components held in a NativeWarden as a bindable list, keeping m_Items as a
 * cache with one ComponentItemView for each key in the warden. A subclass must call Init with the
 * row warden before any list member is used, because both fields stay null until then.
 * EngageConnector, CreateConnector, RemoveAt and Clear each change the warden and the cache
 * together and then raise ListChanged. SuspendEvents and ResumeEvents share a nesting counter:
 * while it is above zero no ListChanged is raised, and when it returns to zero the cache is
 * rebuilt and a single Reset event is sent. DescriptorsFromVector turns a column vector into
 * property descriptors, and the sorting, indexing and init members do nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Caldezo.Integrator;
using Caldezo.Reflection;
using Caldezo.Runtime;
using Caldezo.Specialized;
using Caldezo.Data.Specialized;

namespace Caldezo.Data {

public abstract class SimpleView :
    DisposableObject,
    IBindingList,
    IList,
    ISupportInitialize,
    ITypedList
{
  //----------------------------------------------------------------------
  // INIT
  //----------------------------------------------------------------------

  public SimpleView() {
  }
  /// <summary>
  /// The view keeps its own clone and disposes it in Dispose, so a caller may dispose the warden it
  /// passed in, as TableView's constructor does.
  /// </summary>
  protected void Init(NativeWarden rows) {
    m_Components = (NativeWarden) rows.Clone();
    ResetItemsCache();
  }
  /// <summary>
  /// Positions in m_Items become the list indexes reported in events, following the order in which
  /// the warden enumerates its entries; capacity is preset to the warden's count.
  /// </summary>
  private void ResetItemsCache() {
    m_Items = new ArrayList(m_Components.Count);
    foreach (DictionaryEntry de in m_Components)
      m_Items.Add(CreateItemViewByObjectHandle((ObjectHandle) de.Key));
  }

  //
  // IMPLEMENTATION
  //

  protected internal NativeWarden m_Components;
  /// <summary>
  /// Holds one ComponentItemView for each row; index i here is binding index i.
  /// </summary>
  protected ArrayList             m_Items;

  /// <summary>
  /// Attaches each column by its key and picks a descriptor class. The four handle concepts get
  /// HandleAttributePropertyDescriptor and the two selected-vector concepts get
  /// VectorAttributePropertyDescriptor. Any other column whose component is an IAttributeDescriptor
  /// is classed by its type descriptor's kind: Warden gives vector, Stream gives stream, anything
  /// else gives scalar. Columns of other kinds are skipped, and the result follows the column
  /// enumeration order.
  /// </summary>
  public static PropertyDescriptorCollection DescriptorsFromVector(NativeWarden columns) 
  {
    ArrayList     properties = new ArrayList();

    foreach (DictionaryEntry de in columns) {
      IComposite  item = columns.AttachConnector((ObjectHandle) de.Key);
      try {
        if (item.PlasmaHandle == Concepts.PlasmaHandleAttribute)
          properties.Add(new HandleAttributePropertyDescriptor(item));
        else if (item.PlasmaHandle == Concepts.TypeIdHandleAttribute)
          properties.Add(new HandleAttributePropertyDescriptor(item));
        else if (item.PlasmaHandle == Concepts.KindIdHandleAttribute)
          properties.Add(new HandleAttributePropertyDescriptor(item));
        else if (item.PlasmaHandle == Concepts.GroundHandleAttribute)
          properties.Add(new HandleAttributePropertyDescriptor(item));
        else if (item.PlasmaHandle == Concepts.SelectedAttributesAttribute)
          properties.Add(new VectorAttributePropertyDescriptor(item));
        else if (item.PlasmaHandle == Concepts.SelectedComponentsAttribute)
          properties.Add(new VectorAttributePropertyDescriptor(item));
        else {
          //
          // Get attribute type from attribute descriptor
          //
          IAttributeDescriptor      attr = item.Component as IAttributeDescriptor;
          if (attr != null) {
            // Scalar is the default, so an attribute with no type descriptor gets a scalar
            // descriptor.
            ObjectHandle            designClass = KernelObjectKindId.Scalar;
            using (IConnector   typeDesc = attr.GetTypeDescriptor()) {
              if (typeDesc != null) designClass = ((Caldezo.Reflection.TypeDescriptor) typeDesc.Component).KernelObjectKindId;
            }

            if (designClass == KernelObjectKindId.Warden) {
              //
              // VECTOR
              //
              properties.Add(new VectorAttributePropertyDescriptor(item));
            }
            else if (designClass == KernelObjectKindId.Stream) {
              //
              // STREAM 
              //
              properties.Add(new StreamAttributePropertyDescriptor(item));
            }
            else {
              //
              // SCALAR or HANDLE
              //
              properties.Add(new ScalarAttributePropertyDescriptor(item));
            }
                  
          }
        }
      } finally {
        // Each column connector is released even when building its descriptor throws.
        if (item != null) item.Dispose();
      }
    } // foreach entry

    return new PropertyDescriptorCollection(
      (PropertyDescriptor[]) properties.ToArray(typeof(PropertyDescriptor)));
  }

  /// <summary>
  /// The owned warden is disposed whatever the disposing flag is, and is nulled so that a repeated
  /// Dispose does not dispose it again.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if (m_Components != null) {
      m_Components.Dispose();
      m_Components = null;
    }
    base.Dispose (disposing);
  }

  private int Add(object value) {
    return -1;
  }

  /// <summary>
  /// Registers the connector in the warden and appends the new item view at the end of the cache;
  /// the returned cache position is also the index sent with ItemAdded.
  /// </summary>
  public int EngageConnector(ObjectHandle plasma, IConnector connector)
  {
    m_Components.EngageConnector(plasma, connector);
    int index = m_Items.Add(CreateItemViewByObjectHandle(plasma));
    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
    return index;
  }
  
  /// <summary>
  /// The connector returned by the warden is disposed at once; the row stays reachable through its
  /// handle in m_Components.
  /// </summary>
  public int CreateConnector(ObjectHandle plasma, ObjectHandle typeId)
  {
    using (m_Components.CreateConnector(plasma, typeId)) {
      int index = m_Items.Add(CreateItemViewByObjectHandle(plasma));
      OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
      return index;
    }
  }
  
  //
  // IList
  // 
  int IList.Add(object value) {
    return Add(value); 
  }

  /// <summary>
  /// Nesting depth for SuspendEvents and ResumeEvents, which must be paired. Two suspends need two
  /// resumes, and only the second rebuilds the cache and sends Reset.
  /// </summary>
  private int _suspendCount = 0;
  public void SuspendEvents() {
    ++_suspendCount;
  }
  public void ResumeEvents() {
    --_suspendCount;
    if (_suspendCount == 0)
      Reset();
  }
  /// <summary>
  /// Empties the warden first, so the Reset that follows rebuilds an empty cache.
  /// </summary>
  public virtual void Clear() {
    m_Components.Clear();
    Reset();
  }
  public void Reset() {
    ResetItemsCache();
    OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
  }
  
  /// <summary>
  /// All event raising outside RemoveAt passes through here, so suspension silences it.
  /// </summary>
  protected internal void OnListChanged(ListChangedEventArgs e) {
    if (_suspendCount == 0 && m_ListChanged != null)
      m_ListChanged(this, e);
  }

  /// <summary>
  /// Compares against the cached item views using their own equality; ContainsObject looks up by
  /// handle instead.
  /// </summary>
  public bool Contains(object value) { 
    return m_Items.Contains(value); 
  }

  //
  // contains by object handle
  //
  public bool ContainsObject(ObjectHandle handle) {
    // Asks the warden directly, so the answer does not depend on the cache.
    return m_Components.HasMap(handle);
  }

  public void CopyTo(Array array, int index) {
    m_Items.CopyTo(array, index);
  }

  public virtual int Count { 
    get { return m_Items.Count; } 
  }

  public IEnumerator GetEnumerator() {
    return m_Items.GetEnumerator();
  }

  /// <summary>
  /// A linear scan using each item view's Equals; it is virtual so VectorView can map its pending
  /// row.
  /// </summary>
  public virtual int IndexOf(object value) {
    for (int i=0; i < m_Items.Count; ++i) {
      ComponentItemView item = (ComponentItemView) m_Items[i];
      if (item.Equals(value)) return i;
    }
    return -1;
  }
  int IList.IndexOf(object value) {
    return IndexOf(value);
  }
  
  public void Insert(int index, object value) {
    throw new NotSupportedException();
  }

  public bool IsSynchronized { 
    get { return false; } 
  }
  /// <summary>
  /// The factory that ResetItemsCache, EngageConnector and CreateConnector all use, so overriding
  /// it changes the item type everywhere.
  /// </summary>
  public virtual ComponentItemView CreateItemViewByObjectHandle(ObjectHandle handle) {
    return new HandledComponentItemView(this, handle);
  }
  public virtual ComponentItemView FindItemViewByObjectHandle(ObjectHandle handle) {
    // A Null handle returns null without scanning; any other handle is matched with == against
    // each cached view.
    if (ObjectHandle.Null.Equals(handle)) return null;
    foreach (ComponentItemView item in m_Items)
      if (item.ObjectHandle == handle)
        return item;
    return null;
  }

  object IList.this[int index] { 
    get { return this[index]; } 
    set { } 
  }

  public virtual ComponentItemView this[int index] { 
    get { return (ComponentItemView) m_Items[index]; } 
    set { } 
  }

  public void Remove(object value) { 
    int index = IndexOf(value);
    if (index >= 0) RemoveAt(index);
  }

  /// <summary>
  /// Deletes the row's map in the warden and then drops the cache entry at the same index, so later
  /// rows shift down. For example, removing index 1 of 3 moves the former index 2 to 1. The event
  /// check repeats the suspension rule of OnListChanged.
  /// </summary>
  public void RemoveAt(int index) {
    m_Components.SetMap((m_Items[index] as ComponentItemView).ObjectHandle, MapAccess.Delete, ObjectHandle.Null);
    m_Items.RemoveAt(index);

    if (_suspendCount == 0 && m_ListChanged != null)
      m_ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
  }
  
  //
  // ...and IBindingList
  // I implement this interface merely to activate databinding 
  // usual data source warm-up routines.
  // 
  public int Find(PropertyDescriptor property, Object key) {
    // A linear search that calls key.Equals, so key must not be null; it returns the first match
    // or -1. It reads the virtual Count and indexer, so in VectorView the pending new row is
    // searched too.
    for (int i = 0; i < Count; i++)
      if (key.Equals(property.GetValue(this[i])))
        return i;
    return -1;
  }
  public void AddIndex(PropertyDescriptor property) {
  }
  public virtual bool AllowNew { 
    get { return false; } 
  }
  public void ApplySort(PropertyDescriptor property, ListSortDirection direction) {
  }
  public PropertyDescriptor SortProperty { 
    get { return null; } 
  }
  public bool SupportsSorting { 
    get { return false; } 
  }
  public bool IsSorted { 
    get { return false; } 
  }
  public bool AllowRemove { 
    get { return true; } 
  }
  public bool SupportsSearching { 
    get { return true; } 
  }
  public ListSortDirection SortDirection { 
    get { return ListSortDirection.Ascending; } 
  }
  
  /// <summary>
  /// The add and remove accessors are marked Synchronized, which locks the instance while they
  /// combine or remove handlers.
  /// </summary>
  private ListChangedEventHandler  m_ListChanged;
  public event ListChangedEventHandler ListChanged { 
    [MethodImpl(MethodImplOptions.Synchronized)]
    add {
      m_ListChanged = (ListChangedEventHandler) Delegate.Combine(m_ListChanged, value);
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove {
      m_ListChanged = (ListChangedEventHandler) Delegate.Remove(m_ListChanged, value);
    }
  }
  public bool SupportsChangeNotification { 
    get { return true; } 
  }
  public void RemoveSort() {
  }
  /// <summary>
  /// The base view refuses new rows (AllowNew is false); subclasses override both members together.
  /// </summary>
  public virtual ComponentItemView AddNew() {
    return null;
  }
  object IBindingList.AddNew() {
    return this.AddNew();
  }
  public bool AllowEdit { 
    get { return true; } 
  }
  public void RemoveIndex(PropertyDescriptor property) {
  }
  public bool IsReadOnly { 
    get { return false; } 
  }
  public bool IsFixedSize { 
    get { return false; } 
  }
  public object SyncRoot { 
    get { return this; } 
  }

  public void BeginInit() {
  }
  public void EndInit() {
  }

  //
  // ITypedList.GetItemProperties(PropertyDescriptor[]).
  //
  public abstract PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors);

  //
  // By default we returm empty string.
  //
  public virtual string GetListName(PropertyDescriptor[] listAccessors) {
    return string.Empty;
  }
}
}
