namespace Caldezo.Windows.Forms
{
	/// <summary>
	/// A combo box item that shows a text and carries a value.
	/// </summary>
	public class DropDownStringItem
	{
		private string m_Text;
		private object m_Value;

		public DropDownStringItem(string text, object value)
		{
			m_Text = text;
			m_Value = value;
		}

		public object Value
		{
			get { return m_Value; }
		}

		public override string ToString()
		{
			return m_Text;
		}
	}
}
