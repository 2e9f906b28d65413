/*
 * Exposes a domain's type-id and UI-service-id handles, which are stored as attribute values on
 * this descriptor. Each attribute handle is looked up again from DomainContext on every get and
 * set. Getters return ObjectHandle.Null when the stored value is not an ObjectHandle.
 */
using System;
using Caldezo.Integrator;
using Caldezo.DesktopEngine.Specialized;
using Caldezo.Management;

namespace Caldezo.Reflection {
	public class DomainContextDescriptor : MemberDescriptor {
		public DomainContextDescriptor() {}

		public ObjectHandle DomainTypeIdHandle {
			get {
				object attributeValue = this.GetAttributeComponent(Concepts.DomainTypeIdAttribute(this.DomainContext));
				return (attributeValue is ObjectHandle?(ObjectHandle)attributeValue:ObjectHandle.Null);
			}
			set {
				this.SetAttributeComponent(Concepts.DomainTypeIdAttribute(this.DomainContext), value);
			}
		}
		public ObjectHandle UiServiceIdHandle {
			get {
				object attributeValue = this.GetAttributeComponent(Concepts.UiServiceIdAttribute(this.DomainContext));
				return (attributeValue is ObjectHandle?(ObjectHandle)attributeValue:ObjectHandle.Null);
			}
			set {
				this.SetAttributeComponent(Concepts.UiServiceIdAttribute(this.DomainContext), value);
			}
		}

		protected System.Type m_DomainType = null;
		/// <summary>
		/// Worked out on first read and cached. If no connector resolves for DomainTypeIdHandle,
		/// DomainContext is used, and the connector is disposed once the type has been read. Later
		/// changes to DomainTypeIdHandle do not refresh the cached type.
		/// </summary>
		public System.Type DomainType {
			get {
				if (m_DomainType == null) {
					using (IConnector connDomainTypeId = this.GetDomainTypeDescriptor()) {							
						if (connDomainTypeId == null) {
							m_DomainType = typeof(DomainContext);
						}	else {
							object component = connDomainTypeId.Component;
							m_DomainType = (component as TypeDescriptor).ComponentType;
						}
					}
				}
				return m_DomainType;
			}
		}
		/// <summary>
		/// The caller owns the returned connector and has to dispose it, as DomainType does with
		/// using.
		/// </summary>
		public IConnector GetDomainTypeDescriptor() {
			ObjectHandle handle = this.DomainTypeIdHandle;
			return ((IContainer)m_Connector.Workspace).AttachConnector(handle);
		}
	}
}
