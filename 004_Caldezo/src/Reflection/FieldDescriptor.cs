/*
 * A field that forwards its name, display name, type and type descriptor to a related attribute,
 * found in the workspace by DependentFieldId. Each forwarded read attaches that attribute and
 * disposes it afterwards, with no caching. It also holds its own Derived flag and precedent table
 * handle. SetConnector subscribes OnAttachConnector to the child container, so attaching the Name,
 * DisplayName, Description or DefaultTypeId child is redirected to the same child of the related
 * attribute.
 */
using System;

using Caldezo.Runtime;

namespace Caldezo.Reflection
{
public class FieldDescriptor : Caldezo.Integrator.GenericComponent, IAttributeDescriptor 
{
    public string Name {
        get {
            using (IConnector related = GetRelatedAttribute()) {
                return (related.Component as IAttributeDescriptor).Name;
            }
        }
    }

    public string DisplayName {
        get {
            using (IConnector related = GetRelatedAttribute()) {
                return (related.Component as IAttributeDescriptor).DisplayName;
            }
        }
    }


    public ObjectHandle AttributeTypeIdHandle {
        get {
            using (IConnector related = GetRelatedAttribute()) {
                // The related attribute is attached again on every access.
                return (related.Component as IAttributeDescriptor).AttributeTypeIdHandle;
            }
        }
        // Writes go to the related attribute, so every field that depends on it sees the new type.
        set {
            using (IConnector related = GetRelatedAttribute()) {
                (related.Component as IAttributeDescriptor).AttributeTypeIdHandle = value;
            }
        }
    }

    public Type AttributeType {
        get {
            using (IConnector related = GetRelatedAttribute()) {
                return (related.Component as IAttributeDescriptor).AttributeType;
            }
        }
    }

    public IConnector GetTypeDescriptor() {
        using (IConnector related = GetRelatedAttribute()) {
            return (related.Component as IAttributeDescriptor).GetTypeDescriptor();
        }
    }

    public bool Derived {
        get {
            // A missing flag reads as false.
            object contents = GetAttributeComponent(Specialized.Concepts.DerivedFlagAttribute);
            if (contents == null) return false;
            return (bool) contents;
        }
    }

    public IConnector GetRelatedAttribute() {
        return m_Connector.Workspace.AttachConnector(this.DependentFieldId);
    }
    public ObjectHandle DependentFieldId {
        get {
            object contents = GetAttributeComponent(Specialized.Concepts.DependentFieldIdAttribute);
            // A missing value gives the Null handle.
            if (contents == null) return ObjectHandle.Null;
            return (ObjectHandle) contents;
        }
    }
    public ObjectHandle PrecedentTableId {
        get {
            return (ObjectHandle) GetAttributeComponent(Specialized.Concepts.PrecedentTableIdAttribute);
        }
        set {
            SetAttributeComponent(Specialized.Concepts.PrecedentTableIdAttribute, value);
        }
    }
    public IConnector GetRelatedTable() {
        return m_Connector.Workspace.AttachConnector(this.PrecedentTableId);
    }

    protected override void SetConnector(
        SerializeDirection direction, IConnector connector) {
        base.SetConnector (direction, connector);
        // The subscription is made on every SetConnector call, whatever the direction; the child
        // container reference is disposed right after.
        using (IContainerEvents maintainer = GetChildComponents() as IContainerEvents) {
            maintainer.ConnectorAttach += new ConnectorAttachEventHandler(OnAttachConnector);
        }
    }

    public FieldDescriptor() {
    }

    /// <summary>
    /// Skips events already handled. For the four redirected handles it attaches the same child of
    /// the related attribute, sets it as Dependent and marks the event handled.
    /// </summary>
    public static void OnAttachConnector(
        object sender,
        ConnectorAttachEventArgs e) {
        if (!e.Handled) {
            if (
                e.PlasmaHandle == Specialized.Concepts.NameAttribute ||
                e.PlasmaHandle == Specialized.Concepts.DisplayNameAttribute ||
                e.PlasmaHandle == Specialized.Concepts.DescriptionAttribute ||
                e.PlasmaHandle == Specialized.Concepts.DefaultTypeIdAttribute
                ) {
                // The event's container component must be a FieldDescriptor; the related container
                // is disposed once the child has been attached.
                using (IContainer related = ((e.Container.Component as FieldDescriptor).GetRelatedAttribute()) as IContainer) {
                    e.Dependent = related.AttachConnector(e.PlasmaHandle);
                    e.Handled = true;
                }
            }
        }
    }
}
}
