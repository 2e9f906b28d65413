/*
 * Gives component classes a name-based way to reach their attributes and child vectors. Each
 * helper first turns a name into an attribute handle by looking it up in the domain context's
 * Attributes table by Name. It then reads or writes that attribute's value, or opens the child
 * vector keyed by the handle. Vectors are created with CreateVector, listed with GetChildrenNodes,
 * and edited with AddChildrenNode and DelChildrenNode. The listing and editing helpers return null
 * or do nothing when the vector is absent, so subclasses create their vectors during Init before
 * use.
 */
using System.Collections;

using Caldezo;
using Caldezo.Integrator;
using Caldezo.Management;
using Utilites = Caldezo.Management.Utilites;
using Caldezo.Specialized;
using Caldezo.Runtime;

namespace Caldezo.Vocabulary
{
    public class BaseNeuron : GenericComponent
    {
        #region internal handlers
        /// <summary>
        /// Handle of the component named Caldezo.Ganglion.Indexing.Controller; it is resolved only
        /// when the connector is set with the Init direction and is left unset for every other
        /// direction.
        /// </summary>
        private ObjectHandle m_hIndxId;
        private ObjectHandle m_hRingId;
        #endregion internal handlers
        #region climb

        public BaseNeuron()
            : base()
        {
        }

        #endregion

        #region constructor

        protected override void SetConnector(SerializeDirection direction, IConnector connector)
        {
            base.SetConnector(direction, connector);

            // Only Init resolves the two handles; every other direction just passes through to the
            // base class.
            switch (direction)
            {
                case SerializeDirection.Init:
                    // получение связанных объектов
                    m_hIndxId = Utilites.ResolveHandle(DomainContext, "Components", "Name", "Caldezo.Ganglion.Indexing.Controller");
                    m_hRingId = Utilites.ResolveHandle(DomainContext, "Attributes", "Name", "DependentInstances");
                    break;
            }
        }

        #endregion
        #region methodes

        /// <summary>
        /// Выбрать значение атрибута
        /// </summary>
        /// <param name="name">имя атрибута</param>
        /// <returns>объект</returns>
        public object GetAttributeVal(string name)
        {
            object val = null;

            // Without a domain context the lookup is skipped and null is returned, which callers
            // cannot tell apart from an attribute whose value is null.
            if ((DomainContext != null))
            {
                ObjectHandle hAttr;

                // найти атрибут
                hAttr = Utilites.ResolveHandle(DomainContext, "Attributes", "Name", name);

                // получить значение атрибута
                val = GetAttributeComponent(hAttr);
            }

            return val;
        }

        /// <summary>
        /// Установить значение атрибута
        /// </summary>
        /// <param name="name">имя атрибута</param>
        /// <param name="val">значение атрибута</param>
        /// <returns>успех</returns>
        public bool SetAttributeVal(string name, object val)
        {
            bool res = false;

            if ((DomainContext != null))
            {
                ObjectHandle hAttr;

                // найти атрибут
                hAttr = Utilites.ResolveHandle(DomainContext, "Attributes", "Name", name);

                // установить значение атрибута
                SetAttributeComponent(hAttr, val);

                // The flag is set once the write has been issued and is not taken from
                // SetAttributeComponent, so false only means there was no domain context.
                res = true;
            }

            return res;
        }

        public void CreateVector(string VectorName)
        {
            ObjectHandle hAttr;

            // The name is resolved without first checking DomainContext; subclasses call this from
            // their Init branch after the base SetConnector has run.
            hAttr = Utilites.ResolveHandle(DomainContext, "Attributes", "Name", VectorName);
            CreateVector(hAttr);
        }

        public ObjectHandle[] GetChildrenNodes(string vectorName)
        {
            ObjectHandle hAttr;
            NativeWarden items = null;
            ObjectHandle[] res = null;

            using (NativeWarden iitems = GetChildComponents() as NativeWarden)
            {
                // зайдем в вектор
                hAttr = Utilites.ResolveHandle(DomainContext, "Attributes", "Name", vectorName);
                // A null connector is treated as a missing vector, so res stays null and callers
                // get null rather than an empty array.
                using (IComposite citems = iitems.AttachConnector(hAttr))
                {
                    // теперь в вектор
                    if (citems != null)
                    {
                        // вектор есть
                        items = (NativeWarden)citems;

                        // создадим массив выходных данных
                        res = new ObjectHandle[items.Count];

                        // получим эдементы вектора
                        int i = 0;

                        // Only the keys, which are the child handles, are copied; the array was
                        // sized from Count, so a vector holding A and B yields {A, B} in
                        // enumeration order.
                        foreach (DictionaryEntry de in items)
                        {
                            res[i] = (ObjectHandle)de.Key;
                            i++;
                        }

                    }
                }
            }
            return res;
        }

        public void AddChildrenNode(string vectorName, ObjectHandle h)
        {
            ObjectHandle hAttr = ObjectHandle.Null;
            NativeWarden items = null;

            using (NativeWarden tmpItems = GetChildComponents() as NativeWarden)
            {
                // Найти атрибут
                hAttr = Utilites.ResolveHandle(DomainContext, "Attributes", "Name", vectorName);

                using (IComposite citems = tmpItems.AttachConnector(hAttr))
                {
                    // получить вектор
                    if (citems != null)
                    {
                        // вектор есть
                        items = (NativeWarden)citems;

                        // The child is attached through the domain sector by its handle and
                        // engaged in the vector under that same handle, which is the key
                        // GetChildrenNodes reads back and DelChildrenNode removes by.
                        using (NativeSector secItems = DomainContext.GetSector())
                        {
                            using (IComposite cchild = secItems.AttachConnector(h))
                            {
                                items.EngageConnector(h, cchild);
                            }
                        }
                    }
                }
            }

        }

        public void DelChildrenNode(string vectorName, ObjectHandle h)
        {
            ObjectHandle hAttr = ObjectHandle.Null;
            NativeWarden items = null;

            using (NativeWarden tmpItems = GetChildComponents() as NativeWarden)
            {
                // Найти атрибут
                hAttr = Utilites.ResolveHandle(DomainContext, "Attributes", "Name", vectorName);

                using (IComposite citems = tmpItems.AttachConnector(hAttr))
                {
                    // получить вектор
                    if (citems != null)
                    {
                        // вектор есть
                        items = (NativeWarden)citems;

                        // Removal is by the child's handle; when the vector is missing nothing
                        // happens.
                        items.RemoveConnector(h);
                    }
                }
            }
        }

        #endregion methodes
    }
}
