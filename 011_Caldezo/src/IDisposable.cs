using System;

namespace Caldezo
{
	/// <summary>
	/// Shadows System.IDisposable inside namespace Caldezo for every type that names IDisposable
	/// unqualified.
	/// </summary>
	public interface IDisposable : System.IDisposable
	{
		event EventHandler Disposing;
	}
}
