using System;
using Caldezo.Collections;

namespace Caldezo.Desktop.Configuration
{
  /// <summary>
  /// Represents IConfigurationElement collection
  /// <seealso cref="Caldezo.Desktop.Configuration.IConfigurationElement"/> 
  /// </summary>
  public class ElementsCollection : ConcreteListBase, ICollectionEvents
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ElementsCollection"/> class.
    /// </summary>
    public ElementsCollection() { }

    /// <summary>
    /// Gets or sets the <see cref="Caldezo.Desktop.Configuration.IConfigurationElement"/> at the specified index.<br/>
    /// This is the default index property.
    /// </summary>
    public new IConfigurationElement this[int index]
    {
      // The cast throws InvalidCastException if the stored item does not implement
      // IConfigurationElement.
      get { return (IConfigurationElement)(((System.Collections.IList)this)[index]); }
      set { ((System.Collections.IList)this)[index] = value; }
    }

    /// <summary>
    /// Gets the <see cref="Caldezo.Desktop.Configuration.IConfigurationElement"/> element by unique caption.
    /// </summary>
    public IConfigurationElement this[string caption]
    {
      get
      {
        // This is a linear scan that returns the first element whose caption matches exactly,
        // including case. It returns null when there is no match.
        foreach (IConfigurationElement c in this)
        {
          if (c.Caption == caption)
          {
            return c;
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Adds new IConfigurationElement instance to the collection.
    /// </summary>
    public int Add(IConfigurationElement value)
    {
      // Returns the position the base list reports for the new item.
      return ((System.Collections.IList)this).Add(value);
    }
        
    /// <summary>
    /// Adds an array of <see cref="Caldezo.Desktop.Configuration.IConfigurationElement"/>.<br/>
    /// </summary>
    public virtual void AddRange(IConfigurationElement[] elements)
    {
      if (elements == null)
      {
        throw new ArgumentNullException("elements");
      }
      // An empty array adds nothing. Elements are added one at a time, so if one fails partway,
      // the ones before it stay in the list.
      if (elements.Length > 0)
      {
        for (int i = 0; i < elements.Length; ++i)
        {
          this.Add(elements[i]);
        }
      }
    }
    
    /// <summary>
    /// Gets index of the specified IConfigurationElement.
    /// </summary>
    public int IndexOf(IConfigurationElement value)
    {
      return ((System.Collections.IList)this).IndexOf(value);
    }
        
    /// <summary>
    /// Inserts the <see cref="Caldezo.Desktop.Configuration.IConfigurationElement"/> at the specified position.
    /// </summary>
    public void Insert(int index,IConfigurationElement value)
    {
      ((System.Collections.IList)this).Insert(index, value);
    }
    
    /// <summary>
    /// Removes the specified IConfugurationElement.
    /// </summary>
    public void Remove(IConfigurationElement value)
    {
      ((System.Collections.IList)this).Remove(value);
    }
    
    /// <summary>
    /// Removes the <see cref="Caldezo.Desktop.Configuration.IConfigurationElement"/> at specified index.
    /// </summary>
    public void RemoveAt(int index)
    {
      ((System.Collections.IList)this).RemoveAt(index);
    }
    
    /// <summary>
    /// Clears the collection.
    /// </summary>
    public void Clear()
    {
      ((System.Collections.IList)this).Clear();
    }
    
    /// <summary>
    /// Determines whether the specified <see cref="Caldezo.Desktop.Configuration.IConfigurationElement"/> is in the collection.
    /// </summary>
    public bool Contains(IConfigurationElement value)
    {
      return ((System.Collections.IList)this).Contains(value);
    }
        
    protected override void OnInsert(int index, object value)
    {
      if(Inserting != null)
      {
        Inserting(this,new CollectionItemChangeEventArgs(index,value));
      }
      base.OnInsert(index, value);
      if(Inserted != null)
      {
        Inserted(this,new CollectionItemChangeEventArgs(index,value));
      }
    }
    
    protected override void OnRemove(int index, object value)
    {
      if(Removing != null)
      {
        Removing(this,new CollectionItemChangeEventArgs(index,value));
      }
      base.OnRemove(index,value);
      if(Removed != null)
      {
        Removed(this,new CollectionItemChangeEventArgs(index,value));
      }
    }
    
    protected override void OnUpdate(int index, object value)
    {
      // The old item is read before base.OnUpdate replaces it, so the Removing and Removed
      // handlers get the outgoing element rather than the new one. If the stored item is not an
      // IConfigurationElement, this is null.
      object oldValue = this.m_Items[index] as IConfigurationElement;
      if(Removing != null)
      {
        Removing(this,new CollectionItemChangeEventArgs(index,oldValue));
      }
      if(Inserting != null)
      {
        Inserting(this,new CollectionItemChangeEventArgs(index,value));
      }
      base.OnUpdate(index, value);
      if(Removed != null)
      {
        Removed(this,new CollectionItemChangeEventArgs(index,oldValue));
      }
      if(Inserted != null)
      {
        Inserted(this,new CollectionItemChangeEventArgs(index,value));
      }
    }
    
    protected override bool Validate(object value, bool throwException)
    {
      // Any type that implements IConfigurationElement passes, not only one exact class. With
      // throwException false, a wrong type gives false instead of an exception.
      if(!(typeof(IConfigurationElement).IsAssignableFrom(value.GetType())))
      {
        if(throwException)
        {
          throw new ArgumentException("value must be inherited from type IConfigurationElement","value");
        }
        return false;
      }
      return true;
    }
    
    /// <inheritdoc/>
    public event CollectionItemChangeEventHandler Inserted;
    
    /// <inheritdoc/>
    public event CollectionItemChangeEventHandler Inserting;
    
    /// <inheritdoc/>
    public event CollectionItemChangeEventHandler Removing;
    
    /// <inheritdoc/>
    public event CollectionItemChangeEventHandler Removed;
  };

}
