using Caldezo;
using Caldezo.Windows.Forms;
using Caldezo.Windows.Forms.Reflection;
using Caldezo.Reflection;

namespace Caldezo.Data.Manager {
	/// <summary>
	/// Plug-in service that answers the "Open" command by showing a domain list window inside the
	/// primary window.
	/// </summary>
	public class UiService : UiServiceDescriptor {
		public UiService() {
		}
		/// <summary>
		/// Handles the <b>CommandActivated</b> message sent by another component.
		/// </summary>
		/// <param name="message">The message instance sent by another component.</param>
		/// <param name="sender">The object sending the message or <see langword="null"/> if the message is sent by using the indirect interchange method.</param>
		/// <param name="argument">A user-defined argument passed when the message is sent.</param>
		/// <returns><see langword="true" /> if the message is handled; otherwise, <see langword="false" />.</returns>
		public override bool CommandActivated(IConnector message, object sender, object argument) {
			// The cast assumes every command message comes from a MessageDescriptor; any other
			// component type throws here.
			switch(((MessageDescriptor)message.Component).Name) {
				case "Open":
					CreateDocument();
					return true;
			}
			// Commands other than "Open" go to the base class so it decides whether they are
			// handled.
			return base.CommandActivated(message, sender, argument);
		}
		public static frmDomainList CreateDocument() {
			var document = new frmDomainList();

			// The connector is set before the window is shown, so the form already has the
			// workspace when it first displays.
			document.SetConnector(SerializeDirection.Upward, new Caldezo.Runtime.SurrogateComposite(Caldezo.Windows.Forms.Application.Instance.MasterContext.Workspace));
			// Setting MdiParent before Show makes the form open as a child of the primary window,
			// not as a separate top-level window.
			document.MdiParent=Caldezo.Windows.Forms.Application.Instance.PrimaryWindow;
			document.Show();
			return document;
		}
	}
}
