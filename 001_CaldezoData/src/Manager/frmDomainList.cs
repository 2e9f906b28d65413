using System;
using System.Drawing;
using System.Windows.Forms;
using Caldezo.Specialized;
using Caldezo.Windows.Forms;
using Utilites = Caldezo.Management.Utilites;

namespace Caldezo.Data.Manager
{
	/// <summary>
	/// The domain list of the master database: the DomainContexts table in a grid, with the name
	/// columns as text boxes and the UI service and domain type as look-ups.
	/// </summary>
	public class frmDomainList : DesktopComponent
	{
		private DataGrid dgDomains;
		private TableView m_Domains;
		private TableView m_Services;
		private TableView m_Types;

		public frmDomainList()
		{
			this.dgDomains = new DataGrid();
			this.dgDomains.Dock = DockStyle.Fill;
			this.Controls.Add(this.dgDomains);
			this.ClientSize = new Size(640, 320);
			this.Text = "Domains";
		}

		public DataGrid Grid
		{
			get { return this.dgDomains; }
		}

		protected override void SetConnector(SerializeDirection direction, IConnector connector)
		{
			base.SetConnector(direction, connector);
			m_Domains = Utilites.GetView(this.DomainContext, "DomainContexts");
			m_Services = Utilites.GetView(this.DomainContext, "UiServices");
			m_Types = Utilites.GetView(this.DomainContext, "Types");

			DataGridTableStyle style = new DataGridTableStyle();
			style.MappingName = m_Domains.GetListName(null);
			style.GridColumnStyles.Add(Column(new DataGridTextBoxColumn(), KnownNames.Name));
			style.GridColumnStyles.Add(Column(new DataGridTextBoxColumn(), KnownNames.DisplayName));
			style.GridColumnStyles.Add(Column(LookUp(m_Services, KnownNames.DisplayName), "UiServiceId"));
			style.GridColumnStyles.Add(Column(LookUp(m_Types, "QualifiedTypeName"), "DomainTypeId"));
			this.dgDomains.TableStyles.Add(style);
			this.dgDomains.DataSource = m_Domains;
		}

		private static DataGridColumnStyle Column(DataGridColumnStyle column, string name)
		{
			column.MappingName = name;
			column.HeaderText = name;
			column.Width = 150;
			column.BackColor = SystemColors.Window;
			column.AlternatingBackColor = Color.Linen;
			return column;
		}

		private static DataGridComboBoxColumn LookUp(TableView view, string displayMember)
		{
			DataGridComboBoxColumn column = new DataGridComboBoxColumn();
			column.DataSource = view;
			column.DisplayMember = displayMember;
			column.ValueMember = KnownNames.ObjectHandle;
			return column;
		}

		/// <summary>
		/// The grid lets go of its source and the views go on dispose, after the grid has lost the focus.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.dgDomains.DataSource = null;
				foreach (TableView view in new TableView[] { m_Domains, m_Services, m_Types })
				{
					if (view != null)
						view.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
