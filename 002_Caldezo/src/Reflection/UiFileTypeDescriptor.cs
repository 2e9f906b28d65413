/*
 * Reads and writes a UI-service-id handle and an ordinal as attribute values on this descriptor.
 * Each attribute is looked up from DomainContext on every access.
 */
using System;
using Caldezo.DesktopEngine.Specialized;
using WinConcepts = Caldezo.Windows.Forms.Specialized.Concepts;

namespace Caldezo.Reflection {
	public class UiFileTypeDescriptor : MemberDescriptor {
		public UiFileTypeDescriptor() {
		}

		/// <summary>
		/// A null stored value gives ObjectHandle.Null. Any other value is cast to ObjectHandle.
		/// </summary>
		public ObjectHandle UiServiceIdHandle {
			get {
				object attributeValue = this.GetAttributeComponent(Concepts.UiServiceIdAttribute(this.DomainContext));
				return (attributeValue == null?ObjectHandle.Null:(ObjectHandle)attributeValue);
			}
			set {
				this.SetAttributeComponent(Concepts.UiServiceIdAttribute(this.DomainContext), value);
			}
		}

		/// <summary>
		/// Returns -1 when the attribute is unset or DBNull. Otherwise Convert.ToInt32 turns a
		/// stored 3L into 3.
		/// </summary>
		public int Ordinal {
			get {
				object attributeValue = this.GetAttributeComponent(WinConcepts.OrdinalAttribute(this.DomainContext));
				return (attributeValue == null || attributeValue is System.DBNull? -1 : System.Convert.ToInt32(attributeValue));
			}
			set {
				this.SetAttributeComponent(WinConcepts.OrdinalAttribute(this.DomainContext), value);
			}
		}
	}
}
