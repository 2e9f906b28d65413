using Caldezo.Runtime;
using Caldezo.Reflection;

namespace Caldezo.Collections
{
    public delegate void CollectionItemChangeEventHandler(object sender, CollectionItemChangeEventArgs e);

    /// <summary>
    /// Change notifications for collections, raised in pairs around each insert and remove.
    /// </summary>
    public interface ICollectionEvents
    {
        /// <summary>
        /// Occurs just before new item is inserted into collection.
        /// </summary>
        event CollectionItemChangeEventHandler Inserting;
        
        /// <summary>
        /// Occurs just after new item is inserted into collection.
        /// </summary>
        event CollectionItemChangeEventHandler Inserted;
        
        /// <summary>
        /// Occurs just before item is removed from collection..
        /// </summary>
        event CollectionItemChangeEventHandler Removing;
        
        /// <summary>
        /// Occurs just after item is removed from collection..
        /// </summary>
        event CollectionItemChangeEventHandler Removed;
    }
}
