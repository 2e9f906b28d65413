using Caldezo.Diagnostics;
using VNPI;

namespace Caldezo.Runtime {
	internal class Savepoints : ISavepoints {
		DomainConnector m_DomainConnector;

		internal Savepoints(DomainConnector domain) {
			m_DomainConnector = domain;
		}

		KernelGround Ground => m_DomainConnector.KernelObject.m_Ground;

		/// <summary>
		/// The current state counts as one; each savepoint made and not yet accepted or rejected adds one.
		/// </summary>
		public virtual int Count => Ground.Snapshots.Count + 1;

		public virtual int Current => Count - 1;

		/// <summary>
		/// Writes the store to its file.
		/// </summary>
		public virtual void Flush() => Ground.Save();

		public virtual int Create(bool safepoint) {
			Ground.Snapshots.Add(Ground.Snapshot());
			return Current;
		}

		/// <summary>
		/// Rejects the savepoints made after the given one.
		/// </summary>
		public virtual void Select(int index) {
			while(Current > index && Current > 0) Reject();
		}

		/// <summary>
		/// Keeps the changes made since the last savepoint.
		/// </summary>
		public virtual void Accept() {
			if(Ground.Snapshots.Count > 0) Ground.Snapshots.RemoveAt(Ground.Snapshots.Count - 1);
		}

		/// <summary>
		/// Returns the store to the last savepoint.
		/// </summary>
		public virtual void Reject() {
			int last = Ground.Snapshots.Count - 1;
			if(last < 0) return;
			Ground.Restore(Ground.Snapshots[last]);
			Ground.Snapshots.RemoveAt(last);
		}
	}
}
