/*
 * A resizable dialog showing a message in a read-only, scrollable text box above a 40-pixel button
 * panel. Dismiss and Exit carry DialogResult Cancel and Abort, so ShowDialog returns whichever was
 * pressed, and Escape acts as Dismiss. There is no AcceptButton. The panel and buttons are public,
 * so callers can change them after construction.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Caldezo.Windows.Forms
{
	/// <summary>
	/// The report of an error or a brief message: Cancel dismisses it, Abort ends the application.
	/// </summary>
	public class ErrorReport : Form
	{
		private TextBox txtMessage;
		public Panel pnlButtons;
		public Button btnCancel;
		public Button btnAbort;

		public ErrorReport()
		{
			this.txtMessage = new TextBox();
			this.pnlButtons = new Panel();
			this.btnCancel = new Button();
			this.btnAbort = new Button();

			this.txtMessage.Dock = DockStyle.Fill;
			this.txtMessage.Multiline = true;
			this.txtMessage.ReadOnly = true;
			this.txtMessage.ScrollBars = ScrollBars.Both;

			this.btnCancel.Text = "Dismiss";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(8, 8);
			this.btnAbort.Text = "Exit";
			this.btnAbort.DialogResult = DialogResult.Abort;
			this.btnAbort.Location = new Point(96, 8);

			this.pnlButtons.Dock = DockStyle.Bottom;
			this.pnlButtons.Height = 40;
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Controls.Add(this.btnAbort);

			this.ClientSize = new Size(480, 240);
			// Added before the docked panel, so the panel docks first and the fill takes only the
			// space above it.
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.pnlButtons);
			this.CancelButton = this.btnCancel;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		public string Message
		{
			get { return this.txtMessage.Text; }
			set { this.txtMessage.Text = value; }
		}
	}
}
