/*
 * Holds a domain context and a semiotics object for vocabulary data work. AddNewWord resolves the
 * given prefix and ending transform names to handles through
 * Caldezo.Management.Utilites.ResolveHandle, matching them against "ZlTransforms" by "Name".
 */
using Caldezo;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Vocabulary;
using Caldezo.Runtime;
namespace Caldezo.Vocabulary.Library
{
	/// <summary>
	/// Summary description for WorkOfData.
	/// </summary>
	public class WorkOfData
	{
		/// <summary>
		/// Context handed to each ResolveHandle lookup in AddNewWord.
		/// </summary>
		private DomainContext		DC;
		private ISemiotics			m_WMaster;

		public WorkOfData(DomainContext dc, ISemiotics WMaster)
		{
			DC = dc;
            m_WMaster = WMaster;
		}

        public void AddNewWord(string WordBase, string PrefixTransName, string EndingTransName)
        {
            ObjectHandle		WordHandle = ObjectHandle.Null;
            ObjectHandle        WordFormHandle = ObjectHandle.Null;
            ObjectHandle		PrefixTransHandle = Caldezo.Management.Utilites.ResolveHandle(DC, "ZlTransforms", "Name", PrefixTransName);
            ObjectHandle		EndingTransHandle = Caldezo.Management.Utilites.ResolveHandle(DC, "ZlTransforms", "Name", EndingTransName);
        }
	}
}
