using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Caldezo.Data
{
	/// <summary>
	/// Date picker column.
	/// </summary>
	public class DataGridDatePickerColumn : DataGridColumnStyle
	{		
		/// <summary>
		/// The picker control.
		/// </summary>
		private DateTimePicker picker;
		
		/// <summary>
		/// Stores old value.
		/// </summary>
		private object oldValue = null;

		/// <summary>
		/// Is it 'active'?
		/// </summary>
		private bool inEdit = false;

		/// <summary>
		/// C'tor.
		/// </summary>
		public DataGridDatePickerColumn() 
		{
			picker = new DateTimePicker ();
			picker.Visible = false;
			picker.Format = DateTimePickerFormat.Short;
			// The check box lets the user clear the date; an unchecked picker is committed as
			// DBNull.
			picker.ShowCheckBox = true;
		}
		
		/// <summary>
		/// Aborts edit.
		/// </summary>
		protected override void Abort(int rowNum)
		{
			RollBack();
			HideDatePicker();
			EndEdit();
		}
		
		/// <summary>
		/// Commits edit.
		/// </summary>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			HideDatePicker();

			if (!inEdit) 
			{
				return true;
			}

			try 
			{
				object val;
				
				if (!picker.Checked)
				{
					val = Convert.DBNull;
				}
				else
				{
					// Only the date part is kept: 14:35 on a given day is stored as midnight of
					// that day.
					val = DateTrunc (this.picker.Value);
					if (val == null || this.NullText.Equals(val)) 
					{
						val = Convert.DBNull;
					}
				}

				// Compared, as both are shown, with the value read in Edit, so an unchanged date does
				// not write to the row and keeps its time of day.
				if (!GetText(val).Equals(GetText(oldValue))) 
				{
					SetColumnValueAtRow(dataSource, rowNum, val);
				}
			}
			catch
			{
				RollBack();
				return false;
			}

			EndEdit();
			
			return true;
		}
		
		/// <summary>
		/// Hides control.
		/// </summary>
		protected override void ConcedeFocus()
		{
			this.picker.Visible = false;
		}
		
		/// <summary>
		/// Starts edit.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if ((rowNum & 1) == 0) 
			{
				this.picker.BackColor = this.mBackColor;
			} 
			else 
			{
				this.picker.BackColor = this.mAlternatingBackColor;
			}
			
			Rectangle origin = bounds;

			oldValue = GetColumnValueAtRow(source, rowNum);

			try 
			{
				if (oldValue == null || oldValue is System.DBNull) 
				{
					// A null or DBNull cell unchecks the picker and leaves the previous date in
					// place.
					picker.Checked = false;
				}
				else
				{
					picker.Checked = true;
					picker.Value = DateTrunc (System.Convert.ToDateTime (oldValue));
				}
			}
			catch 
			{
			}
			
			try 
			{
				if (instantText != null) 
				{
					// Text typed to start the edit replaces the shown date if it parses as a date;
					// the cell's value stays the baseline for Commit. Unparsable text is ignored.
					picker.Value = DateTrunc (System.Convert.ToDateTime (instantText)); 
					picker.Checked = true;
				}
			}
			catch 
			{
			}
			
			
			
			if (cellIsVisible && !readOnly && !this.ReadOnly) 
			{
				bounds.Offset (xMargin, yMargin);
				bounds.Width -= xMargin * 2;
				bounds.Height -= yMargin;
				
				picker.Bounds = bounds;
				picker.Visible = true;
			}
			else
			{
				picker.Bounds = origin;
				picker.Visible = false;
			}
			
			picker.RightToLeft = this.DataGridTableStyle.DataGrid.RightToLeft;
			
			picker.Focus();
			
			if (this.picker.Visible)
				this.DataGridTableStyle.DataGrid.Invalidate(origin);

			inEdit = true;
		}
		
		/// <summary>
		/// Returns min height.
		/// </summary>
		protected override int GetMinimumHeight()
		{
			return (picker.PreferredHeight + yMargin);
		}
		
		/// <summary>
		/// Sets up column.
		/// </summary>
		protected override void SetDataGridInColumn(System.Windows.Forms.DataGrid value)
		{
			base.SetDataGridInColumn(value);
			
			if (this.picker.Parent != null && this.picker.Parent != value)
				this.picker.Parent.Controls.Remove (this.picker);
			
			if (value != null)
			{
				value.Controls.Add (this.picker);
			}
		}
		
		/// <summary>
		/// Updates UI accordingly.
		/// </summary>
		protected override void UpdateUI(CurrencyManager source, int rowNum, string instantText)
		{
			picker.Text = GetText(GetColumnValueAtRow(source, rowNum));
			
			if (instantText != null) 
			{
				picker.Text = instantText;
			}
		}

		/// <summary>
		/// Safely ends edit.
		/// </summary>
		private void EndEdit ()
		{
			this.inEdit = false;
			Invalidate();
		}

		/// <summary>
		/// Returns text for a value.
		/// </summary>
		protected override string GetText(object value)
		{
			if (value == null || value is DBNull) 
			{
				return NullText;
			}
			
			try 
			{
				return Convert.ToDateTime(value).ToShortDateString ();
			} 
			catch 
			{ 
				return ("####");
			}
		}

		/// <summary>
		/// Hides picker.
		/// </summary>
		private void HideDatePicker()
		{
			if (this.picker.Focused)
				this.DataGridTableStyle.DataGrid.Focus();
			this.picker.Visible = false;
		}
		
		/// <summary>
		/// Rolls back.
		/// </summary>
		private void RollBack()
		{
			try 
			{
				// A null or DBNull original value cannot be converted, so the picker keeps its
				// current date.
				picker.Value = DateTrunc (System.Convert.ToDateTime(oldValue));
			} 
			catch 
			{
			}
		}

		/// <summary>
		/// Truncate a date up to days.
		/// </summary>
		private static DateTime DateTrunc (DateTime value)
		{
			// Drops the time of day; the Kind of the input is not carried over.
			return new DateTime (value.Year, value.Month, value.Day);
		}
	}
}
