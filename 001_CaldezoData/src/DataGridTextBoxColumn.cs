using System;
using System.Drawing;
using System.Windows.Forms;

namespace Caldezo.Data
{
	/// <summary>
	/// Text box column.
	/// </summary>
	public class DataGridTextBoxColumn : DataGridColumnStyle
	{		
		/// <summary>
		/// The text box.
		/// </summary>
		private TextBox mTextBox;
		
		/// <summary>
		/// Old value.
		/// </summary>
		private object oldValue = null;

		/// <summary>
		/// Is it active?
		/// </summary>
		private bool inEdit = false;

		/// <summary>
		/// C'tor.
		/// </summary>
		public DataGridTextBoxColumn() 
		{
			/* Adjust y margin */
			yMargin = 0;

			mTextBox = new TextBox();
			mTextBox.Visible = false;
			mTextBox.BorderStyle = BorderStyle.FixedSingle;
		}
		
		/// <summary>
		/// Aborts edit.
		/// </summary>
		protected override void Abort(int rowNum)
		{
			RollBack();
			HideTextBox();
			EndEdit();
		}

		/// <summary>
		/// Commits edit.
		/// </summary>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			HideTextBox();

			if (!inEdit) 
			{
				return true;
			}

			try 
			{
				object val;
				
				// An empty box is stored as DBNull, as is text equal to NullText.
				if (this.mTextBox.Text.Length < 1) 
				{
					val = Convert.DBNull;
				}
				else
				{
					val = this.mTextBox.Text;
					if (val == null || this.NullText.Equals(val)) val = Convert.DBNull;				
				}

				// The text is compared with the text of the value read in Edit, so a non-string value
				// such as the number 5 is not written back as the string "5" when unchanged.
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
		/// Hide control.
		/// </summary>
		protected override void ConcedeFocus()
		{
			this.mTextBox.Visible = false;
		}

		/// <summary>
		/// Starts edit.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if ((rowNum & 1) == 0) 
			{
				this.mTextBox.BackColor = this.mBackColor;
			} 
			else 
			{
				this.mTextBox.BackColor = this.mAlternatingBackColor;
			}
			
			this.mTextBox.Text = "";
			Rectangle origin = bounds;
			// The cell's value stays the baseline, so text typed to start the edit is written.
			oldValue = GetColumnValueAtRow(source, rowNum);
			
			try 
			{
				this.mTextBox.Text = instantText == null ? GetText(oldValue) : instantText;
			}
			catch 
			{
			}
			
			if (readOnly || this.ReadOnly)
			{
				// Read-only cells keep the row colour and lose the border; editable cells switch
				// to the window colour.
				this.mTextBox.BorderStyle = BorderStyle.None;
				this.mTextBox.ReadOnly = true;
			}
			else
			{
				this.mTextBox.BackColor = SystemColors.Window;
				this.mTextBox.BorderStyle = BorderStyle.FixedSingle;
				this.mTextBox.ReadOnly = false;
			}

			// Unlike the other columns, the box is still shown for read-only cells, so their text
			// can be selected and copied.
			if (cellIsVisible) 
			{
				bounds.Offset (this.xMargin, this.yMargin);
				bounds.Width -= this.xMargin * 2;
				bounds.Height -= this.yMargin;
				
				mTextBox.Bounds = bounds;
				mTextBox.Visible = true;
			} 
			else 
			{
				mTextBox.Bounds = origin;
				mTextBox.Visible = false;
			}
			
			mTextBox.RightToLeft = this.DataGridTableStyle.DataGrid.RightToLeft;
			
			mTextBox.Focus();
			
			if (this.mTextBox.Visible)
				this.DataGridTableStyle.DataGrid.Invalidate(origin);
			
			inEdit = true;
		}
		
		/// <summary>
		/// Returns minimum height.
		/// </summary>
		protected override int GetMinimumHeight()
		{
			return (mTextBox.PreferredHeight + yMargin);
		}
		
		/// <summary>
		/// Sets up column.
		/// </summary>
		protected override void SetDataGridInColumn(System.Windows.Forms.DataGrid value)
		{
			base.SetDataGridInColumn(value);
			
			if (this.mTextBox.Parent != null && this.mTextBox.Parent != value)
				this.mTextBox.Parent.Controls.Remove (this.mTextBox);
			
			if (value != null)
			{
				value.Controls.Add (this.mTextBox);
			}
		}
		
		/// <summary>
		/// Sets up UI.
		/// </summary>
		protected override void UpdateUI(CurrencyManager source, int rowNum, string instantText)
		{
			if (instantText == null) 
			{
				this.mTextBox.Text = GetText(GetColumnValueAtRow(source, rowNum));
			} 
			else 
			{
				this.mTextBox.Text = instantText;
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
		/// Returns value's text.
		/// </summary>
		/// <param name="value">Cell value.</param>
		/// <returns>Returns text.</returns>
		protected override string GetText(object value)
		{
			if (value == null || value is DBNull) 
			{
				return NullText;
			}
			
			try 
			{
				return Convert.ToString(value);
			} 
			catch 
			{ 
				return ("####");
			}
		}

		/// <summary>
		/// Hides text box.
		/// </summary>
		private void HideTextBox()
		{
			if (this.mTextBox.Focused)
				this.DataGridTableStyle.DataGrid.Focus();
			this.mTextBox.Visible = false;
		}

		/// <summary>
		/// Rollback to old value.
		/// </summary>
		private void RollBack()
		{
			try 
			{
				// A null original value throws here and leaves the current text in place.
				this.mTextBox.Text = oldValue.ToString();
			} 
			catch 
			{
			}
		}

		/// <summary>
		/// Returns text box.
		/// </summary>
		public TextBox TextBox
		{
			get
			{
				return this.mTextBox;
			}
		}
	}
}
