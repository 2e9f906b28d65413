using System.Windows.Forms;
using Caldezo.Integrator;

namespace Caldezo.DesktopEngine
{
	/// <summary>
	/// The host of the desktop application (foreground window or tray icon): it makes the master
	/// context and the primary window, and keeps the busy counter.
	/// </summary>
	public interface IAppListener
	{
		DomainContext CreateMasterContext(string domainName, bool creating);
		Form CreatePrimaryWindow();
		void SuspendReady();
		void ResumeReady();
		void ResetReady();
	}
}
