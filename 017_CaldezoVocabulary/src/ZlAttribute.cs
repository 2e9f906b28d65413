/*
 * Models a vocabulary attribute whose Name, Description and DisplayName are stored as named
 * attribute values through the BaseNeuron helpers. It also keeps a ZlCategoryAttributes vector of
 * handles to its categories. The vector is created when the connector is set for Init, and the
 * add, remove and listing members all reach it by that name.
 */
using Caldezo;
using Caldezo.Runtime;
using Caldezo.Integrator;
using Caldezo.Specialized;
using Caldezo.Reflection;
using Caldezo.Management;

namespace Caldezo.Vocabulary
{
    // Предполагается, что все атрибуты будут иметь название (Name) и описание (Description) 
    public class ZlAttribute : BaseNeuron
    {

        #region constructor

        protected override void SetConnector(SerializeDirection direction, IConnector connector)
        {
            base.SetConnector(direction, connector);

            switch (direction)
            {
                // The vector is made only on Init, so before that point additions are dropped and
                // ZlCategoryAttributes returns null.
                case SerializeDirection.Init:
                    CreateVector("ZlCategoryAttributes");
                    break;
            }
        }

        #endregion

        #region methodes

        /// <summary>
        /// Relies on the "ZlCategoryAttributes" vector that was created on Init.
        /// </summary>
        public void AddHandleToZlCategoryAttributes(ObjectHandle h)
        {
            AddChildrenNode("ZlCategoryAttributes", h);
        }

        public void DelHandleInZlCategoryAttributes(ObjectHandle h)
        {
            DelChildrenNode("ZlCategoryAttributes", h);
        }

        /// <summary>
        /// Свойство для выборки или изменения имени атрибута.
        /// </summary>
        public string Name
        {
            get
            {
                object res = null;
                string val = "";

                // A missing value yields an empty string rather than null, and any non-string
                // value is turned into text with ToString.
                res = GetAttributeVal("Name");

                if (res != null)
                {
                    val = res.ToString();
                }

                return val;
            }
            set
            {
                // The success flag from SetAttributeVal is discarded, so assigning without a
                // domain context is silently ignored.
                SetAttributeVal("Name", value);
            }
        }

        /// <summary>
        /// Свойство для выборки или изменения описания атрибута.
        /// </summary>
        public string Description
        {
            get
            {
                object res = null;
                string val = "";

                res = GetAttributeVal("Description");
                if (res != null)
                {
                    val = res.ToString();
                }

                return val;
            }
            set
            {
                SetAttributeVal("Description", value);
            }
        }

        /// <summary>
        /// Свойство для выборки или изменения отображаемого имени атрибута.
        /// </summary>
        public string DisplayName
        {
            get
            {
                object res = null;
                string val = "";

                res = GetAttributeVal("DisplayName");
                if (res != null)
                {
                    val = res.ToString();
                }

                return val;
            }
            set
            {
                SetAttributeVal("DisplayName", value);
            }
        }
          
        /// <summary>
        /// выборка всех ктегорий атрибута
        /// </summary>
        public ObjectHandle[] ZlCategoryAttributes
        {
            get
            {
                // Returns the stored category handles, or null when the vector has not been
                // created.
                return GetChildrenNodes("ZlCategoryAttributes");
            }
        }

        #endregion methodes
    }
}
