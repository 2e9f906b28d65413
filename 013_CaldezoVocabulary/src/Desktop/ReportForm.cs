/*
 * Shows report lines in a one-column list, one row per element of the ArrayList passed to the
 * constructor, turned into text with ToString. An optional report name appears in quotes on the
 * save button and is built into the output file name. Saving writes each row as a line in
 * windows-1251 encoding to Report<name>.rpt in the Export folder under the application's startup
 * path, replacing any existing file.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.IO;
using System.Text;

using Wnd = Caldezo.Windows.Forms;

namespace Caldezo.Vocabulary.Desktop
{
	/// <summary>
	/// Summary description for ReportForm.
	/// </summary>
	public class ReportForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listView1;
		private System.Collections.ArrayList m_alReport;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button btnSave;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string m_ReportFileName;

		/// <summary>
		/// Without a name the button caption ends with an empty pair of quotes and the file is
		/// saved as Report.rpt.
		/// </summary>
		public ReportForm( System.Collections.ArrayList alReport )
		{	//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			m_alReport = alReport;
			m_ReportFileName = "";
		}

		public ReportForm( System.Collections.ArrayList alReport, string ReportFileName )
		{	//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			m_alReport = alReport;
			m_ReportFileName = ReportFileName;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.btnSave = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1});
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HoverSelection = true;
			this.listView1.Location = new System.Drawing.Point(8, 40);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(656, 392);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 633;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(8, 8);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(656, 23);
			this.btnSave.TabIndex = 1;
			this.btnSave.Text = "Сохранить отчёт в файле ";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// ReportForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(672, 437);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.listView1);
			this.Name = "ReportForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ReportForm";
			this.Load += new System.EventHandler(this.ReportForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void ReportForm_Load(object sender, System.EventArgs e)
		{
			// With ReportFileName "Week" the caption ends with "Week" in double quotes.
			btnSave.Text += @"""" + m_ReportFileName + @"""";
			for( int i = 0; i < m_alReport.Count; ++i )
				listView1.Items.Add( m_alReport[i].ToString() );
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				string p = System.Windows.Forms.Application.StartupPath;
				// E.g. ReportFileName "Week" gives ReportWeek.rpt.
				string filename = "Report" + m_ReportFileName + ".rpt";
				// FileMode.Create overwrites an existing file; if the Export folder does not exist
				// the constructor throws and the catch below reports it.
				FileStream fs = new FileStream( Path.Combine( p, "Export", filename ), FileMode.Create );
				StreamWriter sw = new StreamWriter( fs, System.Text.Encoding.GetEncoding( "windows-1251" ) );
				// Rows are read back from the list view, so the file holds exactly the text that
				// was displayed.
				for( int i = 0; i < listView1.Items.Count; ++i )
					sw.WriteLine( listView1.Items[i].Text );
				// Closing the writer flushes its buffered text before the stream is closed; the
				// "Ok" box only appears once both closes succeed.
				sw.Close();
				fs.Close();
				MessageBox.Show( "Ok" );
			}catch(Exception ex)
			{
				Wnd.Application.Instance.ProcessException( ex, "" );
			}
		}	
	}
}
