using Caldezo;
using Caldezo.Runtime;
using Caldezo.Integrator;
using Caldezo.Specialized;
using Caldezo.Reflection;
using Caldezo.Management;

namespace Caldezo.Vocabulary
{
    // Предполагается, что все атрибуты будут иметь название (Name) и описание (Description) 
    public class ZlCategoryAttribute : BaseNeuron
    {

        #region constructor

        protected override void SetConnector(SerializeDirection direction, IConnector connector)
        {
            base.SetConnector(direction, connector);

            switch (direction)
            {
                // Runs only on Init, so re-attaching an existing object keeps its vector and its
                // links.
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
        /// Relies on the "ZlAttributes" vector that was created on Init.
        /// </summary>
        public void AddHandleToZlAttributes(ObjectHandle h)
        {
            AddChildrenNode("ZlAttributes", h);
        }

        public void DelHandleInZlAttributes(ObjectHandle h)
        {
            DelChildrenNode("ZlAttributes", h);
        }

        /// <summary>
        /// Свойство для выборки или изменения имени категории атрибута.
        /// </summary>
        public string Name
        {
            get
            {
                object res = null;
                string val = "";

                // Empty string when unset or when there is no domain context.
                res = GetAttributeVal("Name");

                if (res != null)
                {
                    val = res.ToString();
                }

                return val;
            }
            set
            {
                SetAttributeVal("Name", value);
            }
        }

        #endregion methodes
    }
}
