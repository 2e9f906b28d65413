using System;
using System.Collections;

using Caldezo;
using Caldezo.Runtime;
using Caldezo.Integrator;

namespace Caldezo.Vocabulary
{
    public partial class ZlTransform
    {
        #region specifiers

        /// <summary>
        /// Handles of the children of this transform whose attribute is a ZlSpecifier, in the
        /// order the transform enumerates them.
        /// </summary>
        public ObjectHandle[] GetSpecifierHandlesList()
        {
            ArrayList res = new ArrayList();

            using (NativeWarden children = GetChildComponents() as NativeWarden)
            {
                foreach (DictionaryEntry de in children)
                {
                    ObjectHandle h = (ObjectHandle)de.Key;
                    using (IConnector attr = DomainContext.AttachConnector(h))
                    {
                        if (attr != null && attr.Component is ZlSpecifier)
                            res.Add(h);
                    }
                }
            }

            return (ObjectHandle[])res.ToArray(typeof(ObjectHandle));
        }

        /// <summary>
        /// Specifier handle to flexia text of a transform, sorted by handle.
        /// </summary>
        public static SortedList GetFlexiaSortedList(IComposite transform)
        {
            SortedList res = new SortedList();
            ZlTransform zt = (ZlTransform)transform.Component;

            foreach (ObjectHandle h in zt.GetSpecifierHandlesList())
                res[h] = Convert.ToString(zt.GetAttributeComponent(h));

            return res;
        }

        #endregion specifiers
    }
}
