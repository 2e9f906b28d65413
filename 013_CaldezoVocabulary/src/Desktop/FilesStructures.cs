/*
 * Three plain data holders with public fields and no behaviour: TransformEnding pairs an
 * ObjectHandle with an ending string given to its constructor, SpecifierInfoForTransform gathers
 * names, an ordinal, base and flexia strings with FlexiaMode defaulting to Ending, and
 * StatementIndex starts with three empty Hashtables.
 */
using System.Collections;

using Caldezo;
using Caldezo.Data;
using Caldezo.Management;

namespace Caldezo.Vocabulary.Desktop
{
	public class TransformEnding
	{
		public Caldezo.ObjectHandle m_hTransformGr;
		public string m_EndWord = "";
		
		public TransformEnding( Caldezo.ObjectHandle hTransform, string EndWord )
		{
			m_hTransformGr = hTransform;
			m_EndWord = EndWord;
		}
	}
	
	public class SpecifierInfoForTransform
	{
		public string TransformName = "";
		public int Ordinal = 0;
		public string SpecifierName = "";
		public string WordBase = "";
		public string Flexia = "";
		public FlexiaMode FlexiaMode = FlexiaMode.Ending;
	}

	public class StatementIndex
	{
		public System.Collections.Hashtable htStatements = new Hashtable();
		public System.Collections.Hashtable htWordforms = new Hashtable();
		public System.Collections.Hashtable htWordindex = new Hashtable();
	}
}
