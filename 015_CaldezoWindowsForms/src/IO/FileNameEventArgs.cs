namespace Caldezo.Windows.Forms.IO
{
	/// <summary>
	/// Hands a chosen file name to the UI service of its file type.
	/// </summary>
	public class FileNameEventArgs : System.EventArgs
	{
		private string m_FileName;

		public FileNameEventArgs(string fileName)
		{
			m_FileName = fileName;
		}

		public string FileName
		{
			get { return m_FileName; }
		}
	}
}
