/*
 * A dialog asking for the settings of a new database, built in code and laid out in four labelled
 * rows by AddRow. The options flags decide whether the cluster size and versioning controls are
 * enabled and whether the domain box is editable. The properties read and write the controls
 * directly, so a caller sets defaults before ShowDialog and reads the results after it. OK has no
 * DialogResult of its own: its click handler sets one only for a non-empty file name, which it
 * first expands to a full path.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Caldezo.Windows.Forms
{
	/// <summary>
	/// Asks for the file of a new database. The options say which of cluster size, versioning and
	/// domain name the user may change; the others keep the values the caller set.
	/// </summary>
	public class CreateDatabase : Form
	{
		private TextBox txtFileName;
		private Button btnBrowse;
		private NumericUpDown numClusterFrameSize;
		private CheckBox chkVersioning;
		private TextBox txtDomainName;
		private Button btnOK;
		private Button btnCancel;

		public CreateDatabase(CreateDatabaseOptions options)
		{
			this.txtFileName = new TextBox();
			this.btnBrowse = new Button();
			this.numClusterFrameSize = new NumericUpDown();
			this.chkVersioning = new CheckBox();
			this.txtDomainName = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();

			AddRow("File", this.txtFileName, 0);
			this.txtFileName.Width = 260;
			this.btnBrowse.Text = "...";
			this.btnBrowse.Bounds = new Rectangle(384, 8, 32, 22);
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			this.Controls.Add(this.btnBrowse);
			AddRow("Cluster size", this.numClusterFrameSize, 1);
			// With a minimum of 1, setting ClusterFrameSize below 1 throws from
			// NumericUpDown.Value.
			this.numClusterFrameSize.Minimum = 1;
			// Options are flags; each control checks only its own bit.
			this.numClusterFrameSize.Enabled = (options & CreateDatabaseOptions.ClusterSize) != 0;
			AddRow("Versioning", this.chkVersioning, 2);
			this.chkVersioning.Enabled = (options & CreateDatabaseOptions.Versioning) != 0;
			AddRow("Domain", this.txtDomainName, 3);
			this.txtDomainName.Width = 260;
			// The domain is made read-only rather than disabled, so its text stays selectable.
			this.txtDomainName.ReadOnly = (options & CreateDatabaseOptions.DomainName) == 0;

			this.btnOK.Text = "OK";
			this.btnOK.Location = new Point(248, 136);
			// The DialogResult is set in the handler, unlike Cancel below, so an empty name keeps
			// the dialog open.
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(336, 136);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(424, 168);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Create Database";
		}

		private void AddRow(string label, Control control, int row)
		{
			Label rowLabel = new Label();
			rowLabel.Text = label;
			// Rows are 30 pixels apart: row 2 puts its label at y 70 and its control at y 68.
			rowLabel.Bounds = new Rectangle(8, 10 + row * 30, 100, 20);
			control.Location = new Point(112, 8 + row * 30);
			this.Controls.Add(rowLabel);
			this.Controls.Add(control);
		}

		public string ClusterFileName
		{
			get { return this.txtFileName.Text; }
			set { this.txtFileName.Text = value; }
		}

		public int ClusterFrameSize
		{
			// The decimal value is truncated to int.
			get { return (int)this.numClusterFrameSize.Value; }
			set { this.numClusterFrameSize.Value = value; }
		}

		public bool Versioning
		{
			get { return this.chkVersioning.Checked; }
			set { this.chkVersioning.Checked = value; }
		}

		public string DomainName
		{
			get { return this.txtDomainName.Text; }
			set { this.txtDomainName.Text = value; }
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "Caldezo Database files (*.vnn)|*.vnn|All files|*.*";
			dialog.DefaultExt = "vnn";
			// The text box changes only when the user confirms the save dialog.
			if (dialog.ShowDialog(this) == DialogResult.OK)
				this.txtFileName.Text = dialog.FileName;
		}

		/// <summary>
		/// Closes with OK only once a file name is given.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string fileName = this.txtFileName.Text.Trim();
			// A name of only spaces trims to empty and leaves the dialog open without any message.
			if (fileName.Length == 0)
				return;
			// A relative name is resolved against the current directory.
			this.txtFileName.Text = System.IO.Path.GetFullPath(fileName);
			this.DialogResult = DialogResult.OK;
		}
	}
}
