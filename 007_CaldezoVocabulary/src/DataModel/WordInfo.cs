/*
 * Plain data holders for a word: WordInfo keeps prefix and ending transform strings and a
 * WordFormInfoList that starts empty, while WordFormInfo carries a form's word text, statement,
 * specifier name and attributes.
 */
using System.Collections;

namespace Caldezo.Vocabulary.DataModel
{
	public class WordFormInfo
	{
		public string      Word;
		public string      Statement;
		public string      SpecifierName;
		public ArrayList   AttributesList;

		public WordFormInfo()
		{
			// Unlike WordInfo's list, AttributesList starts as null, so callers must check it
			// before use.
			AttributesList  = null;
			Word			=  "";
			Statement       =  "";
			SpecifierName	=  "";
		}
	}

	public class WordInfo
	{
		public string		PrefixTransform;
		public string		EndingTransform;
		public ArrayList	WordFormInfoList;

		public WordInfo()
		{
			PrefixTransform  = "";
			EndingTransform  = "";
			WordFormInfoList = new ArrayList();
		}
	}
}
