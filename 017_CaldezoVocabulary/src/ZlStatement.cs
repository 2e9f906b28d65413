using System.IO;

using Caldezo;
using Caldezo.Runtime;
using Caldezo.Integrator;
using Caldezo.Specialized;
using Caldezo.Management;
using Utilites = Caldezo.Management.Utilites;

namespace Caldezo.Vocabulary
{
    /// <summary>
    /// Its own state is the three handles written by Serialize; the attribute handles are shared
    /// per domain through DomainProperties.
    /// </summary>
    public class ZlStatement : BaseNeuron, IPersistent, IDiscovery
    {
        #region internal handlers

        // Доменный контекст для хранения состояния глобальных объектов
        // для доментов разных типов используются разные допметры, представленныщие объектом properties.
        private static object proertiesKey = new object();

        /// <summary>
        /// Доменный контекст для хранения состояния глобальных объектов
        /// для доментов разных типов используются разные допметры,
        /// представленныщие объектом properties.
        /// </summary>
        public class DomainProperties
        {
            /// <summary>
            /// элемент слова базовый (ground - земля, почва)
            /// </summary>
            public ObjectHandle WordBaseHandle;
            /// <summary>
            /// префиксная модель
            /// </summary>
            public ObjectHandle PrefixModelHandle;
            /// <summary>
            /// модель окончаний
            /// </summary>
            public ObjectHandle EndingModelHandle;
        }

        private string m_ToStringValue;

        ZlStatement.DomainProperties m_Properties;
        bool m_IsChanged;
        private ObjectHandle WordBaseGround; // слово
        private ObjectHandle m_PrefixModelGround;
        private ObjectHandle m_EndingModelGround;

        /// <summary>
        /// Ground of the prefix transform linked through the PrefixModel attribute.
        /// </summary>
        public ObjectHandle PrefixModelGround
        {
            get { return ModelGround(Properties.PrefixModelHandle, m_PrefixModelGround); }
            set { m_PrefixModelGround = value; }
        }

        /// <summary>
        /// Ground of the ending transform linked through the EndingModel attribute.
        /// </summary>
        public ObjectHandle EndingModelGround
        {
            get { return ModelGround(Properties.EndingModelHandle, m_EndingModelGround); }
            set { m_EndingModelGround = value; }
        }

        #endregion internal handlers

        /// <summary>
        /// Resolves the handles once per domain and caches them in dc.Properties under a private
        /// static key, so all instances in that domain share them.
        /// </summary>
        public static ZlStatement.DomainProperties GetProperties(DomainContext dc)
        {
            ZlStatement.DomainProperties properties = dc.Properties[proertiesKey] as ZlStatement.DomainProperties;

            if (properties == null)
            {
                properties = new ZlStatement.DomainProperties();
                properties.WordBaseHandle = Utilites.ResolveHandle(dc, "Attributes", "Name", "WordBase");
                properties.PrefixModelHandle = Utilites.ResolveHandle(dc, "Attributes", "Name", Concepts.KnownNames.PrefixModel);
                properties.EndingModelHandle = Utilites.ResolveHandle(dc, "Attributes", "Name", Concepts.KnownNames.EndingModel);
                dc.Properties[proertiesKey] = properties;
            }

            return properties;
        }

        /// <summary>
        /// Resolved lazily because DomainContext may not be set yet at construction.
        /// </summary>
        ZlStatement.DomainProperties Properties
        {
            get
            {
                if (m_Properties == null)
                    m_Properties = GetProperties(DomainContext);

                return m_Properties;

            }
        }

        // The model is read from the attribute connector while attached; the serialized value
        // stands in when there is no connector.
        private ObjectHandle ModelGround(ObjectHandle attribute, ObjectHandle stored)
        {
            if (m_Connector == null)
                return stored;

            using (IContainer children = GetChildComponents())
            using (IComposite model = children.AttachConnector(attribute))
                return model != null ? model.GroundHandle : ObjectHandle.Null;
        }

        public override string ToString()
        {
            // Cached after the first call; nothing here resets it, so later changes to WordBase
            // are not reflected.
            if (m_ToStringValue == null)
            {
                m_ToStringValue = System.Convert.ToString(GetAttributeComponent(Properties.WordBaseHandle));
                if (m_ToStringValue == null)
                    m_ToStringValue = string.Empty;
            }

            return m_ToStringValue;
        }



        public void Serialize(SerializeDirection direction, IConnector connector, System.IO.Stream stream)
        {
            switch (direction)
            {
                // Reading must follow the same field order as writing: prefix, ending, then word
                // base.
                case SerializeDirection.Input:
                    PrefixModelGround = ObjectHandle.ReadFrom(stream);
                    EndingModelGround = ObjectHandle.ReadFrom(stream);
                    WordBaseGround = ObjectHandle.ReadFrom(stream);
                    // After a load or a save the object matches the stream, so it is marked
                    // unchanged.
                    m_IsChanged = false;
                    break;

                case SerializeDirection.Output:
                    ObjectHandle.WriteTo(stream, PrefixModelGround);
                    ObjectHandle.WriteTo(stream, EndingModelGround);
                    ObjectHandle.WriteTo(stream, WordBaseGround);
                    m_IsChanged = false;
                    break;
            }
        }

        public bool IsChanged
        {
            get { return m_IsChanged; }
        }
    }
}
