/*
 * A dictionary from ObjectHandle keys to objects, stored as a sparse three-level table addressed
 * by the handle's 32-bit value. The top 10 bits pick one of 1024 chunk slots, the next 11 bits
 * pick a cell inside a 2048-slot chunk, and the low 11 bits pick a slot in a 2048-slot cell.
 * Chunks and cells are created on the first store and freed again when their last entry goes. A
 * null value means "no entry", so storing null deletes the key. The nested Enumerator walks the
 * whole 32-bit key space in order, skipping missing chunks and cells.
 */
using System;
using System.Collections;

using Caldezo;


namespace Caldezo.Collections.Specialized
{
  [Serializable]
  public class HandleObjectDictionary 
    : IDictionary
  {
    private object[] m_Array;
    private int m_Count;

    public HandleObjectDictionary()
    {
      m_Count= 0;
      // The top level always has 1024 slots, one for each value of bits 22 to 31.
      m_Array= new object[1024];
    }

    #region IDictionary interface members

    public object this[ObjectHandle ObjectHandle]
    { 
      get
      {
        int hld= ObjectHandle.ToInt32();

        // Example: handle 5000 gives i1 = 5000 & 2047 = 904, i2 = 5000 >> 11 = 2 and i3 = 0, since
        // 2 * 2048 + 904 = 5000. The masks send negative handles to the upper top-level slots
        // instead of out of range.
        int i1= (hld >>  0)  & (2048 - 1);
        int i2= (hld >> 11)  & (2048 - 1);
        int i3= (hld >> 22)  & (1024 - 1);

        object[] chunk;
        // A missing chunk or cell means no key in that range, so the lookup answers null without
        // allocating anything.
        if ((chunk= ((object[])this.m_Array[i3])) == null) {
          return null;
        }

        object[] cell;
        if ((cell= ((object[])chunk[i2])) == null) {
          return null;
        }
        
        return cell[i1];
      }
      set
      {
        // Only a non-null value is stored; null falls through to Remove below.
        if (value != null)
        {
          int hld= ObjectHandle.ToInt32();

          int i1= (hld >>  0)  & (2048 - 1);
          int i2= (hld >> 11)  & (2048 - 1);
          int i3= (hld >> 22)  & (1024 - 1);

          object[] chunk= (object[])this.m_Array[i3];
          if (chunk == null) {
            chunk= new object[2048];
            this.m_Array[i3]= chunk;
          }

          object[] cell= (object[])chunk[i2];
          if (cell == null) {
            cell= new object[2048];
            chunk[i2]= cell;
          }

          // Count rises only when the slot was empty, so overwriting an existing key keeps the
          // count the same.
          if (cell[i1] == null) {
            m_Count++;
          }
          cell[i1]= value;
          return;
        }

        Remove(ObjectHandle);
      }
    }

    public void Remove(ObjectHandle ObjectHandle)
    {
      int hld= ObjectHandle.ToInt32();

      int i1= (hld >>  0)  & (2048 - 1);
      int i2= (hld >> 11)  & (2048 - 1);
      int i3= (hld >> 22)  & (1024 - 1);

      object[] chunk;
      if ((chunk= ((object[])this.m_Array[i3])) == null) {
        return;
      }

      object[] cell;
      if ((cell= ((object[])chunk[i2])) == null) {
        return;
      }

      // Removing an absent key changes nothing.
      if (cell[i1] != null)
      {
        m_Count--;
        cell[i1]= null;

        // Each check scans all 2048 slots. An emptied cell is unlinked, and then an emptied chunk
        // too, so empty branches do not stay allocated.
        if (CalcChildrenCount(cell) < 1) {
          chunk[i2]= null;

          if (CalcChildrenCount(chunk) < 1) {
            m_Array[i3]= null;
          }
        }
      }
    }

    private int CalcChildrenCount(object[] array)
    {
      int counter= 0;

      for (int i= 0; i < array.Length; i++)
      {
        if (array[i] != null) {
          counter++;
        }
      }

      return counter;
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      return new HandleObjectDictionary.Enumerator(this);
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public bool ContainsKey(ObjectHandle key)
    {
      // True only when a non-null value is stored for the key.
      return this[key] != null;
    }

    public void Add(ObjectHandle key, object value)
    {
      object current= this[key];
      // Adding over an existing key throws instead of replacing it; the indexer is the way to
      // overwrite.
      if (current != null) {
        throw new System.Exception(String.Format(
          "Collection already contains ObjectHandle='{0}' with value='{1}', adding value='{2}'",
          Convert.ToString(key), Convert.ToString(current), Convert.ToString(value)));
      }

      this[key]= value;
    }

    System.Collections.IDictionaryEnumerator IDictionary.GetEnumerator()
    {
      return new HandleObjectDictionary.Enumerator(this);
    }

    object IDictionary.this[object key]
    {
      get { return this[(ObjectHandle)key]; }
      set { this[(ObjectHandle)key]= value; }
    }

    void IDictionary.Remove(object key)
    {
      this.Remove((ObjectHandle)key);
    }

    bool IDictionary.Contains(object key)
    {
      return this[(ObjectHandle)key] != null;
    }

    public void Clear()
    {
      // Replacing the top array releases all chunks and cells at once.
      m_Array= new object[1024];
      m_Count= 0;
    }

    public System.Collections.ICollection Values
    {
      get
      {
        // Keys and Values are copies built by enumerating in ascending key order, and they do not
        // follow later changes.
        ArrayList values= new ArrayList(m_Count);
        foreach (DictionaryEntry entry in this) {
          values.Add(entry.Value);
        }
        return values;
      }
    }

    void IDictionary.Add(object key, object value)
    {
      this.Add((ObjectHandle)key, value);
    }

    public System.Collections.ICollection Keys
    {
      get
      {
        ArrayList keys= new ArrayList(m_Count);
        foreach (DictionaryEntry entry in this) {
          keys.Add(entry.Key);
        }
        return keys;
      }
    }

    public bool IsFixedSize { get { return false; } }

    public bool IsSynchronized { get { return false; } }

    public int Count { get { return m_Count; } }

    public void CopyTo(System.Array array, int index)
    {
      foreach (DictionaryEntry entry in this) {
        // Writes one DictionaryEntry per stored key, starting at index.
        array.SetValue(entry, index++);
      }
    }

    public object SyncRoot { get { return this; } }
    #endregion


    private class Enumerator : IDictionaryEnumerator
    {
      public Enumerator(HandleObjectDictionary dictionary)
      {
        this.m_Dictionary= dictionary;
        this.Reset();
      }

      public object Current { get { return Entry; } }

      public bool MoveNext()
      {
        m_CurrentIndex++;

        // The position is a long covering the full unsigned 32-bit range, so it can pass 2^31
        // without overflow and the loop still ends.
        while (m_CurrentIndex < 0x100000000L)
        {
          int i3= (int) ((m_CurrentIndex >> 22)  & 1023);
          int i2= (int) ((m_CurrentIndex >> 11)  & 2047);
          int i1= (int) ((m_CurrentIndex >>  0)  & 2047);

          object[] chunk;
          if ((chunk= ((object[])this.m_Dictionary.m_Array[i3])) == null) {
            // A missing chunk skips the 2^22 positions it covers, and a missing cell below skips
            // 2^11.
            m_CurrentIndex+= (1 << 22);
            continue;
          }

          object[] cell;
          if ((cell= ((object[])chunk[i2])) == null) {
            m_CurrentIndex+= (1 << 11);
            continue;
          }

          if (cell[i1] == null) {
            m_CurrentIndex++;
            continue;
          }

          this.m_Value= cell[i1];
          // The position stays on the found slot, and Key and Value describe it until the next
          // MoveNext.
          return true;          
        }

        return false;
      }

      public void Reset()
      {
        m_CurrentIndex= -1;
        m_Value= null;
      }

      public DictionaryEntry Entry
      {
        // The key is rebuilt from the position; the int cast turns positions at or above 2^31 back
        // into the negative handle values they came from.
        get { return new DictionaryEntry(new ObjectHandle((int) m_CurrentIndex), m_Value); }
      }

      public object Key
      {
        get { return new ObjectHandle((int) m_CurrentIndex); }
      }

      public object Value
      {
        get { return m_Value; }
      }

      HandleObjectDictionary m_Dictionary;
      long m_CurrentIndex;
      object m_Value;
    }
  }
} // Caldezo.Collections.Specialized
