using System;
using VNPI;

namespace Caldezo.Runtime {
	internal partial class DomainConnector {
		KernelObject Sector => KernelObject.m_Ground.Get(KernelObject.Link);

		/// <summary>
		/// A new view of the domain's sector, which the caller disposes.
		/// </summary>
		public IContainer GetSector() => (IContainer)NativeWarden.GetComposite(Sector, ObjectHandle.Null, new ObjectHandle(KernelObject.Handle));

		/// <summary>
		/// The domain's component (its context) lives with the kernel object.
		/// </summary>
		public object Component {
			get => KernelObject.Component;
			set => KernelObject.Component = value;
		}

		public IWorkspace Workspace => PeekDomain();

		public object GetContainer() => new NativeDomain(this, false);
	}
}
