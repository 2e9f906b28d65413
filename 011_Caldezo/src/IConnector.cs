using System;

namespace Caldezo
{
	/// <summary>
	/// IDisposable here is Caldezo.IDisposable, so every connector also raises Disposing.
	/// </summary>
	public interface IConnector : IDisposable
	{
		object Component {
			get;
			set;
		}

		IWorkspace Workspace { get; }
	}
}
