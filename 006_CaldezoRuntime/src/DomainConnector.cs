/*
 * Holds the per-domain state behind a workspace: activator, formatter, connectors, a sector
 * container and a NativeDomain workspace, the last two created on first use by PeekSector and
 * PeekDomain. OnMemoryCollecting disposes each of those two only while its demand counter is zero.
 * OnDomainDisposing clears the workspace and closes the ground store when the workspace disposes
 * itself.
 */
using System;
using VNPI;

namespace Caldezo.Runtime {
	internal partial class DomainConnector : LiquidReference, INativeDomain, IConnectorEx {
		protected internal Environment m_Environment;
		protected internal IActivator m_Activator;
		protected internal IFormatter m_Formatter;
		protected internal IConnector m_LiquidConnector;
		protected internal IConnector m_GroundConnector;
		protected internal IContainer m_Sector;
		protected internal IWorkspace m_Domain;

		// counters for forced (undetermined) attachment
		protected internal uint m_DomainDemand;
		protected internal uint m_SectorDemand;

		protected internal string m_Name;

		/// <summary>
		/// The Disposing handler is removed before Dispose, so OnDomainDisposing does not react to
		/// this release and the ground store is not closed here.
		/// </summary>
		protected internal void OnMemoryCollecting(object sender, EventArgs e) {
			if(m_DomainDemand==0) {
				if(m_Domain!=null) {
					m_Domain.Disposing -= OnDomainDisposing;
					m_Domain.Dispose();
					m_Domain = null;
				}
			}
			if(m_SectorDemand==0) {
				if(m_Sector!=null) {
					m_Sector.Dispose();
					m_Sector = null;
				}
			}
		}

		/// <summary>
		/// Acts only when the sender is the workspace still held, so an earlier workspace that was
		/// already replaced leaves the current one and the store alone.
		/// </summary>
		protected internal void OnDomainDisposing(object sender, EventArgs e) {
			if(m_Domain==sender) {
				m_Domain.Disposing -= OnDomainDisposing;
				m_Domain = null;
				// closing the workspace writes and closes its store
				KernelObject.m_Ground.Close();
			}
		}

		public unsafe DomainConnector(KernelObject domain)
			: base(domain) {

			m_Environment = null;
			m_Activator = null;
			m_LiquidConnector = null;
			m_GroundConnector = null;
			m_Sector = null;
			m_Domain = null;
			// Domain demand starts at one, so OnMemoryCollecting keeps the workspace until that
			// count is lowered. Sector demand starts at zero, so an idle sector can be collected.
			m_DomainDemand = 1;
			m_SectorDemand = 0;
		}

		public IActivator Activator => m_Activator;

		public IFormatter Formatter => m_Formatter;

		internal IContainer PeekSector() {
			if(m_Sector==null) m_Sector = GetSector();
			return m_Sector;
		}

		/// <summary>
		/// A workspace that was collected or disposed is rebuilt here, so callers may get a
		/// different NativeDomain instance each time.
		/// </summary>
		internal IWorkspace PeekDomain() {
			if(m_Domain==null) {
				m_Domain = new NativeDomain(this, false);
				m_Domain.Disposing += OnDomainDisposing;
			}
			return m_Domain;
		}
	}
}
