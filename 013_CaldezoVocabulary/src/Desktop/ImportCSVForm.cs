/*
 * A dialog that collects up to four file paths (attributes, specifiers, transforms, statements)
 * and imports the chosen files through an ImportCSV built from the owning VocabularyDatabaseForm.
 * Each path comes from a file dialog or from typing, and every change re-runs Validator, which
 * enables OK as soon as any path is filled. On OK each filled path is loaded with
 * WorkInFile.LoadFile, given its column descriptions, and imported in the fixed order attributes,
 * specifiers, transforms, statements, with a wait window shown around each import and the result
 * reported on the parent's status bar. Afterwards the parent's grid is rebound to the statements
 * view or the transforms view, and the elapsed time is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Caldezo;
using Caldezo.Data;
using Caldezo.Management;
using Wnd = Caldezo.Windows.Forms;

namespace Caldezo.Vocabulary.Desktop
{
	/// <summary>
	/// Summary description for ImportCSVForm.
	/// </summary>
	public class ImportCSVForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxAttributes;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnAttributes;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnSpecifiers;
		private System.Windows.Forms.TextBox textBoxSpecifiers;
		private System.Windows.Forms.Button btnTransforms;
		private System.Windows.Forms.TextBox textBoxTransforms;
		private System.Windows.Forms.Button btnStatements;
		private System.Windows.Forms.TextBox textBoxStatements;
		/// <summary>
		/// Supplies DomainContext, m_WMaster, the status bar and m_DataGrid1 to btnOK_Click; it is
		/// stored unchecked, so a null value only fails when OK is clicked, inside that handler's
		/// try.
		/// </summary>
		private VocabularyDatabaseForm dbForm;
		/// <summary>
		/// Both check boxes start checked; this one goes to both the transforms and the statements
		/// imports.
		/// </summary>
		private System.Windows.Forms.CheckBox chkWordStructureSensitive;
		/// <summary>
		/// Passed only to ImportZlStatements.
		/// </summary>
		private System.Windows.Forms.CheckBox chkProcessFlexias;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ImportCSVForm( VocabularyDatabaseForm dbform )
		{	//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			dbForm = dbform;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBoxAttributes = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnAttributes = new System.Windows.Forms.Button();
			this.btnSpecifiers = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxSpecifiers = new System.Windows.Forms.TextBox();
			this.btnTransforms = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxTransforms = new System.Windows.Forms.TextBox();
			this.btnStatements = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxStatements = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.chkProcessFlexias = new System.Windows.Forms.CheckBox();
			this.chkWordStructureSensitive = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// textBoxAttributes
			// 
			this.textBoxAttributes.Location = new System.Drawing.Point(88, 8);
			this.textBoxAttributes.Name = "textBoxAttributes";
			this.textBoxAttributes.Size = new System.Drawing.Size(488, 20);
			this.textBoxAttributes.TabIndex = 0;
			this.textBoxAttributes.Text = "";
			this.textBoxAttributes.TextChanged += new System.EventHandler(this.textBoxAttributes_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "Attributes:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnAttributes
			// 
			this.btnAttributes.Location = new System.Drawing.Point(584, 8);
			this.btnAttributes.Name = "btnAttributes";
			this.btnAttributes.Size = new System.Drawing.Size(24, 20);
			this.btnAttributes.TabIndex = 1;
			this.btnAttributes.Text = "...";
			this.btnAttributes.Click += new System.EventHandler(this.btnAttributes_Click);
			// 
			// btnSpecifiers
			// 
			this.btnSpecifiers.Location = new System.Drawing.Point(584, 32);
			this.btnSpecifiers.Name = "btnSpecifiers";
			this.btnSpecifiers.Size = new System.Drawing.Size(24, 20);
			this.btnSpecifiers.TabIndex = 3;
			this.btnSpecifiers.Text = "...";
			this.btnSpecifiers.Click += new System.EventHandler(this.btnSpecifiers_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 20);
			this.label2.TabIndex = 4;
			this.label2.Text = "Specifiers:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxSpecifiers
			// 
			this.textBoxSpecifiers.Location = new System.Drawing.Point(88, 32);
			this.textBoxSpecifiers.Name = "textBoxSpecifiers";
			this.textBoxSpecifiers.Size = new System.Drawing.Size(488, 20);
			this.textBoxSpecifiers.TabIndex = 2;
			this.textBoxSpecifiers.Text = "";
			this.textBoxSpecifiers.TextChanged += new System.EventHandler(this.textBoxSpecifiers_TextChanged);
			// 
			// btnTransforms
			// 
			this.btnTransforms.Location = new System.Drawing.Point(584, 56);
			this.btnTransforms.Name = "btnTransforms";
			this.btnTransforms.Size = new System.Drawing.Size(24, 20);
			this.btnTransforms.TabIndex = 5;
			this.btnTransforms.Text = "...";
			this.btnTransforms.Click += new System.EventHandler(this.btnTransforms_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 20);
			this.label3.TabIndex = 7;
			this.label3.Text = "Transforms:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxTransforms
			// 
			this.textBoxTransforms.Location = new System.Drawing.Point(88, 56);
			this.textBoxTransforms.Name = "textBoxTransforms";
			this.textBoxTransforms.Size = new System.Drawing.Size(488, 20);
			this.textBoxTransforms.TabIndex = 4;
			this.textBoxTransforms.Text = "";
			this.textBoxTransforms.TextChanged += new System.EventHandler(this.textBoxTransforms_TextChanged);
			// 
			// btnStatements
			// 
			this.btnStatements.Location = new System.Drawing.Point(584, 80);
			this.btnStatements.Name = "btnStatements";
			this.btnStatements.Size = new System.Drawing.Size(24, 20);
			this.btnStatements.TabIndex = 7;
			this.btnStatements.Text = "...";
			this.btnStatements.Click += new System.EventHandler(this.btnStatements_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 80);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 20);
			this.label4.TabIndex = 10;
			this.label4.Text = "Statements:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxStatements
			// 
			this.textBoxStatements.Location = new System.Drawing.Point(88, 80);
			this.textBoxStatements.Name = "textBoxStatements";
			this.textBoxStatements.Size = new System.Drawing.Size(488, 20);
			this.textBoxStatements.TabIndex = 6;
			this.textBoxStatements.Text = "";
			this.textBoxStatements.TextChanged += new System.EventHandler(this.textBoxStatements_TextChanged);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(456, 128);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 8;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(536, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			// 
			// chkProcessFlexias
			// 
			this.chkProcessFlexias.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkProcessFlexias.Checked = true;
			this.chkProcessFlexias.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkProcessFlexias.Location = new System.Drawing.Point(8, 104);
			this.chkProcessFlexias.Name = "chkProcessFlexias";
			this.chkProcessFlexias.Size = new System.Drawing.Size(224, 24);
			this.chkProcessFlexias.TabIndex = 11;
			this.chkProcessFlexias.Text = "Process flexias when import statements";
			// 
			// chkWordStructureSensitive
			// 
			this.chkWordStructureSensitive.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkWordStructureSensitive.Checked = true;
			this.chkWordStructureSensitive.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkWordStructureSensitive.Location = new System.Drawing.Point(8, 128);
			this.chkWordStructureSensitive.Name = "chkWordStructureSensitive";
			this.chkWordStructureSensitive.Size = new System.Drawing.Size(224, 24);
			this.chkWordStructureSensitive.TabIndex = 12;
			this.chkWordStructureSensitive.Text = "Word structure sensitive import";
			// 
			// ImportCSVForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(618, 159);
			this.Controls.Add(this.chkWordStructureSensitive);
			this.Controls.Add(this.chkProcessFlexias);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnStatements);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBoxStatements);
			this.Controls.Add(this.btnTransforms);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxTransforms);
			this.Controls.Add(this.btnSpecifiers);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxSpecifiers);
			this.Controls.Add(this.btnAttributes);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxAttributes);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ImportCSVForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import";
			this.Load += new System.EventHandler(this.ImportCSVForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// All four boxes start empty, so this call leaves OK disabled until a path is chosen or
		/// typed.
		/// </summary>
		private void ImportCSVForm_Load(object sender, System.EventArgs e)
		{
			Validator();
		}

		private void btnAttributes_Click(object sender, System.EventArgs e)
		{
			// The filter is description|pattern pairs, here the Attributes suffix, the .at.csv
			// suffix and all files; a cancelled dialog returns "", which clears any path already
			// in the box.
			textBoxAttributes.Text = SelectFile( "*Attributes.csv", "*Attributes.csv|*Attributes.csv|*.at.csv|*.at.csv|*.*|*.*" );
			Validator();
		}

		private void btnSpecifiers_Click(object sender, System.EventArgs e)
		{
			textBoxSpecifiers.Text = SelectFile( "*Specifiers.csv", "*Specifiers.csv|*Specifiers.csv|*.sp.csv|*.sp.csv|*.*|*.*" );
			Validator();
		}

		private void btnTransforms_Click(object sender, System.EventArgs e)
		{
			textBoxTransforms.Text = SelectFile( "*Transforms.csv", "*Transforms.csv|*Transforms.csv|*.tr.csv|*.tr.csv|*.*|*.*" );
			Validator();
		}

		private void btnStatements_Click(object sender, System.EventArgs e)
		{
			// Statements files are .ini rather than .csv and get three patterns before the
			// all-files entry.
			textBoxStatements.Text = SelectFile( "*Statements.ini", "*Statements.ini|*Statements.ini|ZlStatements*.ini|ZlStatements*.ini|*.st.ini|*.st.ini|*.*|*.*" );
			Validator();
		}

		/// <summary>
		/// Each step is skipped when its box is empty and reported as cancelled when LoadFile
		/// returns null, so any subset of the four files can be imported in one click.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Reused by each of the four steps; every step reassigns it before use.
				FileInfo fileFrom = null;
				// These two flags record which imports actually ran and decide which view the grid
				// shows at the end.
				bool bolStatements = false;
				bool bolTransforms = false;
				// Start time for the elapsed-time message; the span covers every load and import
				// below.
				System.DateTime dt1 = DateTime.Now;
				ImportCSV importCSV = new ImportCSV( dbForm.DomainContext, dbForm.m_WMaster );
				// Attributes get three Standard columns, Name, DisplayName and Description, and go
				// through the generic ImportData into ZlAttributes rather than a table-specific
				// importer.
				if ( textBoxAttributes.Text != "" )
				{
					fileFrom = WorkInFile.LoadFile( textBoxAttributes.Text );
					if ( fileFrom != null )				
					{
						WorkInfo.ShowWindow( "Подождите. Выполняется импорт ZlAttributes.csv.", this.MdiParent );
						fileFrom.FieldsInfo.Add( new FieldInfo( "Name", "Name", "", true, WayOfDataRecording.Standard ) );
						fileFrom.FieldsInfo.Add( new FieldInfo( "DisplayName", "DisplayName", "", true, WayOfDataRecording.Standard ) );
						fileFrom.FieldsInfo.Add( new FieldInfo( "Description", "Description", "", true, WayOfDataRecording.Standard ) );
						importCSV.ImportData( "ZlAttributes", fileFrom, "" );
						WorkInfo.HideWindow();
						dbForm.SetStatusBarMessage( "Импорт ZlAttributes.csv завершен." );
					}else
					{
						dbForm.SetStatusBarMessage( "Импорт ZlTAttributes.csv отменён." );
					}
				}
				if ( textBoxSpecifiers.Text != "" )
				{
					fileFrom = WorkInFile.LoadFile( textBoxSpecifiers.Text );
					if ( fileFrom != null )				
					{
						WorkInfo.ShowWindow( "Подождите. Выполняется импорт ZlSpecifiers.csv.", this.MdiParent );

						// The Attributes column names the ZlAttributes table and uses Vector
						// recording, unlike the Standard columns elsewhere in this handler.
						fileFrom.FieldsInfo.Add( new FieldInfo( "Attributes", "ZlAttributes", "ZlAttributes", true, WayOfDataRecording.Vector ) );
						fileFrom.FieldsInfo.Add( new FieldInfo( "Description", "Description", "", true, WayOfDataRecording.Standard ) );
						importCSV.ImportZlSpecifiers( fileFrom );
						WorkInfo.HideWindow();
						dbForm.SetStatusBarMessage( "Импорт ZlSpecifiers.csv завершен." );
					}else
					{
						dbForm.SetStatusBarMessage( "Импорт ZlSpecifiers.csv отменён." );
					}
				}
				if ( textBoxTransforms.Text != "" )
				{
					fileFrom = WorkInFile.LoadFile( textBoxTransforms.Text );
					if ( fileFrom != null )				
					{
						WorkInfo.ShowWindow( "Подождите. Выполняется импорт ZlTransforms.csv.", this.MdiParent );
						// Six entries in this order: the first three carry true in the fourth
						// argument and a target name, the last three carry false and an empty
						// second name; the Wordform column is listed twice, once with Indexing
						// recording into WordBase.
						fileFrom.FieldsInfo.Add( new FieldInfo( "Name", "Name", "", true, WayOfDataRecording.Standard ) );
						fileFrom.FieldsInfo.Add( new FieldInfo( "Wordform", "WordBase", "ZlTransforms", true, WayOfDataRecording.Indexing ) );
						fileFrom.FieldsInfo.Add( new FieldInfo( "", "PrimarySpecifier", "ZlTransforms", true, WayOfDataRecording.Standard ) );
						fileFrom.FieldsInfo.Add( new FieldInfo( "Specifier", "", "ZlTransforms", false, WayOfDataRecording.Standard ) );
						fileFrom.FieldsInfo.Add( new FieldInfo( "Wordform", "", "ZlTransforms", false, WayOfDataRecording.Standard ) );
						fileFrom.FieldsInfo.Add( new FieldInfo( "Flexia", "", "ZlTransforms", false, WayOfDataRecording.Standard ) );
						importCSV.ImportZlTransforms( fileFrom, chkWordStructureSensitive.Checked );
						WorkInfo.HideWindow();
						dbForm.SetStatusBarMessage( "Импорт ZlTransforms.csv завершен." );
						// Set only when the file loaded and the import returned without throwing.
						bolTransforms = true;
					}else
					{
						dbForm.SetStatusBarMessage( "Импорт ZlTransforms.csv отменён." );
					}
				}
				if ( textBoxStatements.Text != "" )
				{
					fileFrom = WorkInFile.LoadFile( textBoxStatements.Text );
					if ( fileFrom != null )				
					{
						WorkInfo.ShowWindow( "Подождите. Выполняется импорт ZlStatements.ini.", this.MdiParent );
						// No FieldInfo entries are added for statements; the .ini file goes
						// straight to ImportZlStatements with both check box values.
						importCSV.ImportZlStatements( fileFrom, chkProcessFlexias.Checked, chkWordStructureSensitive.Checked );
						WorkInfo.HideWindow();
						dbForm.SetStatusBarMessage( "Импорт ZlStatements.ini завершен." );
						bolStatements = true;
					}else
					{
						dbForm.SetStatusBarMessage( "Импорт ZlStatements.ini отменён." );
					}
				}
				Caldezo.Data.TableView tvZlStatements;
				Caldezo.Data.TableView tvTransforms;
				// Statements win over transforms: if both were imported the grid shows
				// ZlStatements, and if neither was, the grid's data source is left as it was.
				if ( bolStatements )
				{
					tvZlStatements = Caldezo.Management.Utilites.GetView( dbForm.DomainContext, "ZlStatements" );
					dbForm.m_DataGrid1.DataSource = tvZlStatements;
				}
				else
					if ( bolTransforms )
					{
						tvTransforms = Caldezo.Management.Utilites.GetView( dbForm.DomainContext, "ZlTransforms" );
						dbForm.m_DataGrid1.DataSource = tvTransforms;
					}
				System.DateTime dt2 = DateTime.Now;
				TimeSpan t3 = dt2 - dt1;
				// TimeSpan.ToString gives the form hh:mm:ss.fffffff, e.g. 00:01:05.2500000; the
				// message appears even when every step was cancelled.
				System.Windows.Forms.MessageBox.Show( "На выполнение импорта потрачено " + t3.ToString() );
			}catch(Exception ex)
			{
				// An exception can come between ShowWindow and HideWindow, so the wait window is
				// hidden here; the remaining steps are skipped.
				WorkInfo.HideWindow();
				Wnd.Application.Instance.ProcessException( ex, "" );
			}
		}

		/// <summary>
		/// OK is first disabled and then only ever switched on, so each call recomputes its state
		/// from the four boxes alone; e.g. clearing the last filled box disables OK again.
		/// </summary>
		private void Validator() // Обработчик изменения значения в каком-либо контроле.
		{
			btnOK.Enabled = false;
			if ( textBoxAttributes.Text != "" && textBoxSpecifiers.Text != "" && textBoxTransforms.Text != "" && textBoxStatements.Text != "" )
				btnOK.Enabled = true;
			else
				if ( textBoxAttributes.Text != "" && textBoxSpecifiers.Text != "" && textBoxTransforms.Text != "" )
					btnOK.Enabled = true;
				else
					if ( textBoxTransforms.Text != "" && textBoxStatements.Text != "" )
						btnOK.Enabled = true;
					else
						if ( textBoxAttributes.Text != "" && textBoxSpecifiers.Text != "" )
							btnOK.Enabled = true;
			// Any one non-empty path is enough to enable OK; with none, OK stays disabled.
			if ( textBoxAttributes.Text != "" ) 
				btnOK.Enabled = true;
			if ( textBoxSpecifiers.Text != "" ) 
				btnOK.Enabled = true;
			if ( textBoxTransforms.Text != "" ) 
				btnOK.Enabled = true;
			if ( textBoxStatements.Text != "" ) 
				btnOK.Enabled = true;
		}

		/// <summary>
		/// Returns the chosen full path, or "" when the user cancels; callers write the result
		/// straight into their text box.
		/// </summary>
		private string SelectFile( string DefaultExt, string Filter)
		{
			string strFileName = "";
			OpenFileDialog ofile;
			ofile = new OpenFileDialog();
			ofile.DefaultExt = DefaultExt;
			ofile.Filter = Filter;
			if ( ofile.ShowDialog() == DialogResult.OK )
				strFileName = ofile.FileName;
			return strFileName;
		}

		/// <summary>
		/// Typed or pasted paths are re-validated too; Validator only checks for non-empty text,
		/// and the file is first opened in btnOK_Click.
		/// </summary>
		private void textBoxAttributes_TextChanged(object sender, System.EventArgs e)
		{
			Validator();
		}

		private void textBoxSpecifiers_TextChanged(object sender, System.EventArgs e)
		{
			Validator();
		}

		private void textBoxTransforms_TextChanged(object sender, System.EventArgs e)
		{
			Validator();
		}

		private void textBoxStatements_TextChanged(object sender, System.EventArgs e)
		{
			Validator();
		}	
	}
}
