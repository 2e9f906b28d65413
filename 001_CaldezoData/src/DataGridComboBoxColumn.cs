using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Caldezo.Data
{
	/// <summary>
	/// Grid combo box column.
	/// </summary>
	public class DataGridComboBoxColumn : DataGridColumnStyle
	{
		/// <summary>
		/// Triggered when edit begins.
		/// </summary>
		public event System.EventHandler Enter;

		/// <summary>
		/// The combo box.
		/// </summary>
		private DataGridComboBox mCombo;
		
		/// <summary>
		/// 'active' old item.
		/// </summary>
		private object oldItem = null;

		/// <summary>
		/// The data source as a binding list, if it is one.
		/// </summary>
		private IBindingList mBindingList = null;

		/// <summary>
		/// C'tor.
		/// </summary>
		public DataGridComboBoxColumn() 
		{
			mCombo = new DataGridComboBox();
			mCombo.Visible = false;
			mCombo.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		/// <summary>
		/// Gets or sets the data source of the combo box.
		/// </summary>
		public object DataSource
		{
			get
			{
				return this.mCombo.DataSource;
			}

			set
			{
				this.mCombo.DataSource = value;
				// Any failure while checking the source leaves no binding list, so GetText falls
				// back to value.ToString().
				try 
				{
					try 
					{
						if (value is IBindingList) 
						{
							this.mBindingList = (value as IBindingList);
						} 
						else
						{
							this.mBindingList = null;
						}
					}
					catch
					{
					}
				}
				catch 
				{
					this.mBindingList = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the property to be displayed in the list portion of the combo box.
		/// </summary>
		public string DisplayMember
		{
			get
			{
				return this.mCombo.DisplayMember;
			}
			set
			{
				this.mCombo.DisplayMember = value;
			}
		}

		/// <summary>
		/// Gets or sets the property to use as the actual value for the items in the ComboBox.
		/// </summary>
		public string ValueMember
		{
			get
			{
				return this.mCombo.ValueMember;
			}
			set
			{
				this.mCombo.ValueMember = value;
			}
		}

		/// <summary>
		/// Aborts edit.
		/// </summary>
		protected override void Abort(int rowNum)
		{
			RollBack();
			HideComboBox();
			EndEdit();
		}

		/// <summary>
		/// Commits edit.
		/// </summary>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			HideComboBox();

			// This flag is true once an edit has ended and false during Edit, so a repeat Commit
			// outside an edit writes nothing and reports success.
			if (this.mCombo.IsInEditOrNavigateMode) return true;

			try 
			{
				object val;

				if (this.mCombo.SelectedItem == null) 
				{
					// No selection is stored as DBNull, and so is a value equal to NullText.
					val = Convert.DBNull;
				}
				else
				{
					val = this.mCombo.SelectedValue;
					// Without a ValueMember, SelectedValue can be null, so the selected item
					// itself is stored.
					if (val == null) val = this.mCombo.SelectedItem;

					if (val == null || this.NullText.Equals (val)) val = Convert.DBNull;
				}

				// The row is written only when the selection differs from the one captured in
				// Edit, so opening and closing the list does not dirty the row, nor does a cell
				// whose value matches no item lose it.
				if (!object.Equals(oldItem, this.mCombo.SelectedItem))
				{
					SetColumnValueAtRow(dataSource, rowNum, val);
				}
			}
			catch
			{
				// On any failure, such as the source refusing the value, the selection is restored
				// and false tells the grid the commit did not happen.
				RollBack();
				return false;
			}

			EndEdit();

			return true;
		}

		/// <summary>
		/// Hide control.
		/// </summary>
		protected override void ConcedeFocus()
		{
			this.mCombo.Visible = false;
		}

		/// <summary>
		/// Initiates edit.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if ((rowNum & 1) == 0) 
			{
				this.mCombo.BackColor = this.mBackColor;
			} 
			else 
			{
				this.mCombo.BackColor = this.mAlternatingBackColor;
			}
			
			// Clearing first stops the previous row's selection from carrying over when the new
			// value does not match any item.
			this.mCombo.SelectedItem = null;
			
			Rectangle origin = bounds;
			object value = GetColumnValueAtRow(source, rowNum);

			// Raised before the value is selected, so handlers can change the data source for this
			// row first.
			if (this.Enter != null) this.Enter (this, EventArgs.Empty);

			try
			{
				// Without a data source the items are matched by display text; with one, the cell
				// value is matched against ValueMember.
				if (this.mCombo.DataSource == null)
					this.mCombo.SelectedItem = GetText(value);
				else
					this.mCombo.SelectedValue = value;
			}
			catch
			{
			}

			if (instantText != null && instantText.Length > 0)
				this.mCombo.SelectedValue = instantText;

			// Captured after instantText has been applied, so Commit compares against the
			// selection shown at the start of the edit.
			this.oldItem = this.mCombo.SelectedItem;

			if (readOnly || this.ReadOnly)
				mCombo.BackColor = SystemColors.Control;

			if (cellIsVisible && !readOnly && !this.ReadOnly)
			{
				// The control is inset by xMargin on both sides and by yMargin at the top,
				// matching where PaintText draws the text.
				bounds.Offset (this.xMargin, this.yMargin);
				bounds.Width -= this.xMargin * 2;
				bounds.Height -= this.yMargin;

				this.mCombo.Bounds = bounds;
				this.mCombo.Visible = true;
			}
			else
			{
				this.mCombo.Bounds = origin;
				this.mCombo.Visible = false;
			}

			this.mCombo.RightToLeft = this.DataGridTableStyle.DataGrid.RightToLeft;


			this.mCombo.Focus();

			if (instantText == null || instantText.Length < 1)
			{
				this.mCombo.SelectAll();
			}
			else
			{
				this.mCombo.Select (this.mCombo.Text.Length, 0);
			}

			if (this.mCombo.Visible)
			{
				this.DataGridTableStyle.DataGrid.Invalidate (origin);
			}

			// Marks the edit as active; EndEdit sets this back to true.
			this.mCombo.IsInEditOrNavigateMode = false;
		}

		/// <summary>
		/// Returns minimum height.
		/// </summary>
		protected override int GetMinimumHeight()
		{
			return (this.mCombo.PreferredHeight + this.yMargin);
		}

		/// <summary>
		/// Sets up column.
		/// </summary>
		protected override void SetDataGridInColumn(System.Windows.Forms.DataGrid value)
		{
			base.SetDataGridInColumn (value);

			// The combo can belong to only one grid; it is detached from the old grid before being
			// added to the new one.
			if (this.mCombo.Parent != value && this.mCombo.Parent != null)
				this.mCombo.Parent.Controls.Remove (this.mCombo);

			if (value != null)
			{
				value.Controls.Add (this.mCombo);

				this.mCombo.DataGrid = value;
			}
		}

		/// <summary>
		/// Finishes edit.
		/// </summary>
		protected override void UpdateUI(CurrencyManager source, int rowNum, string instantText)
		{
			if (instantText != null && instantText.Length > 0)
			{
				this.mCombo.Text = instantText;
			}
			else
			{
				this.mCombo.SelectedValue = GetColumnValueAtRow(source, rowNum);
			}
		}

		/// <summary>
		/// Safely ends edit.
		/// </summary>
		private void EndEdit()
		{
			this.mCombo.IsInEditOrNavigateMode = true;
			this.Invalidate();
		}

		/// <summary>
		/// Returns text for a value.
		/// </summary>
		protected override string GetText(object value)
		{
			if (value == null || value is DBNull) 
			{
				return this.NullText;
			}
			
			try 
			{
				if (value != null) 
				{
					if (this.mBindingList == null || this.mBindingList.Count < 1)
					{
						return (value.ToString());
					}
					else
					{
						// The binding list must also be an ITypedList; otherwise the cast gives
						// null, the lookup throws and "####" is shown.
						PropertyDescriptorCollection properties = (this.mBindingList as ITypedList).GetItemProperties (null);
						// Looks up the row whose ValueMember equals the cell value and shows its
						// DisplayMember; a value with no match shows an empty string.
						int found = this.mBindingList.Find (properties[this.mCombo.ValueMember], value);
						if (found >= 0)
						{
							return properties[this.mCombo.DisplayMember].GetValue (this.mBindingList[found]).ToString ();
						}
					}
				}

				return "";
			} 
			catch 
			{
				return ("####");
			}
		}

		/// <summary>
		/// Hides combo box.
		/// </summary>
		private void HideComboBox()
		{
			// Focus is handed back to the grid before hiding, so keyboard input is not left on a
			// hidden control.
			if (this.mCombo.Focused)
				this.DataGridTableStyle.DataGrid.Focus();
			this.mCombo.Visible = false;
		}

		/// <summary>
		/// Rolls back to old value.
		/// </summary>
		private void RollBack()
		{
			this.mCombo.SelectedItem = oldItem;
		}

		/// <summary>
		/// Returns the combo.
		/// </summary>
		public DataGridComboBox ComboBox
		{
			get
			{
				return this.mCombo;
			}
		}
	}
}
