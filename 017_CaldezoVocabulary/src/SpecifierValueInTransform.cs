using Caldezo;
using Caldezo.Integrator;

namespace Caldezo.Vocabulary
{
    /// <summary>
    /// класс для создания элемента списка спецификаторов и их значения
    /// </summary>
    public class SpecifierValueInTransform
    {
        /// <summary>
        /// хэндл атрибута-спецификатора
        /// </summary>
        public ObjectHandle SpecifierHandle;
        /// <summary>
        /// значение спецификатора
        /// </summary>
        public object SpecifierValue; 

        /// <summary>
        /// конструктор
        /// </summary>
        public SpecifierValueInTransform()
        {
        }

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="SpecHandle">хэндл спецификатора</param>
        /// <param name="SpecValue">значение спецификатора</param>
        public SpecifierValueInTransform(ObjectHandle SpecHandle, object SpecValue)
        {
            // Pairs a specifier attribute handle with its value; both are stored as given, without
            // any check.
            SpecifierHandle = SpecHandle;
            SpecifierValue = SpecValue;
        }

    }
}
