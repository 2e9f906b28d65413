/*
 * Public workspace facade over a DomainConnector: nearly every member casts m_Reference to
 * DomainConnector and reads or forwards to it. Sector operations raise the connector's sector
 * demand for the length of the call, so a memory collection meanwhile does not dispose the sector
 * in use. They lower it again in finally, even on exception. Setting Activator also picks the
 * formatter, and Savepoints is created on first access.
 */
using System;
using VNPI;

namespace Caldezo.Runtime {
	public sealed class NativeDomain :
		InstanceDiaphragm, IWorkspace, INativeDomain, IConnectorEx, IReference, IContainer {

		internal Savepoints m_Savepoints;

		internal NativeDomain(DomainConnector reference, bool exclusive)
			: base(reference, exclusive) {
			m_Savepoints = null;
		}

		public IConnector Liquid => ((DomainConnector)m_Reference).m_LiquidConnector;

		public IConnector Ground => ((DomainConnector)m_Reference).m_GroundConnector;

		public IContainer GetSector() => ((DomainConnector)m_Reference).GetSector();

		public IActivator Activator {
			get => ((DomainConnector)m_Reference).m_Activator;
			set {
				DomainConnector dc = (DomainConnector)m_Reference;
				dc.m_Activator = value;

				// An activator that is also an IFormatter serves as its own formatter. Otherwise a
				// new BinaryFormatter is paired with it and replaces any earlier one. A null value
				// also takes the BinaryFormatter path.
				var formatter = value as IFormatter;
				if(formatter == null) {
					// Create pair as BinaryFormat if Activator not implement IFormat in itself
					dc.m_Formatter = new BinaryFormatter();
				}
				else dc.m_Formatter = formatter;
			}
		}

		public IFormatter Formatter => ((DomainConnector)m_Reference).m_Formatter;

		public ISavepoints Savepoints {
			get {
				if(m_Savepoints==null) {
					// With no reference the property stays null, and later reads try again.
					if(m_Reference!=null) m_Savepoints = new Savepoints((DomainConnector)m_Reference);
				}
				return m_Savepoints;
			}
		}

		public override object Component {
			set => ((DomainConnector)m_Reference).Component = value;

			get => ((DomainConnector)m_Reference).Component;
		}

		public object GetContainer() => ((DomainConnector)m_Reference).GetContainer();

		/// <summary>
		/// Returns the connector's cached workspace and creates a new NativeDomain if it was
		/// collected or disposed, so the result may not be this instance.
		/// </summary>
		public override IWorkspace Workspace => ((DomainConnector)m_Reference).PeekDomain();

		public string Name => ((DomainConnector)m_Reference).m_Name;

		public NativeObject AttachNativeObject() => m_Reference.AttachNativeObject();

		public IComposite CreateConnector(ObjectHandle handle, ObjectHandle typeID) {
			DomainConnector dc = (DomainConnector)m_Reference;
			dc.m_SectorDemand++;
			try {
				return dc.PeekSector().CreateConnector(handle, typeID);
			}
			finally {
				dc.m_SectorDemand--;
			}
		}

		public IComposite AttachConnector(ObjectHandle plasma) {
			DomainConnector dc = (DomainConnector)m_Reference;
			dc.m_SectorDemand++;
			try {
				return dc.PeekSector().AttachConnector(plasma);
			}
			finally {
				dc.m_SectorDemand--;
			}
		}

		public void EngageConnector(ObjectHandle handle, IConnector connector) {
			DomainConnector dc = (DomainConnector)m_Reference;
			dc.m_SectorDemand++;
			try {
				dc.PeekSector().EngageConnector(handle, connector);
			}
			finally {
				dc.m_SectorDemand--;
			}
		}

		public void RemoveConnector(ObjectHandle plasma) {
			DomainConnector dc = (DomainConnector)m_Reference;
			dc.m_SectorDemand++;
			try {
				dc.PeekSector().RemoveConnector(plasma);
			}
			finally {
				dc.m_SectorDemand--;
			}
		}

		public ObjectHandle CurrSequence() {
			DomainConnector dc = (DomainConnector)m_Reference;
			dc.m_SectorDemand++;
			try {
				// The sector is cast to NativeSector; any other IContainer returned by GetSector
				// throws InvalidCastException.
				return ((NativeSector)dc.PeekSector()).CurrSequence;
			}
			finally {
				dc.m_SectorDemand--;
			}
		}

		public ObjectHandle NextSequence() {
			DomainConnector dc = (DomainConnector)m_Reference;
			dc.m_SectorDemand++;
			try {
				return ((NativeSector)dc.PeekSector()).NextSequence();
			}
			finally {
				dc.m_SectorDemand--;
			}
		}
	}
}
