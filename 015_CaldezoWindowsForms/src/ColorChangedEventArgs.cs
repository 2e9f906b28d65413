/*
 * Event data that carries a single System.Drawing.Color, read-only after construction.
 */
using System;

using Caldezo;

namespace Caldezo.Windows.Forms
{
	public class ColorChangedEventArgs : EventArgs
	{
		private System.Drawing.Color color;

		public ColorChangedEventArgs(System.Drawing.Color color)
		{
			this.color = color;
		}

		public System.Drawing.Color Color
		{
			get
			{
				return color;
			}
		}
	}
}
