/*
 * Holds the runtime's operative lock for the life of an instance. Construction enters the lock and
 * an explicit Dispose leaves it.
 */
using System;
using Caldezo.Diagnostics;
using VNPI;

namespace Caldezo.Runtime
{
	internal class GlobalSyncLock : DisposableObject {
		public GlobalSyncLock() {
			VnpiEnterOperativeLock();
		}

		protected override void Dispose(bool disposing) {
			if(disposing) VnpiLeaveOperativeLock();
			else Environment.RaiseRuntimeException
					(new Exception("GlobalSyncLock must be destructed only by IDisposable.Dispose"), false);
			base.Dispose(disposing);
		}
	}
}
