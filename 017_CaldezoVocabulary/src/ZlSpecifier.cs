/*
 * Specifier descriptor built on AttributeDescriptor rather than BaseNeuron, so it carries its own
 * copy of the name-based attribute and vector helpers. Names are resolved to handles in the
 * domain's Attributes table by Name, then used to read or write values or to open child vectors
 * keyed by handle. On Init it creates a ZlAttributes vector, and the ZlAttributes property lists
 * the handles engaged in it through AddChildrenNode.
 */
using System.Collections;

using Caldezo;
using Caldezo.Integrator;
using Caldezo.Management;
using Utilites = Caldezo.Management.Utilites;
using Caldezo.Specialized;
using Caldezo.Reflection;
using Caldezo.Runtime;


namespace Caldezo.Vocabulary
{
    public class ZlSpecifier : AttributeDescriptor
    {
        #region climb

        public ZlSpecifier()
            : base()
        {
        }

        #endregion

        #region constructor

        protected override void SetConnector(SerializeDirection direction, IConnector connector)
        {
            base.SetConnector(direction, connector);

            switch (direction)
            {
                // The ZlAttributes vector is created only on the Init pass; other directions leave
                // vectors untouched.
                case SerializeDirection.Init:
                    // установим связи только при создании - если уже есть, то не изменяются
                    // добавим вектор для поддержки "воронки"
                    CreateVector("ZlAttributes");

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

            // With no domain context the lookup is skipped and null is returned, the same result
            // as an attribute that holds no value.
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

                // Set once the write has been issued; it does not come from SetAttributeComponent,
                // so false only means there was no domain context.
                res = true;
            }

            return res;
        }

        public void CreateVector(string VectorName)
        {
            ObjectHandle hAttr;

            // Resolves the name without a DomainContext check and passes the handle to the
            // handle-based CreateVector overload.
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
                // A null connector is treated as a missing vector and leaves res null, so
                // ZlAttributes can return null instead of an empty array.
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
                        // sized from Count, so each entry fills one slot in enumeration order.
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

                        // The child is looked up in the domain sector by its handle and engaged in
                        // the vector under that same handle, the key later returned by
                        // GetChildrenNodes and used by DelChildrenNode.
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

                        // Removes by handle; a missing vector makes this a no-op.
                        items.RemoveConnector(h);
                    }
                }
            }
        }

        #endregion methodes
        #region exported properties

        public ObjectHandle[] ZlAttributes
        {
            get
            {
                // Null when the ZlAttributes vector is absent; otherwise one handle per engaged
                // child.
                return GetChildrenNodes("ZlAttributes");
            }
        }

        #endregion
    }
}
