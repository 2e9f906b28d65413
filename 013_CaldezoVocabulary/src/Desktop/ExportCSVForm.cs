/*
 * A dialog of five check boxes whose states the caller reads through the IsExport and IsAddEndings
 * properties after it closes. The controls are built in code, and AddCheckBox stacks the boxes at
 * fixed tops 28 pixels apart. Both buttons carry a DialogResult, so either closes ShowDialog
 * without further handling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Caldezo.Vocabulary.Desktop
{
	/// <summary>
	/// Asks which tables to export, and whether statements are written as whole primary forms.
	/// </summary>
	public class ExportCSVForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox chkAttributes;
		private System.Windows.Forms.CheckBox chkSpecifiers;
		private System.Windows.Forms.CheckBox chkTransforms;
		private System.Windows.Forms.CheckBox chkStatements;
		/// <summary>
		/// Starts unchecked, unlike the four table boxes.
		/// </summary>
		private System.Windows.Forms.CheckBox chkAddEndings;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public ExportCSVForm()
		{
			InitializeComponent();
		}

		public bool IsExportAttributes { get { return chkAttributes.Checked; } }
		public bool IsExportSpecifiers { get { return chkSpecifiers.Checked; } }
		public bool IsExportTransforms { get { return chkTransforms.Checked; } }
		public bool IsExportStatements { get { return chkStatements.Checked; } }
		public bool IsAddEndings { get { return chkAddEndings.Checked; } }

		/// <summary>
		/// Adds the box to Controls itself, so callers only keep the returned reference.
		/// </summary>
		private System.Windows.Forms.CheckBox AddCheckBox(string text, int top, bool check)
		{
			System.Windows.Forms.CheckBox box = new System.Windows.Forms.CheckBox();
			box.Text = text;
			box.Checked = check;
			box.Location = new System.Drawing.Point(16, top);
			box.Size = new System.Drawing.Size(260, 24);
			this.Controls.Add(box);
			return box;
		}

		private void InitializeComponent()
		{
			this.chkAttributes = AddCheckBox("Атрибуты (ZlAttributes.csv)", 12, true);
			this.chkSpecifiers = AddCheckBox("Спецификаторы (ZlSpecifiers.csv)", 40, true);
			this.chkTransforms = AddCheckBox("Трансформы (ZlTransforms.csv)", 68, true);
			this.chkStatements = AddCheckBox("Стейтменты (ZlStatements.ini)", 96, true);
			this.chkAddEndings = AddCheckBox("Стейтменты с окончаниями", 124, false);
			this.btnOK = new System.Windows.Forms.Button();
			this.btnOK.Text = "OK";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(112, 160);
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnCancel.Text = "Отмена";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(200, 160);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 196);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Экспорт";
		}
	}
}
