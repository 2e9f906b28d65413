/*
 * Static helpers that find attribute objects in a domain context. Each asks Utilites.ResolveHandle
 * for the "Attributes" entry whose "Name" matches, every time it is called, with nothing cached.
 * Private constructors stop both classes from being instantiated.
 */
using System.Resources;
using Caldezo.Integrator;
using Caldezo.Management;
using Utilites = Caldezo.Management.Utilites;

namespace Caldezo.DesktopEngine.Specialized {
	public sealed class Concepts {
		// Private contructor is to prevent the instance creating
		private Concepts() {
		} // ctor()

		public static ObjectHandle DomainTypeIdAttribute(DomainContext context) {
			return Utilites.ResolveHandle(context, "Attributes", "Name", "DomainTypeId");
		} // DomainTypeIdAttribute()

		public static ObjectHandle UiServiceIdAttribute(DomainContext context) {
			return Utilites.ResolveHandle(context, "Attributes", "Name", "UiServiceId");
		} // UiServiceIdAttribute()
	} // Concepts

	public sealed class KnownNames {
		public const string FactoryHandle = "FactoryHandle";

		private KnownNames() {}
	}
}
