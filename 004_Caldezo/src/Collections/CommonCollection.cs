/*
 * Array-backed object lists built in three layers. AbstractCollection keeps the items in m_Items,
 * with m_Count live slots, and offers helpers to grow, search, insert, remove and move items.
 * AbstractListBase maps every IList call onto abstract On* hooks and a Validate check.
 * ConcreteListBase wires those hooks straight to the helpers, so a subclass only has to supply
 * Validate. Removal keeps the slots from m_Count up to the array length null, and enumeration
 * walks the array reference and count taken when GetEnumerator is called.
 */
using System;
using System.Runtime.CompilerServices;

using Caldezo;
using Caldezo.Specialized;

// CLASSES
//      CollectionItemChangeEventArgs
//      AbstractCollection        : DisposableObject, ICollection, IEnumerable
//          ArraySubsetEnumerator : IEnumerator
//      AbstractListBase          : AbstractCollection, IList
//      ConcreteListBase          : AbstractListBase


namespace Caldezo.Collections
{
  // ----------------------------------------------------------------------------
  // CollectionItemChangeEventArgs
  public class CollectionItemChangeEventArgs : EventArgs
  {
    protected int m_Index;
    protected Object m_Value;

    public int Index { get { return m_Index; } }
    public Object Value { get { return m_Value; } }

    /// <summary>
    /// Holds the position and value passed in; both are read-only after construction.
    /// </summary>
    public CollectionItemChangeEventArgs(int index, Object value)
    {
      this.m_Index= index;
      this.m_Value= value;
    }
  }

  // ----------------------------------------------------------------------------
  // AbstractCollection
  public abstract class AbstractCollection
    : DisposableObject, System.Collections.ICollection, System.Collections.IEnumerable
  {
    /// <summary>
    /// Backing store: only the first m_Count entries are live, and the array stays null until the
    /// first growth.
    /// </summary>
    protected Object[] m_Items;
    protected int m_Count;

    #region ICollection

    public virtual int Count { get { return GetItemsCount(); } }
    Object System.Collections.ICollection.SyncRoot { get { return GetSyncRoot(); } }
    bool System.Collections.ICollection.IsSynchronized { get { return GetIsSynchronized(); } }
    #endregion //ICollection

    #region Abstract

    protected abstract Object GetSyncRoot();
    protected abstract int GetItemsCount();
    protected abstract bool GetIsSynchronized();
    public abstract void CopyTo(Array dest, int index);

    public abstract System.Collections.IEnumerator GetEnumerator();

    protected abstract Object ObtainItem(int index);
    protected abstract void UpdateItem(int index, Object value);
    #endregion//Abstract


    // Constructor.
    public AbstractCollection()
    {
      m_Count= 0;
      m_Items= null;
    }

    /// <summary>
    /// Drops the backing array only on an explicit dispose, not on the finalizer path, then lets
    /// the base class finish.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing) {
        m_Items= null;
      }

