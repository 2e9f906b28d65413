using Caldezo.Integrator;

namespace Caldezo.Windows.Forms
{
	/// <summary>
	/// A window of the desktop: a VisualComponent that knows how it is placed and takes its
	/// connector from outside callers too.
	/// </summary>
	public class DesktopComponent : VisualComponent
	{
		private DesktopComponentDisposition m_Disposition;

		public DesktopComponent()
			: this(DesktopComponentDisposition.Child)
		{
		}

		public DesktopComponent(DesktopComponentDisposition disposition)
		{
			m_Disposition = disposition;
		}

		public DesktopComponentDisposition Disposition
		{
			get { return m_Disposition; }
		}

		/// <summary>
		/// The public form of the protected SetConnector, for the services that open the window.
		/// </summary>
		public void SetConnector(SerializeDirection direction, IComposite connector)
		{
			SetConnector(direction, (IConnector)connector);
		}
	}
}
