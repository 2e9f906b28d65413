/*
 * Keeps an ordered list of FieldInfo entries for a file and searches it by attribute name or by
 * CSV column name; FileInfo pairs that list with the file's name and text. The searches scan from
 * the start and stop at the first exact, case-sensitive match.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;

namespace Caldezo.Vocabulary.Desktop
{
	public class FieldsInfo 
	{
		ArrayList m_FieldsInfo;

		public FieldsInfo()
		{
			m_FieldsInfo = new ArrayList();
		}
		public FieldInfo Add(FieldInfo vi)
		{
			m_FieldsInfo.Add(vi);
			// Returns the entry just appended, which is the same object that was passed in.
			return (FieldInfo)m_FieldsInfo[m_FieldsInfo.Count-1];
		}
		public FieldInfo this[int index]
		{
			get
			{
				return (FieldInfo)m_FieldsInfo[index];
			}
			set
			{
				m_FieldsInfo[index] = value;
			}
		}
		public int Count
		{
			get
			{
				return m_FieldsInfo.Count;
			}
		}
		public int FindIndex(string val,FindFieldContains ffc)
		{
			// Returns -1 when no entry matches, and FindFieldInfo turns that into null.
			int Reval = -1;
			string VarVal = "";
			for(int i=0;i<m_FieldsInfo.Count;i++)
			{
				FieldInfo fi=(FieldInfo)m_FieldsInfo[i];
				if(ffc == FindFieldContains.AttributeName)
					VarVal = fi.AttributeName;
				else
					if(ffc == FindFieldContains.FieldNameInCSV)
					VarVal = fi.FieldNameInCSV;
				if(VarVal == val)
				{
					Reval = i;
					break;
				}
			}
			return Reval;
		}
		public FieldInfo FindFieldInfo(string val,FindFieldContains ffc)
		{
			FieldInfo Reval = null;
			int Ind = FindIndex(val,ffc);
			if(Ind >= 0)
				Reval = (FieldInfo)m_FieldsInfo[Ind];
			return Reval;
		}
		public bool Contains(FieldInfo vi)
		{
			// ArrayList.Contains uses Equals, and FieldInfo does not override it, so this matches
			// only the same instance.
			return m_FieldsInfo.Contains(vi);
		}

		public bool Contains(string val,FindFieldContains ffc)
		{
			bool Reval = false;
			string VarVal = "";
			for(int i=0;i<m_FieldsInfo.Count;i++)
			{
				FieldInfo fi=(FieldInfo)m_FieldsInfo[i];
				if(ffc == FindFieldContains.AttributeName)
					VarVal = fi.AttributeName;
				else
					if(ffc == FindFieldContains.FieldNameInCSV)
					VarVal = fi.FieldNameInCSV;
				if(VarVal == val)
				{
					Reval = true;
					break;
				}
			}
			return Reval;
		}

		// Return Attribute name
		public string GetAttributeName(string FieldNameInCSV)
		{
			// Returns an empty string when no column matches, which cannot be told apart from an
			// entry whose attribute name is empty.
			string Reval = "";
			for(int i=0;i<m_FieldsInfo.Count;i++)
			{
				FieldInfo fi=(FieldInfo)m_FieldsInfo[i];
				if(fi.FieldNameInCSV == FieldNameInCSV)
				{
					Reval = fi.AttributeName;
					break;
				}
			}

			return Reval;
		}
	}

	public class FileInfo
	{
		public string FileName;
		public string FileText;
		public FieldsInfo FieldsInfo;

		/// <summary>
		/// The fields start as empty strings and an empty FieldsInfo, so none of them is null after
		/// construction; LoadFile fills in FileName and FileText.
		/// </summary>
		public FileInfo()
		{
			FileName = "";
			FileText = "";
			FieldsInfo = new FieldsInfo();
		}
	}
}