      base.Dispose(disposing);
    }

    //--------------------
    // Protected Services

    protected void EnsureCapacity(int min)
    {
      // Grows to exactly min slots, never more, and copies the m_Count live items across. A
      // request at or below the current length does nothing, so callers choose the headroom;
      // InsertItem, for example, asks for double.
      if (m_Items == null || m_Items.Length < min)
      {
        Object[] newItems= new Object[min];
        if (m_Items != null && m_Count > 0) {
          Array.Copy(m_Items, 0, newItems, 0, m_Count);
        }
        m_Items= newItems;
      }
    }

    protected int SearchItem(Object value)
    {
      for (int i= 0; i < m_Count; i++) {
        // Reference identity is checked first, so the same instance matches even if its Equals
        // says otherwise; after that value.Equals decides. The first match from index 0 wins, so a
        // duplicate reports its lowest position, and -1 comes back when nothing matches, including
        // on an empty list.
        if (Object.ReferenceEquals(value, m_Items[i]) || value.Equals(m_Items[i])) {
          return i;
        }
      }
      return -1;
    }

    protected void RemoveItem(int index)
    {
      // Shifts every item after index one slot left. For example, removing index 1 of 4 items
      // copies items 2..3 into 1..2, and the now-duplicated last slot is then cleared so no stale
      // reference stays in the array.
      Array.Copy(m_Items, index + 1, m_Items, index, m_Count - index - 1);
      m_Count--;
      m_Items[m_Count]= null;
    }

    protected void InsertItem(int index, Object value)
    {
      // index == m_Count is allowed and appends at the end.
      if (index < 0 || index > m_Count)
      {
        throw new ArgumentOutOfRangeException("index", 
          "Argument out of range exception");
      }

      if (m_Items == null || m_Count == m_Items.Length) {
        // Capacity doubles from the next count: an empty list gets 2 slots, a full 2-slot list
        // grows to 6, and a full 6-slot list grows to 14.
        EnsureCapacity((m_Count + 1) * 2);
      }

      if (index < m_Count) {
        // Opens a gap by shifting index..m_Count-1 one slot right; Array.Copy handles the
        // overlapping source and destination correctly.
        Array.Copy(m_Items, index, m_Items, index + 1, m_Count - index);
      }

      // The value is written through the overridable UpdateItem, so a subclass decides how the
      // slot is stored; the count rises only afterwards.
      UpdateItem(index, value);
      m_Count++;
    }

    protected void MoveItem(int fromIndex, int toIndex)
    {
      Object temp;
      int diff= toIndex - fromIndex;
      int from;
      int to;

      // Adjacent positions are simply swapped. Longer moves save the moving item, slide the block
      // in between one slot toward its old position, then drop the saved item at toIndex.
      switch (diff)
      {
        case 0:
          return;

        case -1:
          // move one place lower
        case 1:
          // move one place up
          temp= m_Items[fromIndex];
          m_Items[fromIndex]= m_Items[toIndex];
          break;

        default:
          temp= m_Items[fromIndex];
          from= 0; to= 0;

          // Example: moving index 1 to 4 (diff 3) slides items 2..4 to 1..3, and the saved item
          // lands at 4. Moving 4 to 1 (diff -3) slides items 1..3 to 2..4, and the saved item
          // lands at 1.
          if (diff > 0) {
            from= fromIndex + 1;
            to= fromIndex;
          } else {
            from= toIndex;
            to= toIndex + 1;
            diff= -diff;
          }
          Array.Copy(m_Items, from, m_Items, to, diff);
          break;
      }

      m_Items[toIndex]= temp;
    }


    // ArraySubsetEnumerator
    // Implementation of IEnumerator interface for an
    // array of portion of array
    protected class ArraySubsetEnumerator : System.Collections.IEnumerator
    {
      private Object[] array;
      private int current;
      private int total;

      /// <summary>
      /// Takes the array reference and count as they are now. If the list later grows, it gets a
      /// new array that this enumerator never sees, while changes made in place in the old array
      /// are seen.
      /// </summary>
      public ArraySubsetEnumerator(Object[] array, int count)
      {
        this.array= array;
        this.total= count;
        this.current= -1;
      }

      #region IEnumerator Members    
    
      public void Reset()
      {
        current= -1;
      }

      public bool MoveNext()
      {
        // Stops at total - 1 without moving further, so after the end Current keeps returning the
        // last item. With a count of 0 the first call returns false.
        if (current < total - 1)
        {
          current++;
          return true;
        }
        
        return false;
      }

      public Object Current
      {
        get
        {
          // Before the first MoveNext, and after Reset, Current returns null rather than throwing.
          if (current == -1) {
            return null;
          }

          return array[current];
        }
      }

      #endregion
    }
  }


  // ----------------------------------------------------------------------------
  // AbstractListBase
  public abstract class AbstractListBase
    : AbstractCollection, System.Collections.IList
  {
    #region Abstract

    /// <summary>
    /// Every IList member goes through these hooks. Validate returns false for an unacceptable
    /// value, or throws instead when throwException is true.
    /// </summary>
    protected abstract bool GetIsReadOnly();
    protected abstract bool GetIsFixedSize();

    protected abstract void OnClear();
    protected abstract void OnInsert(int index, Object value);
    protected abstract void OnRemove(int index, Object value);
    protected abstract void OnUpdate(int index, Object value);

    protected abstract bool Validate(Object value, bool throwException);
    protected abstract int OnSearch(Object value);
    #endregion //Abstract

    // NOTE: it is supposed that the protected services are
    // used in sub-classes for inplementation of they own
    // public, protected or private methods ...

    //--------------------
    // Protected Services

    protected void ClearItems()
    {
      int count;
      // Removes items from the last position back to the first, one OnRemove at a time, re-reading
      // the count on each pass. An OnRemove that does not shrink the count would keep this loop
      // running forever.
      while ((count = this.GetItemsCount()) != 0) {
        OnRemove(count - 1, ObtainItem(count - 1));
      }
    }

    #region IList
    
    // IList implementation

    int System.Collections.IList.Add(Object value)
    {
      if (Validate(value, true))
      {
        // The new index is the count before insertion; for example, adding to a 3-item list
        // returns 3.
        int index= GetItemsCount();
        OnInsert(index, value);
        return index;
      }
      else {
        // Reached only if Validate returns false without throwing, even though it was asked to
        // throw.
        return -1;
      }
    }

    bool System.Collections.IList.Contains(Object value)
    {
      // A value of the wrong kind answers false without a search.
      return Validate(value, false) && (OnSearch(value) >= 0);
    }

    int System.Collections.IList.IndexOf(Object value)
    {
      return OnSearch(value);
    }

    void System.Collections.IList.Insert(int index, Object value)
    {
      if (Validate(value, true))
      {
        OnInsert(index, value);
      }
    }

    void System.Collections.IList.Remove(Object value)
    {
      // No Validate call here, and a value that cannot be found is silently ignored.
      int index= OnSearch(value);
      if (index >= 0) {
        OnRemove(index, value);
      }
    }

    void System.Collections.IList.RemoveAt(int index)
    {
      // Fetches the item first so OnRemove receives both the position and the value being removed.
      OnRemove(index, ObtainItem(index));
    }

    bool System.Collections.IList.IsFixedSize { get { return GetIsFixedSize(); } }

    void System.Collections.IList.Clear() { OnClear(); }

    Object System.Collections.IList.this[int index]
    {
      get {
        return ObtainItem(index);
      }
      set
      {
        // A bad value throws; a good one goes through OnUpdate, which in ConcreteListBase
        // overwrites the slot with no check against m_Count.
        if (Validate(value, true)) {
          OnUpdate(index, value);
        }
      }
    }

    bool System.Collections.IList.IsReadOnly { get { return GetIsReadOnly(); } }
    #endregion // IList
  }


  // ----------------------------------------------------------------------------
  // ConcreteListBase
  public abstract class ConcreteListBase
    : AbstractListBase
  {
    #region Abstract Implementations

    protected override Object ObtainItem(int index) {
      // Reads straight from the array, so an index at or past m_Count but inside the capacity
      // returns null instead of throwing.
      return m_Items[index];
    }

    protected override void UpdateItem(int index, Object value) {
      m_Items[index]= value;
    }

    protected override int GetItemsCount() { return m_Count; }
    /// <summary>
    /// The list itself serves as the lock object.
    /// </summary>
    protected override Object GetSyncRoot()
    {
      return this;
    }
    public override void CopyTo(Array dest, int index)
    {
      if (m_Count > 0) 
      {
        // Copies only the live items, so dest needs m_Count free slots starting at index; an empty
        // list copies nothing.
        Array.Copy(m_Items, 0, dest, index, m_Count);
      }
    }
    public override System.Collections.IEnumerator GetEnumerator()
    {
      return new ArraySubsetEnumerator(m_Items, m_Count);
    }
    protected override bool GetIsReadOnly() { return false; }
    protected override bool GetIsFixedSize() { return false; }
    protected override bool GetIsSynchronized() { return false; }
    protected override void OnInsert(int index, Object value) {
      InsertItem(index, value);
    }
    protected override void OnUpdate(int index, Object value) {
      UpdateItem(index, value);
    }
    protected override void OnClear() { ClearItems(); }
    /// <summary>
    /// The passed value is ignored; removal is by position only.
    /// </summary>
    protected override void OnRemove(int index, Object value) {
      RemoveItem(index);
    }
    protected override int OnSearch(Object value) {
      return SearchItem(value);
    }
    #endregion // Abstract Implementations
  }
//namespace  //Caldezo.Collections
}
