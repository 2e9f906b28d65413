/*
 * Shows trace output inside an MDI child window. Its own listener sits in Trace.Listeners from
 * Load until Closed. Each Write or WriteLine the listener forwards is added to an in-memory
 * buffer, and the whole buffer is then shown again. ShowWindow opens at most one such window under
 * the primary window, and Clear empties the buffer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;


namespace Caldezo.DesktopEngine.Diagnostics {
	public class TraceWindowForm : Caldezo.Windows.Forms.DesktopComponent {
		/// <summary>
		/// Holds all text written since the form was created or last cleared. The text box always
		/// shows a copy of it.
		/// </summary>
		private StringBuilder log;
		/// <summary>
		/// The ctor creates one listener per form, so Closed removes the same instance that Load
		/// added.
		/// </summary>
		private TraceWindowListener listener;
		private System.Windows.Forms.TextBox txtActivity;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnClear;
		private System.ComponentModel.Container components = null;

		public TraceWindowForm() {
			InitializeComponent();	
			log = new StringBuilder();
			listener = new TraceWindowListener(this);
		}
		/// <summary>
		/// Disposes the designer component container before the base form.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The text box fills the form above a bottom-docked button panel. Both buttons are
		/// anchored top-right, so they stay at the panel's right edge when the form is resized.
		/// </summary>
		private void InitializeComponent () {
			this.txtActivity = new System.Windows.Forms.TextBox();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtActivity
			// 
			this.txtActivity.BackColor = System.Drawing.Color.White;
			this.txtActivity.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtActivity.Location = new System.Drawing.Point(0, 0);
			this.txtActivity.Multiline = true;
			this.txtActivity.Name = "txtActivity";
			this.txtActivity.ReadOnly = true;
			this.txtActivity.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtActivity.Size = new System.Drawing.Size(328, 233);
			this.txtActivity.TabIndex = 0;
			this.txtActivity.Text = "";
			// 
			// pnlButtons
			// 
			this.pnlButtons.BackColor = System.Drawing.Color.AntiqueWhite;
			this.pnlButtons.Controls.Add(this.btnClear);
			this.pnlButtons.Controls.Add(this.btnClose);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 233);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(328, 40);
			this.pnlButtons.TabIndex = 1;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.btnClose.BackColor = System.Drawing.Color.PeachPuff;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Location = new System.Drawing.Point(248, 8);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnClear
			// 
			this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.btnClear.BackColor = System.Drawing.Color.PeachPuff;
			this.btnClear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClear.Location = new System.Drawing.Point(168, 8);
			this.btnClear.Name = "btnClear";
			this.btnClear.TabIndex = 1;
			this.btnClear.Text = "Clear";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// TraceWindowForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 273);
			this.Controls.Add(this.txtActivity);
			this.Controls.Add(this.pnlButtons);
			this.Name = "TraceWindowForm";
			this.Text = "Trace Window";
			this.Load += new System.EventHandler(this.TraceWindowForm_Load);
			this.Closed += new System.EventHandler(this.TraceWindowForm_Closed);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Trace output written before the form loads is not captured.
		/// </summary>
		private void TraceWindowForm_Load(object sender, EventArgs e) {
			Trace.Listeners.Add(this.listener);
		}

		/// <summary>
		/// Without this removal, Trace would keep writing to a closed form.
		/// </summary>
		private void TraceWindowForm_Closed(object sender, EventArgs e) {
			Trace.Listeners.Remove(this.listener);
		}
		/// <summary>
		/// Rebuilds the whole text box from the log on every write, so the cost of each write grows
		/// with the amount already logged. A write from another thread is passed to the window's
		/// thread, which alone touches the log and the text box.
		/// </summary>
		public void Write(string message) {
			if (this.InvokeRequired) {
				this.BeginInvoke(new Action<string>(this.Write), message);
				return;
			}
			log.Append(message);
			this.txtActivity.Text = log.ToString();
		}

		/// <summary>
		/// Marshals calls across threads the same way Write does, and adds a line break. For
		/// example, Write("a") followed by WriteLine("b") leaves "ab" plus a newline in the buffer.
		/// </summary>
		public void WriteLine(string message) {
			if (this.InvokeRequired) {
				this.BeginInvoke(new Action<string>(this.WriteLine), message);
				return;
			}
			log.Append(message);
			log.Append(Environment.NewLine);
			this.txtActivity.Text = log.ToString();
		}

		/// <summary>
		/// Expects the primary window to be a PrimaryWindowForm. If a trace window is already an
		/// MDI child it returns without activating that window, otherwise it opens a new one.
		/// </summary>
		public static void ShowWindow() {
			PrimaryWindowForm mainForm = Caldezo.Windows.Forms.Application.Instance.PrimaryWindow as PrimaryWindowForm;
			foreach(Form mdiChild in mainForm.MdiChildren) {
				if (mdiChild is TraceWindowForm) {
					return;
				}
			}
			TraceWindowForm traceForm = new TraceWindowForm();
			traceForm.MdiParent = mainForm;
			traceForm.Show();
		}

		/// <summary>
		/// Closing raises Closed, which removes the listener from Trace.
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		/// <summary>
		/// A fresh buffer replaces the old one, so later writes start from empty text.
		/// </summary>
		private void btnClear_Click(object sender, System.EventArgs e) {
			log = new StringBuilder();
			this.txtActivity.Text = log.ToString();
		}
	}
}
