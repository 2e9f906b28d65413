namespace Caldezo.Vocabulary
{
    //неймспейс для базисных концепций базы знаний
    public abstract class Concepts
    {
        /// <summary>
        /// The private constructor on an abstract class stops both instantiation and outside
        /// subclassing; these classes only group constants.
        /// </summary>
        private Concepts() { }

        //неймспейс для ключей доменного контекста
        public abstract class KnownNames
        {
            private KnownNames() { }

            /// <summary>
            /// Used as the "Name" of an attribute in the "Attributes" table, so it must match the
            /// stored name exactly.
            /// </summary>
            public static readonly string PrefixModel = "PrefixModel";

            public static readonly string EndingModel = "EndingModel"; 

        }

        //неймспейс для известных значений для разных атрибутов
        public abstract class KnownValues
        {
            private KnownValues() { }

            /// <summary>
            /// Mode values are strings, not numbers, and are compared as stored attribute text.
            /// </summary>
            public static readonly string EndingMode = "1";

            public static readonly string PrefixMode = "2";

        }
        
    }
}
