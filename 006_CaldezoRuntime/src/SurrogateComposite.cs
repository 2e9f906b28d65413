/*
 * Composite bound to a domain connector but not to any native object. Every handle reads as
 * ObjectHandle.Null, the type id setter is ignored, and only Component holds state.
 */
using System;

namespace Caldezo.Runtime {
	public class SurrogateComposite : DisposableObject, IConnector, IComposite, ICloneable {
		internal IConnector m_DomainConnector;
		internal object m_Component;

		public SurrogateComposite(IWorkspace domain) {
			// Takes either a DomainConnector directly or a NativeDomain's Reference. Any other
			// type, or null, leaves nd null and throws NullReferenceException.
			if((m_DomainConnector = domain as DomainConnector)==null) {
				NativeDomain nd = domain as NativeDomain;
				m_DomainConnector = nd.Reference as DomainConnector;
			}
		}
		public SurrogateComposite(INativeDomain domain) {
			if((m_DomainConnector = domain as DomainConnector)==null) {
				NativeDomain nd = domain as NativeDomain;
				m_DomainConnector = nd.Reference as DomainConnector;
			}
		}

		public ObjectHandle PlasmaHandle => ObjectHandle.Null;
		public ObjectHandle LiquidHandle => ObjectHandle.Null;
		public ObjectHandle GroundHandle => ObjectHandle.Null;
		public ObjectHandle ParentHandle => ObjectHandle.Null;
		public ObjectHandle TypeIdHandle {
			get => ObjectHandle.Null;
			set { }
		}

		public ObjectHandle KindIdHandle => ObjectHandle.Null;

		public object Component {
			get => m_Component;
			set => m_Component = value;
		}

		public IConnector GetPrecedent() => null;

		public IWorkspace Workspace => m_DomainConnector.Workspace;

		/// <summary>
		/// The copy is shallow, so the clone shares the connector and the component.
		/// </summary>
		public object Clone() => MemberwiseClone();
	}
}
