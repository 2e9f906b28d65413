/*
 * Transform node that caches its display text from the name attribute and gathers the distinct
 * text values of its specifier attributes into a string collection.
 */
using System;
using System.Collections.Specialized;

using Caldezo;
using Caldezo.Integrator;
using Caldezo.Specialized;
using Caldezo.Management;

namespace Caldezo.Vocabulary
{
    public partial class ZlTransform : BaseNeuron
    {
        #region internal handlers

        private string m_ToStringValue;

        #endregion internal handlers

        #region idisjunkt

        protected override void SetConnector(SerializeDirection direction, IConnector connector)
        {
            // The cached text is cleared before the base handler runs for every direction, so the
            // next ToString rereads the name after any connector change.
            m_ToStringValue = null;

            base.SetConnector(direction, connector);
        }

        public override string ToString()
        {
            if (m_ToStringValue == null)
            {
                // Convert.ToString turns a null value into an empty string, and the check below
                // still guarantees ToString never returns null.
                m_ToStringValue = System.Convert.ToString(GetAttributeComponent(Caldezo.Specialized.Concepts.NameAttribute));
                if (m_ToStringValue == null)
                    m_ToStringValue = string.Empty;
            }

            return m_ToStringValue;
        }


        public StringCollection GetEndingsList()
        {
            
            StringCollection tmpSC = new StringCollection();

            //получаем массив хэндлов спецификаторов
            foreach (ObjectHandle tmpHandle in GetSpecifierHandlesList())
            {
                //получаем значение спецификатора на основе хэндла
                object tmpSpecifierValue = this.GetAttributeComponent(tmpHandle);
                string tmpString = tmpSpecifierValue.ToString();

                //если StringCollection не содержит данное значение, то записываем его в StringCollection. таким образом
                //исключаются повторения в одном трансформе.
                if (!tmpSC.Contains(tmpString))
                {
                    // Duplicates are dropped by exact, case-sensitive comparison, with first-seen
                    // order kept; for example, values "a", "b", "a" give {"a", "b"}.
                    tmpSC.Add(tmpString);
                }

                //на всякий случай обнуляем переменные
                tmpString = null;
                tmpSpecifierValue = null;
            }


            return tmpSC;
        }

        #endregion idisjunkt

    }

}
