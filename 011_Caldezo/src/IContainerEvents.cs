/*
 * Declares the four connector events a container raises, plus a delegate for each that takes the
 * sender and the matching event-data class. It extends System.IDisposable explicitly, so it needs
 * no Disposing event.
 */
using System;

namespace Caldezo
{
	public interface IContainerEvents : System.IDisposable
	{
		event ConnectorCreateEventHandler ConnectorCreate;
		event ConnectorEngageEventHandler ConnectorEngage;
		event ConnectorRemoveEventHandler ConnectorRemove;
		event ConnectorAttachEventHandler ConnectorAttach;
	}

	public delegate void ConnectorCreateEventHandler(object sender, ConnectorCreateEventArgs e);
	public delegate void ConnectorEngageEventHandler(object sender, ConnectorEngageEventArgs e);
	public delegate void ConnectorRemoveEventHandler(object sender, ConnectorRemoveEventArgs e);
	public delegate void ConnectorAttachEventHandler(object sender, ConnectorAttachEventArgs e);
}
