/*
 * Declares the runtime's shared contracts: the MapAccess mode enum and small interfaces that
 * extend IConnector, IComposite and IContainer, or expose a native pointer, object attachment,
 * activator, formatter and sector.
 */
using System;
namespace Caldezo.Runtime {

	/// <summary>
	/// Object is 2, following Scalar = 1; Delete removes a mapping.
	/// </summary>
	public enum MapAccess { Scalar = 1, Object, Delete }

	public interface IDiaphragm : IDisposable {
		IReference Reference { get; }
	}

	public interface IDomainFactory {
		object CreateContext(string domainName, bool creating);
	}

	/// <summary>
	/// Implemented by both DomainConnector and NativeDomain; NativeDomain forwards these members to
	/// its DomainConnector.
	/// </summary>
	public interface INativeDomain : IDisposable {
		IActivator Activator { get; }
		IFormatter Formatter { get; }
		IContainer GetSector();
	}

	public interface INativeObject : IDisposable {
		IntPtr ObjectIntPtr { get; }
	}

	public interface IReference : IDisposable {
		NativeObject AttachNativeObject();
	}

	public interface IConnectorEx : IConnector {
		object GetContainer();
	}

	public interface ICompositeEx : IComposite {
		void FastenGround();
	}

	public interface IContainerEx : IContainer {
		IComposite CreateConnector(ObjectHandle plasma, ObjectHandle kindId, ObjectHandle typeId, object component);
	}
}
