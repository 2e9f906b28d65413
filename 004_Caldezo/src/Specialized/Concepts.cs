/*
 * Holds the fixed handles that descriptors and factories use to find system attributes, type ids
 * and tables. Descriptor classes create and read their children under these handles:
 * TableDescriptor under SelectedAttributesAttribute, SelectedComponentsAttribute and
 * DefaultTypeIdAttribute, and TypeDescriptor under QualifiedTypeNameAttribute and
 * KernelObjectKindIdAttribute. Factories choose a component's type by passing an id such as
 * TypeDescriptorTypeId or TableDescriptorTypeId to CreateConnector. Every value is assigned once
 * in the static constructor and is read-only after that.
 */
using Caldezo;
using Caldezo.Runtime;
using Caldezo.Reflection;

namespace Caldezo.Specialized
{
    /// <summary>
    /// Sealed and with a private constructor, so the class only serves as a holder of static
    /// handles.
    /// </summary>
    public sealed class Concepts
    {
        // System predefined handles
        public static readonly ObjectHandle FirstUserHandle;
        public static readonly ObjectHandle GroundHandleAttribute;
        public static readonly ObjectHandle KindIdHandleAttribute;
        public static readonly ObjectHandle TypeIdHandleAttribute;
        public static readonly ObjectHandle PlasmaHandleAttribute;
        public static readonly ObjectHandle NameAttribute;
        public static readonly ObjectHandle DescriptionAttribute;

        /// <summary>
        /// TableDescriptor creates these two as warden children of every new table; InitView
        /// engages field descriptors into the first.
        /// </summary>
        public static readonly ObjectHandle SelectedAttributesAttribute;
        public static readonly ObjectHandle SelectedComponentsAttribute;
        public static readonly ObjectHandle AttributeDescriptorTypeId;
        /// <summary>
        /// WardenNodeTypeId is the row type that TableDescriptor.SetConnector writes as a new
        /// table's default.
        /// </summary>
        public static readonly ObjectHandle WardenNodeTypeId;
        public static readonly ObjectHandle QualifiedTypeNameAttribute;
        /// <summary>
        /// DefaultTypeIdAttribute holds a table's row type id. ComponentTypeIdHandle reads it and
        /// falls back to ObjectHandle.Null when it is unset.
        /// </summary>
        public static readonly ObjectHandle DefaultTypeIdAttribute;
        public static readonly ObjectHandle TypeDescriptorTypeId;

        public static readonly ObjectHandle ObjectHandleTypeId;
        public static readonly ObjectHandle SystemStringTypeId;
        public static readonly ObjectHandle TableDescriptorTypeId;
        public static readonly ObjectHandle AttributesTableId;
        public static readonly ObjectHandle TypesTableId;
        public static readonly ObjectHandle TablesTableId;
        public static readonly ObjectHandle DisplayNameAttribute;
        public static readonly ObjectHandle BindingListTypeId;
        public static readonly ObjectHandle SingleObjectHandleVectorId;
        /// <summary>
        /// KernelObjectKindIdAttribute backs TypeDescriptor.KernelObjectKindId and is created as a
        /// scalar next to QualifiedTypeNameAttribute.
        /// </summary>
        public static readonly ObjectHandle KernelObjectKindIdAttribute;
        public static readonly ObjectHandle MessageDescriptorTypeId;
        public static readonly ObjectHandle MessagesTableId;
        public static readonly ObjectHandle SystemInt16TypeId;
        public static readonly ObjectHandle SystemInt32TypeId;
        public static readonly ObjectHandle SystemInt64TypeId;
        /// <summary>
        /// DisplayFieldIdAttribute stores a field handle, which GetDisplayFieldAttribute attaches
        /// through the workspace.
        /// </summary>
        public static readonly ObjectHandle DisplayFieldIdAttribute;
        public static readonly ObjectHandle DependentFieldIdAttribute;
        public static readonly ObjectHandle PrecedentTableIdAttribute;
        public static readonly ObjectHandle FieldDescriptorTypeId;
        public static readonly ObjectHandle SystemBooleanTypeId;
        public static readonly ObjectHandle SystemDateTimeTypeId;
        public static readonly ObjectHandle DerivedFlagAttribute;
        public static readonly ObjectHandle ScalarNodeTypeId;
        public static readonly ObjectHandle FieldsTableId;
        public static readonly ObjectHandle GenericComponentTypeId;
        public static readonly ObjectHandle DomainContextTypeId;
        public static readonly ObjectHandle SystemByteArrayTypeId;

