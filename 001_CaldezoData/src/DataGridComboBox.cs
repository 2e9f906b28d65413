using System.Windows.Forms;

namespace Caldezo.Data
{
	/// <summary>
	/// The combo box that DataGridComboBoxColumn shows over the cell being edited. It is in
	/// edit-or-navigate mode, that is not editing, until an edit begins.
	/// </summary>
	public class DataGridComboBox : ComboBox
	{
		private bool m_IsInEditOrNavigateMode = true;
		private DataGrid m_DataGrid;

		public bool IsInEditOrNavigateMode
		{
			get { return m_IsInEditOrNavigateMode; }
			set { m_IsInEditOrNavigateMode = value; }
		}

		/// <summary>
		/// The grid that hosts the combo box.
		/// </summary>
		public DataGrid DataGrid
		{
			get { return m_DataGrid; }
			set { m_DataGrid = value; }
		}
	}
}
