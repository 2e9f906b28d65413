/*
 * Describes a table that is stored as a component: the type its rows have, the attributes and
 * components it selects, and the field it shows for display. SetConnector creates the child
 * attributes of a new descriptor, and the accessors then read and write those children through the
 * descriptor's connector. CreateTable builds the connector, and InitView fills its
 * selected-attributes warden with the given field descriptors. Data binding goes through
 * IListSource, whose GetList builds a new TableView on every call. InternalView is a separate
 * cached view that is built on first use, cleared by ResetDefaultView and disposed by Dispose.
 */
using System;
using System.ComponentModel;
using Caldezo.Data;
using Caldezo.Runtime;
using Caldezo.Specialized;
using Caldezo.Collections;

namespace Caldezo.Reflection
{
    public class TableDescriptor : MemberDescriptor, IListSource
    {
        public TableDescriptor()
            : base()
        {
        }


        #region Abstract members methods & properies

        /// <summary>
        /// Either vector accessor yields null when the child container is not a NativeWarden.
        /// </summary>
        public NativeWarden GetSelectedAttributesVector()
        {
            return this.GetAttributeContainer(Concepts.SelectedAttributesAttribute) as NativeWarden;
        }

        public NativeWarden GetSelectedComponentsVector()
        {
            return this.GetAttributeContainer(Concepts.SelectedComponentsAttribute) as NativeWarden;
        }
        #endregion

        #region Normal members methods & properies
        /// <summary>
        /// Reads the default type id child and yields ObjectHandle.Null when that child holds no
        /// value.
        /// </summary>
        public ObjectHandle ComponentTypeIdHandle
        {
            get
            {
                object contents = this.GetAttributeComponent(Concepts.DefaultTypeIdAttribute);
                if (contents != null)
                {
                    return (ObjectHandle)contents;
                }
                else
                {
                    return ObjectHandle.Null;
                }
            }
            set
            {
                this.SetAttributeComponent(Concepts.DefaultTypeIdAttribute, value);
            }
        }

        /// <summary>
        /// Cache for ComponentType. It is filled on the first read and is not cleared when
        /// ComponentTypeIdHandle is set later.
        /// </summary>
        protected Type m_ComponentType;

        public Type ComponentType
        {
            get
            {
                if (m_ComponentType == null)
                {
                    // The handle is resolved through the workspace to a TypeDescriptor, and that
                    // descriptor's ComponentType performs the CLR type lookup.
                    ObjectHandle componentId = this.ComponentTypeIdHandle;
                    using (IConnector descConnector = m_Connector.Workspace.AttachConnector(componentId))
                    {
                        this.m_ComponentType = (descConnector.Component as TypeDescriptor).ComponentType;
                    }
                }
                return m_ComponentType;
            }
        }
        #endregion

        #region Table View methods & properties

        /// <summary>
        /// Built on the first access to InternalView and kept until ResetDefaultView or Dispose
        /// clears it.
        /// </summary>
        private TableViewInternal m_InternalView = null;

        internal TableViewInternal InternalView
        {
            get
            {
                if (this.m_InternalView == null)
                {
                    this.m_InternalView = new TableViewInternal(this);
                }
                return m_InternalView;
            }
        }

        /// <summary>
        /// Returns new TableView object that is built using the descriptor.
        /// </summary>
        public TableView GetTableView()
        {
            TableView result = null;
            // The sector is disposed when this block ends, after the TableView has been built from
            // it and from the descriptor's connector.
            using (IContainer sector = m_Connector.Workspace.GetSector())
            {
                result = new TableView(sector, m_Connector);
            }
            return result;
        }

        public void ResetDefaultView()
        {
            this.m_InternalView = null;
        }

        /// <summary>
        /// The cached internal view is disposed only on an explicit dispose; the base class then
        /// releases its own state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.m_InternalView != null)
            {
                this.m_InternalView.Dispose();
                this.m_InternalView = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        protected override void SetConnector(SerializeDirection direction, IConnector connector)
        {
            base.SetConnector(direction, connector);
            // Any direction other than New returns right after the base call, so only a freshly
            // created descriptor gets its children.
            if (direction != SerializeDirection.New)
            {
                return;
            }
            NativeWarden vector;
            using (vector = this.GetChildComponents() as NativeWarden)
            {
                vector.Newobj(Concepts.DefaultTypeIdAttribute,
                    KernelObjectKindId.Scalar);
                // The default type id starts as WardenNodeTypeId, so ComponentType resolves
                // through that handle until the value is changed.
                using (IComposite attr = vector.AttachConnector(Concepts.DefaultTypeIdAttribute))
                {
                    attr.Component = Concepts.WardenNodeTypeId;
                }
                // Both selection wardens start empty; InitView fills the selected-attributes
                // warden.
                vector.Newobj(Concepts.SelectedAttributesAttribute,
                    KernelObjectKindId.Warden);
                vector.Newobj(Concepts.SelectedComponentsAttribute,
                    KernelObjectKindId.Warden);
            }
        }

        /// <summary>
        /// Returns a connector for the field named by the DisplayFieldIdAttribute child, or null
        /// when none is set. The connector is not disposed here, so disposing it is left to the
        /// caller.
        /// </summary>
        public IConnector GetDisplayFieldAttribute()
        {
            object contents = this.GetAttributeComponent(Concepts.DisplayFieldIdAttribute);
            if (contents != null)
            {
                ObjectHandle displayField = (ObjectHandle)contents;
                return m_Connector.Workspace.AttachConnector(displayField);
            }
            return null;
        }


        #region Static members
        /// <summary>
        /// Creates a table descriptor connector under handle in the sector and engages the
        /// descriptor handles into its selected-attributes warden. The connector is returned
        /// without being disposed.
        /// </summary>
        public static IConnector CreateTable(IContainer sector, ObjectHandle handle, ObjectHandle[] descriptors)
        {
            IConnector connector = sector.CreateConnector(handle, Concepts.TableDescriptorTypeId);
            TableDescriptor tblDesc = (TableDescriptor)connector.Component;
            NativeWarden warden = connector as NativeWarden;
            InitView(sector, warden, descriptors);
            return connector;
        }

        /// <summary>
        /// Each handle is attached from the sector and engaged in the warden's selected-attributes
        /// container under that same handle, in array order. An empty array leaves the view empty,
        /// and a null array throws NullReferenceException.
        /// </summary>
        public static void InitView(IContainer sector, NativeWarden warden, ObjectHandle[] descriptors)
        {
            // Create fields view
            using (IContainer fieldsView = warden.AttachConnector(
                Concepts.SelectedAttributesAttribute) as IContainer)
            {
                for (int i = 0; i < descriptors.Length; i++)
                {
                    ObjectHandle hnd = descriptors[i];
                    using (IComposite attr = sector.AttachConnector(hnd))
                    {
                        fieldsView.EngageConnector(hnd, attr);
                    }
                }
            }
        }
        #endregion


        #region IListSource Members

        /// <summary>
        /// Every binding request gets a freshly built TableView.
        /// </summary>
        public System.Collections.IList GetList()
        {
            return this.GetTableView();
        }

        /// <summary>
        /// False tells binders that the list holds the rows themselves, not further lists.
        /// </summary>
        public bool ContainsListCollection
        {
            get { return false; }
        }
        #endregion
    }
}
