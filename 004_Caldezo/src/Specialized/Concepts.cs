using Caldezo;
using Caldezo.Runtime;
using Caldezo.Reflection;

namespace Caldezo.Specialized
{
    /// <summary>
    /// Predefined handles of the store's built-in attributes, types and tables; static only and
    /// never instantiated.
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

        public static readonly ObjectHandle SelectedAttributesAttribute;
        public static readonly ObjectHandle SelectedComponentsAttribute;
        public static readonly ObjectHandle AttributeDescriptorTypeId;
        public static readonly ObjectHandle WardenNodeTypeId;
        public static readonly ObjectHandle QualifiedTypeNameAttribute;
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
        public static readonly ObjectHandle KernelObjectKindIdAttribute;
        public static readonly ObjectHandle MessageDescriptorTypeId;
        public static readonly ObjectHandle MessagesTableId;
        public static readonly ObjectHandle SystemInt16TypeId;
        public static readonly ObjectHandle SystemInt32TypeId;
        public static readonly ObjectHandle SystemInt64TypeId;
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

        public static readonly ObjectHandle ReadOnlyAttribute;
        private Concepts()
        {
        }
    }
}
