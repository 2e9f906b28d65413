using System;

namespace Caldezo
{
	/// <summary>
	/// This IDisposable is Caldezo.IDisposable, so containers must also expose the Disposing
	/// event.
	/// </summary>
	public interface IContainer : IDisposable
	{
		IComposite AttachConnector(ObjectHandle plasma);
		IComposite CreateConnector(ObjectHandle plasma, ObjectHandle typeID);
		void EngageConnector(ObjectHandle plasma, IConnector connector);
		void RemoveConnector(ObjectHandle plasma);
	}
}
