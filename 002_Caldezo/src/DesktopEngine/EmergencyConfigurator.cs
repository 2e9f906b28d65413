/*
 * A desktop window of emergency tools over the workspace reached through m_Connector and the
 * DomainContext from the base class. The Tools tab forces garbage collection, dumps runtime
 * diagnostics, exports the database as indented XML and imports XML back. All text output goes
 * into one shared text box, so Import reads whatever Export or the user left there. The Tables tab
 * binds its grid on first display, and that binding is disposed when the window closes. The Has
 * Changes box and the transaction buttons pass straight through to the DomainContext.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Caldezo;
using Caldezo.Data;
using Caldezo.Management;
using Caldezo.Windows.Forms;
using Utilites = Caldezo.Management.Utilites;

namespace Caldezo.DesktopEngine
{
	public class EmergencyConfigurator : DesktopComponent
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tbpTools;
		private System.Windows.Forms.TabPage tbpTables;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.TextBox txtReport;
		private System.Windows.Forms.DataGrid dgTables;
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Button btnReport;
		private System.Windows.Forms.Button btnCollect;
		private System.Windows.Forms.Button btnShutdown;
		private System.Windows.Forms.CheckBox chkHasChanges;
		private System.Windows.Forms.Button btnBeginTran;
		private System.Windows.Forms.Button btnCommitTran;
		private System.Windows.Forms.Button btnRollbackTran;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EmergencyConfigurator()
			: base(DesktopComponentDisposition.DesktopWindow)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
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
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tbpTools = new System.Windows.Forms.TabPage();
			this.txtReport = new System.Windows.Forms.TextBox();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnCommitTran = new System.Windows.Forms.Button();
			this.btnBeginTran = new System.Windows.Forms.Button();
			this.chkHasChanges = new System.Windows.Forms.CheckBox();
			this.btnShutdown = new System.Windows.Forms.Button();
			this.btnImport = new System.Windows.Forms.Button();
			this.btnExport = new System.Windows.Forms.Button();
			this.btnReport = new System.Windows.Forms.Button();
			this.btnCollect = new System.Windows.Forms.Button();
			this.btnRollbackTran = new System.Windows.Forms.Button();
			this.tbpTables = new System.Windows.Forms.TabPage();
			this.dgTables = new System.Windows.Forms.DataGrid();
			this.tabControl1.SuspendLayout();
			this.tbpTools.SuspendLayout();
			this.pnlButtons.SuspendLayout();
			this.tbpTables.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgTables)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tbpTools);
			this.tabControl1.Controls.Add(this.tbpTables);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(704, 509);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tbpTools
			// 
			this.tbpTools.Controls.Add(this.txtReport);
			this.tbpTools.Controls.Add(this.pnlButtons);
			this.tbpTools.Location = new System.Drawing.Point(4, 22);
			this.tbpTools.Name = "tbpTools";
			this.tbpTools.Size = new System.Drawing.Size(696, 483);
			this.tbpTools.TabIndex = 0;
			this.tbpTools.Text = "Tools";
			// 
			// txtReport
			// 
			this.txtReport.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtReport.Location = new System.Drawing.Point(0, 56);
			this.txtReport.Multiline = true;
			this.txtReport.Name = "txtReport";
			this.txtReport.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtReport.Size = new System.Drawing.Size(696, 427);
			this.txtReport.TabIndex = 1;
			this.txtReport.Text = "";
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnCommitTran);
			this.pnlButtons.Controls.Add(this.btnBeginTran);
			this.pnlButtons.Controls.Add(this.chkHasChanges);
			this.pnlButtons.Controls.Add(this.btnShutdown);
			this.pnlButtons.Controls.Add(this.btnImport);
			this.pnlButtons.Controls.Add(this.btnExport);
			this.pnlButtons.Controls.Add(this.btnReport);
			this.pnlButtons.Controls.Add(this.btnCollect);
			this.pnlButtons.Controls.Add(this.btnRollbackTran);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlButtons.Location = new System.Drawing.Point(0, 0);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(696, 56);
			this.pnlButtons.TabIndex = 0;
			// 
			// btnCommitTran
			// 
			this.btnCommitTran.Location = new System.Drawing.Point(560, 32);
			this.btnCommitTran.Name = "btnCommitTran";
			this.btnCommitTran.TabIndex = 19;
			this.btnCommitTran.Text = "Commit Tran";
			this.btnCommitTran.Click += new System.EventHandler(this.btnCommitTran_Click);
			// 
			// btnBeginTran
			// 
			this.btnBeginTran.Location = new System.Drawing.Point(560, 8);
			this.btnBeginTran.Name = "btnBeginTran";
			this.btnBeginTran.TabIndex = 18;
			this.btnBeginTran.Text = "Begin Tran";
			this.btnBeginTran.Click += new System.EventHandler(this.btnBeginTran_Click);
			// 
			// chkHasChanges
			// 
			this.chkHasChanges.Location = new System.Drawing.Point(440, 16);
			this.chkHasChanges.Name = "chkHasChanges";
			this.chkHasChanges.TabIndex = 17;
			this.chkHasChanges.Text = "Has Changes";
			this.chkHasChanges.CheckedChanged += new System.EventHandler(this.chkHasChanges_CheckedChanged);
			// 
			// btnShutdown
			// 
			this.btnShutdown.Location = new System.Drawing.Point(96, 16);
			this.btnShutdown.Name = "btnShutdown";
			this.btnShutdown.TabIndex = 16;
			this.btnShutdown.Text = "Shutdown";
			this.btnShutdown.Click += new System.EventHandler(this.btnShutdown_Click);
			// 
			// btnImport
			// 
			this.btnImport.Location = new System.Drawing.Point(352, 16);
			this.btnImport.Name = "btnImport";
			this.btnImport.TabIndex = 15;
			this.btnImport.Text = "Import";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// btnExport
			// 
			this.btnExport.Location = new System.Drawing.Point(272, 16);
			this.btnExport.Name = "btnExport";
			this.btnExport.TabIndex = 14;
			this.btnExport.Text = "Export";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// btnReport
			// 
			this.btnReport.Location = new System.Drawing.Point(192, 16);
			this.btnReport.Name = "btnReport";
			this.btnReport.TabIndex = 13;
			this.btnReport.Text = "Report";
			this.btnReport.Click += new System.EventHandler(this.btnReport_Click);
			// 
			// btnCollect
			// 
			this.btnCollect.Location = new System.Drawing.Point(8, 16);
			this.btnCollect.Name = "btnCollect";
			this.btnCollect.TabIndex = 12;
			this.btnCollect.Text = "Collect";
			this.btnCollect.Click += new System.EventHandler(this.btnCollect_Click);
			// 
			// btnRollbackTran
			// 
			this.btnRollbackTran.Location = new System.Drawing.Point(640, 8);
			this.btnRollbackTran.Name = "btnRollbackTran";
			this.btnRollbackTran.TabIndex = 19;
			this.btnRollbackTran.Text = "Rollback Tran";
			this.btnRollbackTran.Click += new System.EventHandler(this.btnRollbackTran_Click);
			// 
			// tbpTables
			// 
			this.tbpTables.Controls.Add(this.dgTables);
			this.tbpTables.Location = new System.Drawing.Point(4, 22);
			this.tbpTables.Name = "tbpTables";
			this.tbpTables.Size = new System.Drawing.Size(696, 483);
			this.tbpTables.TabIndex = 1;
			this.tbpTables.Text = "Tables";
			// 
			// dgTables
			// 
			this.dgTables.DataMember = "";
			this.dgTables.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgTables.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgTables.Location = new System.Drawing.Point(0, 0);
			this.dgTables.Name = "dgTables";
			this.dgTables.Size = new System.Drawing.Size(696, 483);
			this.dgTables.TabIndex = 0;
			// 
			// EmergencyConfigurator
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(704, 509);
			this.Controls.Add(this.tabControl1);
			this.Name = "EmergencyConfigurator";
			this.ShowInTaskbar = false;
			this.Text = "EmergencyConfigurator";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EmergencyConfigurator_Closing);
			this.tabControl1.ResumeLayout(false);
			this.tbpTools.ResumeLayout(false);
			this.pnlButtons.ResumeLayout(false);
			this.tbpTables.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgTables)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void btnCollect_Click(object sender, System.EventArgs e)
		{
			GC.Collect(3);
			// Waiting for finalizers and then collecting again also reclaims objects that became
			// unreachable only once their finalizers ran.
			GC.WaitForPendingFinalizers();
			GC.Collect();

			Caldezo.Runtime.Environment env = Caldezo.Runtime.Environment.Current;
			// The Caldezo runtime collection runs after the managed heap has been compacted.
			env.Collect();
		}

		private void btnReport_Click(object sender, System.EventArgs e)
		{
			Caldezo.Runtime.Environment env = Caldezo.Runtime.Environment.Current;

			// указываем поток вывода (для этого формируем поток в памяти)
			MemoryStream ms = new MemoryStream();
			// Diagnostics output written to the runtime's standard output is captured in this
			// memory stream until it is reset below.
			env.SetStdOutStream(ms);

			// очищаем поток для новых данных
			ms.Position = 0;
			ms.SetLength(0);

			// генерируем отчет
			Caldezo.Runtime.Diagnostics.DumpMemory();

			IWorkspace workspace = m_Connector.Workspace;

			// If the sector is not a NativeWarden, the "as" cast yields null and the using block
			// skips disposal; otherwise the sector is disposed right after it is dumped.
			using (Caldezo.Runtime.NativeWarden nw = workspace.GetSector() as Caldezo.Runtime.NativeWarden)
			{
				Caldezo.Runtime.Diagnostics.DumpObject(nw);
			}

			// перемещаемся в начало потока
			ms.Position = 0;

			// загружаем результат в поле вывода
			StreamReader reader = new StreamReader(ms);
			string strReport = reader.ReadToEnd();
			txtReport.Text = strReport;

			// закрываем поток вывода
			env.SetStdOutStream(null);
			ms.Close();
		}

		private void btnExport_Click(object sender, System.EventArgs e)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.IO.StringWriter writer = new System.IO.StringWriter(sb);
			System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(writer);
			xw.Formatting = System.Xml.Formatting.Indented;
			Utilites.ExportDatabase(m_Connector.Workspace, xw, true);
			writer.Flush();
			// The StringBuilder is read only after the XML writer is closed, which flushes any XML
			// still buffered.
			xw.Close();
			writer.Close();
			string result = sb.ToString();
			txtReport.Text = result;
		}

		private void btnImport_Click(object sender, System.EventArgs e)
		{
			string strXml = txtReport.Text;
			System.IO.StringReader reader = new System.IO.StringReader(strXml);
			System.Xml.XmlTextReader xr = new System.Xml.XmlTextReader(reader);
			// With a null resolver, external DTDs and entities referenced by the pasted text are
			// not fetched.
			xr.XmlResolver = null;
			Utilites.ImportDatabase(m_Connector.Workspace, xr);
			xr.Close();
			reader.Close();
		}

		protected override void SetConnector(SerializeDirection direction, IConnector connector)
		{
			base.SetConnector (direction, connector);
			// Setting Checked raises CheckedChanged, so the handler writes the same value back to
			// DomainContext.HasChanges.
			if (direction == SerializeDirection.In)
			{
				chkHasChanges.Checked = this.DomainContext.HasChanges;
			}
		}

		private void btnShutdown_Click(object sender, System.EventArgs e)
		{
			Caldezo.Windows.Forms.Application.Instance.Shutdown();
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The grid is bound only the first time the Tables tab is shown; it then stays bound
			// until the window closes.
			if (tabControl1.SelectedTab == this.tbpTables && this.dgTables.DataSource == null)
			{
				// создаем коннекцию
				using (IConnector connector = m_Connector.Workspace.AttachConnector(Caldezo.Specialized.Concepts.TablesTableId))
				{
					Caldezo.Reflection.TableDescriptor td = connector.Component as Caldezo.Reflection.TableDescriptor;
					
					Caldezo.Data.TableView tv = td.GetTableView();
					this.dgTables.DataSource = new TableSet(tv);
					
				}
			}
		}

		private void chkHasChanges_CheckedChanged(object sender, System.EventArgs e)
		{
			this.DomainContext.HasChanges = chkHasChanges.Checked;
		}

		private void EmergencyConfigurator_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.dgTables.DataSource != null)
			{
				IDisposable d = this.dgTables.DataSource as IDisposable;
				// The grid is unbound before the set is disposed, so the grid no longer holds a
				// disposed data source.
				this.dgTables.DataSource = null;
				d.Dispose();
			}
		}

		private void btnBeginTran_Click(object sender, System.EventArgs e)
		{
			this.DomainContext.BeginTransaction(true);
		}

		private void btnCommitTran_Click(object sender, System.EventArgs e)
		{
			// Nothing here tracks whether a transaction was begun; the DomainContext handles
			// commit or rollback in any order the buttons are pressed.
			this.DomainContext.CommitTransaction();
		}

		private void btnRollbackTran_Click(object sender, System.EventArgs e)
		{
			this.DomainContext.RollbackTransaction();
		}
	}
}
