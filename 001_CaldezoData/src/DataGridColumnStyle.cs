using System;
using System.Drawing;
using System.Windows.Forms;

namespace Caldezo.Data
{
	/// <summary>
	/// Adds functionality to a column style.
	/// </summary>
	public abstract class DataGridColumnStyle : System.Windows.Forms.DataGridColumnStyle
	{
		/// <summary>
		/// The background color.
		/// </summary>
		protected Color mBackColor;
		/// <summary>
		/// The background alternating color.
		/// </summary>
		protected Color mAlternatingBackColor;

		/// <summary>
		/// Returns text for a value.
		/// </summary>
		/// <param name="value">Cell value.</param>
		/// <returns>Returns text.</returns>
		protected abstract string GetText(object value);

		/// <summary>
		/// The background color.
		/// </summary>
		public Color BackColor
		{
			get
			{
				return mBackColor;
			}
			set
			{
				mBackColor = value;
			}
		}

		/// <summary>
		/// The background alternating color.
		/// </summary>
		public Color AlternatingBackColor
		{
			get
			{
				return mAlternatingBackColor;
			}
			set
			{
				mAlternatingBackColor = value;
			}
		}

		/// <summary>
		/// Paints a grid cell.
		/// </summary>
		/// <param name="bounds">Cell bounds.</param>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			this.Paint(g, bounds, source, rowNum, false);
		}

		/// <summary>
		/// Paints a grid cell.
		/// </summary>
		/// <param name="bounds">Cell bounds.</param>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			// foreground and back brushes

			System.Drawing.Brush backBrush = new SolidBrush(this.DataGridTableStyle.DataGrid.BackColor);
			System.Drawing.Brush foreBrush = new SolidBrush(this.DataGridTableStyle.DataGrid.ForeColor);

			// Paint the text.

			PaintText(g, bounds, GetText(GetColumnValueAtRow(source, rowNum)), rowNum, backBrush, foreBrush, alignToRight, this.DataGridTableStyle.DataGrid.IsSelected(rowNum));

			backBrush.Dispose();
			foreBrush.Dispose();
		}

		/// <summary>
		/// Paints a grid cell.
		/// </summary>
		/// <param name="bounds">Cell bounds.</param>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			bool selectedRow = false;

			// IsSelected can throw here, for example for a row index the grid does not hold; any
			// failure is treated as an unselected row so painting still goes on.
			try { selectedRow = this.DataGridTableStyle.DataGrid.IsSelected(rowNum); } catch {}

			// Paint the text.

			PaintText(g, bounds, GetText(GetColumnValueAtRow(source, rowNum)), rowNum, backBrush, foreBrush, alignToRight, selectedRow);
		}

		/// <summary>
		/// Calculate and return the preferred height for a cell from the number of text lines.
		/// </summary>
		/// <param name="value">Cell value.</param>
		/// <returns>Returns preferred hieght.</returns>
		protected override int GetPreferredHeight(System.Drawing.Graphics g, object value)
		{
			int endLine = -1;
			int lines = 0;

			string txt = this.GetText (value);

			// Count lines.

			do
			{
				// Counts separators, not characters: "a\r\nb\r\nc" finds two newlines and gives
				// three lines; an empty string still counts as one line.
				endLine = txt.IndexOf (Environment.NewLine, endLine + 1);
				lines ++;

			} while (endLine != -1);

			// With a font height of 13 and the default yMargin of 1, three lines ask for 40
			// pixels.
			return (this.FontHeight * lines + this.yMargin);
		}

		/// <summary>
		/// Calculate and return the cell preferred with.
		/// </summary>
		/// <param name="value">Cell value.</param>
		/// <returns>Returns preferred with.</returns>
		protected override Size GetPreferredSize(System.Drawing.Graphics g, object value) 
		{
			// Get size GDI+ thinks it is, then modify it to suit our needs.

			Size s = Size.Ceiling (g.MeasureString (GetText (value), this.DataGridTableStyle.DataGrid.Font));

			// Margins on both sides plus one pixel when solid grid lines are drawn; with a
			// measured width of 50 and the defaults, 50 + 2 + 1 = 53.
			s.Width += (this.xMargin * 2) + this.DataGridTableGridLineWidth;
			s.Height += this.yMargin;

			return s;
		}

		/// <summary>
		/// Paints a cell using specific settings.
		/// </summary>
		protected virtual void PaintText(Graphics g, Rectangle textBounds, string text, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight, bool selectedRow)
		{
			if (!selectedRow) 
			{
				// Even rows take BackColor and odd rows AlternatingBackColor, so row 0 uses
				// BackColor; selected rows keep the brush passed in.
				if ((rowNum & 1) == 0) 
				{
					backBrush = new SolidBrush(this.mBackColor);
				} 
				else 
				{
					backBrush = new SolidBrush(this.mAlternatingBackColor);
				}
			}

			Rectangle r = textBounds;

			StringFormat format = new StringFormat ();

			if (alignToRight)
				format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

			if (this.Alignment == HorizontalAlignment.Left)
				format.Alignment = StringAlignment.Near;
			else if (this.Alignment == HorizontalAlignment.Right)
				format.Alignment = StringAlignment.Far;
			else
				format.Alignment = StringAlignment.Center;

			// NoWrap keeps each line on one row, which matches GetPreferredHeight counting only
			// explicit newlines.
			format.FormatFlags |= StringFormatFlags.NoWrap;

			// Paint the back rect.

			g.FillRectangle (backBrush, r);

			// The row's brush made above is released here; a brush passed in stays the caller's.
			if (!selectedRow)
				backBrush.Dispose();

			// Paint text.

			r.Offset (0, this.yMargin);
			// The text is shifted down by yMargin and the height shrunk by the same amount, so the
			// bottom edge stays where it was.
			r.Height -= this.yMargin;

			g.DrawString (text, this.DataGridTableStyle.DataGrid.Font, foreBrush, r, format);

			format.Dispose();
		}

		/// <summary>
		/// The width of the grid line to draw.
		/// </summary>
		protected int DataGridTableGridLineWidth
		{
			get
			{
				// Only solid grid lines take up a pixel; with any other style the width is 0.
				return (this.DataGridTableStyle.GridLineStyle == DataGridLineStyle.Solid ? 1 : 0);
			}
		}

		/// <summary>
		/// Margins.
		/// </summary>
		protected int xMargin = 1, yMargin = 1;
	}
}
