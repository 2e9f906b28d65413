using System;
using System.Collections;
using System.ComponentModel;

namespace Caldezo.Data
{
	/// <summary>
	/// Binds a table view to a grid and owns it: disposing the set disposes the view.
	/// </summary>
	public class TableSet : IListSource, IDisposable
	{
		private TableView m_View;

		public TableSet(TableView view)
		{
			m_View = view;
		}

		public bool ContainsListCollection
		{
			get { return false; }
		}

		public IList GetList()
		{
			return m_View;
		}

		public event EventHandler Disposing;

		public void Dispose()
		{
			if (Disposing != null)
				Disposing(this, EventArgs.Empty);
			if (m_View != null)
			{
				m_View.Dispose();
				m_View = null;
			}
		}
	}
}
