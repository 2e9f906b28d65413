/*
 * Stores an attribute's type as a handle in its DefaultTypeId child and resolves it through the
 * workspace to a TypeDescriptor and a CLR Type. When the attribute is created new, SetConnector
 * creates that child as a scalar and sets it to the scalar node type id. AttributeType caches the
 * resolved Type after its first read.
 */
using System;
using System.ComponentModel;

using Caldezo.Runtime;

namespace Caldezo.Reflection
{
public class AttributeDescriptor : MemberDescriptor, IAttributeDescriptor 
{
    protected Type m_AttributeType;

    //
    // Current type id content...
    // There's weak point: attribute with provider knows nothing
    // about its type.
    //
    public ObjectHandle AttributeTypeIdHandle {
        get {
            // A missing child value gives the Null handle.
            object contents = GetAttributeComponent(Specialized.Concepts.DefaultTypeIdAttribute);
            if (contents == null)
                return ObjectHandle.Null;
            return (ObjectHandle) contents;
        }
        set {
            SetAttributeComponent(Specialized.Concepts.DefaultTypeIdAttribute, value);
        }
    }

    public bool Derived {
        get {
            return false;
        }
    }

    public Type AttributeType {
        get {
            // Once cached, the type is not refreshed; setting AttributeTypeIdHandle later leaves
            // m_AttributeType as it was.
            if (m_AttributeType == null) {
                using (IConnector typeDesc = GetTypeDescriptor()) {
                    // An unresolved type descriptor gives typeof(object).
                    if (typeDesc == null) {
                        m_AttributeType = typeof(object);
                    } else {
                        m_AttributeType = (typeDesc.Component as TypeDescriptor).ComponentType;
                    }
                }
            }
            return m_AttributeType;
        }
    }

    public IConnector GetTypeDescriptor() {
        // Attaches by the stored type handle; the caller disposes the returned connector.
        return m_Connector.Workspace.AttachConnector(this.AttributeTypeIdHandle);
    }

    protected override void SetConnector(
        SerializeDirection direction, IConnector connector) {
        // The base runs first so the connector and its children are available.
        base.SetConnector (direction, connector);
        switch (direction) {
            case SerializeDirection.New:
                // The child warden is disposed in the finally block even if creating the child
                // fails.
                NativeWarden childComponents = GetChildComponents() as NativeWarden;
                try {
                    // On creation, a DefaultTypeId child is created and set to the scalar node
                    // type, so a new attribute always has a type.
                    childComponents.Newobj(Specialized.Concepts.DefaultTypeIdAttribute, KernelObjectKindId.Scalar);
                    IComposite attr = childComponents.AttachConnector(Specialized.Concepts.DefaultTypeIdAttribute);
                    try {
                        attr.Component = Specialized.Concepts.ScalarNodeTypeId;
                    } finally {
                        if (attr != null) attr.Dispose();
                    }
                } finally {
                    if (childComponents != null) childComponents.Dispose();
                }
            break;
        }
    }

    public AttributeDescriptor() {
    }

    public static IConnector CreateInstance(
        IContainer container, 
        ObjectHandle attrHandle) {
            return container.CreateConnector(
                attrHandle, 
                Specialized.Concepts.AttributeDescriptorTypeId);
    }
}
}
