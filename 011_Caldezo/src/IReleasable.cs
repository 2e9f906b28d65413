/*
 * Caldezo disposable with a cancellable Releasing event and a Release method that returns a bool.
 */
using System;
using System.ComponentModel;

namespace Caldezo
{
	public interface IReleasable : IDisposable
	{
		event CancelEventHandler Releasing;
		bool Release(bool cancel);
	}
}
