using System.ComponentModel;

namespace Caldezo.Windows.Forms
{
	/// <summary>
	/// Carries the message connector of an activated command; a handler may cancel.
	/// </summary>
	public class ConnectorEventArgs : CancelEventArgs
	{
		private IConnector m_Connector;

		public ConnectorEventArgs(bool cancel, IConnector connector)
			: base(cancel)
		{
			m_Connector = connector;
		}

		public IConnector Connector
		{
			get { return m_Connector; }
		}
	}

	public class ControlRepeaterEventArgs : System.EventArgs
	{
	}
}
