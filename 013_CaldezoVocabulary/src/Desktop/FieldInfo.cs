/*
 * Describes one field of an imported CSV file: its column name in the file, the attribute and
 * source table it maps to, whether it is loaded, and how its data is recorded.
 */
namespace Caldezo.Vocabulary.Desktop
{
	public class FieldInfo
	{
		private string m_FieldNameInCSV;
		private string m_AttributeName;
		private string m_SourceTableName;
		private bool m_IsLoad;
		private WayOfDataRecording m_WayOfDataRecording;

		public FieldInfo(string FieldNameInCSV,string AttributeName,
			string SourceTableName,bool IsLoad,
			WayOfDataRecording WayOfDataRecording)
		{
			// The values are set only here and exposed through get-only properties, so an instance
			// never changes after construction.
			m_FieldNameInCSV = FieldNameInCSV;
			m_AttributeName = AttributeName;
			m_SourceTableName = SourceTableName;
			m_IsLoad = IsLoad;
			m_WayOfDataRecording = WayOfDataRecording;
		}

		public string FieldNameInCSV
		{
			get
			{
				return m_FieldNameInCSV;
			}
		}
		public string AttributeName
		{
			get
			{
				return m_AttributeName;
			}
		}
		public string SourceTableName
		{
			get
			{
				return m_SourceTableName;
			}
		}
		public bool IsLoad
		{
			get
			{
				return m_IsLoad;
			}
		}
		public WayOfDataRecording WayOfDataRecording
		{
			get
			{
				return m_WayOfDataRecording;
			}
		}
	}
}
