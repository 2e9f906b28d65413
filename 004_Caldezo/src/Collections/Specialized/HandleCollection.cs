using System;
using System.Collections;
using System.IO;

using Caldezo;
using Caldezo.Collections;
using Caldezo.Data;

namespace Caldezo.Collections.Specialized
{
  public class HandleCollection 
    : ConcreteListBase, IPersistent
  {
    #region Constructor

    public HandleCollection() : base() {}
    #endregion // Constructor

    #region IPersistent Members
    
    // IPersistent interface implementation for handle collection type
    
    public void Serialize(SerializeDirection direction, IConnector connector, Stream stream)
    {
      switch (direction)
      {
        #region Loading
        
        // Loading
        case SerializeDirection.Reading:
        {
          // On load the count is itself stored as a handle, followed by that many handles. Writing
          // uses the same layout.
          int count= ObjectHandle.ReadFrom(stream).ToInt32();
          // Grows only. An array already larger than count is kept, so the slots after count are
          // cleared below to drop stale handles.
          this.EnsureCapacity(count);

          // Reading collection items
          for (int i= 0; i < count; i++) {
            this.m_Items[i]= ObjectHandle.ReadFrom(stream);
          }

          // Clearing unused items
          for (int i= count; i < m_Items.Length; i++)
          {
            m_Items[i]= null;
          }

          this.m_Count= count;
          break;
        }
        #endregion // Loading

        #region Storing

        // Storing
        case SerializeDirection.Writing:
        {
          // The cast expects every stored item to be an ObjectHandle, which Validate enforces on
          // every public insert path.
          int count= this.m_Count;
          ObjectHandle.WriteTo(stream, new ObjectHandle(count));

          // Writing collection items
          for (int i= 0; i < count; i++) {
            ObjectHandle.WriteTo(stream, (ObjectHandle)this.m_Items[i]);
          }
          break;
        }
        #endregion // Storing

        #region Default
        default:
        {
          throw new Exception("Unknown Caldezo.SerializeDirection = " + direction.ToString());
        }
        #endregion // Default
      }
    }
    #endregion // IPersistent Memebers
    
    /// <summary>
    /// Adds an item to the end of the collection.
    /// </summary>
    public int Add(ObjectHandle handle) { return ((IList)this).Add(handle); }

    /// <summary>
    /// Remove specified item from the collection.
    /// </summary>
    public void Remove(ObjectHandle handle)
    {
      int index= OnSearch(handle);
      if (index >= 0) {
        this.OnRemove(index, handle);
      }
    }

    /// <summary>
    /// Only ObjectHandle values are accepted. When asked to throw, the type check raises
    /// InvalidCastException.
    /// </summary>
    protected override bool Validate(Object value, bool throwException)
    {
      // Caldezo.HandleCollection can store only Caldezo.ObjectHandles

      bool isHandle= (value is ObjectHandle);

      if (throwException && !isHandle) {
        throw new InvalidCastException(
          "SyanpseCollection can store only Synapse objects");
      }

      return isHandle;
    }
    
    /// <summary>
    /// Returns the item at specified index.
    /// </summary>
    public ObjectHandle this[int index]
    {
      get { return (ObjectHandle)((IList)this)[index]; }
      set { ((IList)this)[index]= value; }
    }
  
    /// <summary>
    /// Returns a generic array of all collection items.
    /// </summary>
    public ObjectHandle[] ToArray()
    {
      // Sized from Count before the copy. CopyTo copies only the m_Count live items.
      ObjectHandle[] temp= new ObjectHandle[Count];
      this.CopyTo(temp, 0);
      return temp;
    }
  }
}