        /// <summary>
        /// ReadOnlyAttribute is declared last and takes the last system number.
        /// </summary>
        public static readonly ObjectHandle ReadOnlyAttribute;
        /// <summary>
        /// System handles are 1 and up in the order above; handles from FirstUserHandle on are left to
        /// templates and to the objects a database makes.
        /// </summary>
        static Concepts()
        {
            // Numbers 42 to 999 are left unassigned. A new system handle has to stay below
            // FirstUserHandle and must not reuse a number, because two constants with the same
            // number would name the same child in a descriptor's container.
            FirstUserHandle = new ObjectHandle(1000);
            GroundHandleAttribute = new ObjectHandle(1);
            KindIdHandleAttribute = new ObjectHandle(2);
            TypeIdHandleAttribute = new ObjectHandle(3);
            PlasmaHandleAttribute = new ObjectHandle(4);
            NameAttribute = new ObjectHandle(5);
            DescriptionAttribute = new ObjectHandle(6);
            SelectedAttributesAttribute = new ObjectHandle(7);
            SelectedComponentsAttribute = new ObjectHandle(8);
            AttributeDescriptorTypeId = new ObjectHandle(9);
            WardenNodeTypeId = new ObjectHandle(10);
            QualifiedTypeNameAttribute = new ObjectHandle(11);
            DefaultTypeIdAttribute = new ObjectHandle(12);
            TypeDescriptorTypeId = new ObjectHandle(13);
            ObjectHandleTypeId = new ObjectHandle(14);
            SystemStringTypeId = new ObjectHandle(15);
            TableDescriptorTypeId = new ObjectHandle(16);
            AttributesTableId = new ObjectHandle(17);
            TypesTableId = new ObjectHandle(18);
            TablesTableId = new ObjectHandle(19);
            DisplayNameAttribute = new ObjectHandle(20);
            BindingListTypeId = new ObjectHandle(21);
            SingleObjectHandleVectorId = new ObjectHandle(22);
            KernelObjectKindIdAttribute = new ObjectHandle(23);
            MessageDescriptorTypeId = new ObjectHandle(24);
            MessagesTableId = new ObjectHandle(25);
            SystemInt16TypeId = new ObjectHandle(26);
            SystemInt32TypeId = new ObjectHandle(27);
            SystemInt64TypeId = new ObjectHandle(28);
            DisplayFieldIdAttribute = new ObjectHandle(29);
            DependentFieldIdAttribute = new ObjectHandle(30);
            PrecedentTableIdAttribute = new ObjectHandle(31);
            FieldDescriptorTypeId = new ObjectHandle(32);
            SystemBooleanTypeId = new ObjectHandle(33);
            SystemDateTimeTypeId = new ObjectHandle(34);
            DerivedFlagAttribute = new ObjectHandle(35);
            ScalarNodeTypeId = new ObjectHandle(36);
            FieldsTableId = new ObjectHandle(37);
            GenericComponentTypeId = new ObjectHandle(38);
            DomainContextTypeId = new ObjectHandle(39);
            SystemByteArrayTypeId = new ObjectHandle(40);
            ReadOnlyAttribute = new ObjectHandle(41);
        }

        /// <summary>
        /// Private constructor, so Concepts is never created outside itself.
        /// </summary>
        private Concepts()
        {
        }
    }
}
