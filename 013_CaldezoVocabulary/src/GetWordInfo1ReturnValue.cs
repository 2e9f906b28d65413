/*
 * Holds a specifier handle and a statement handle that are returned together; the parameterless
 * constructor sets both to ObjectHandle.Null.
 */
using Caldezo;

namespace Caldezo.Vocabulary
{
	/// <summary>
	/// Summary description for GetWordInfo1ReturnValue.
	/// </summary>
	public class GetWordInfo1ReturnValue
	{
		public ObjectHandle SpecifierHandle;
		public ObjectHandle StatementHandle;
		public GetWordInfo1ReturnValue()
		{
			SpecifierHandle = ObjectHandle.Null;
			StatementHandle = ObjectHandle.Null;
		}
		public GetWordInfo1ReturnValue(ObjectHandle SpHandle,ObjectHandle StHandle)
		{
			SpecifierHandle = SpHandle;
			StatementHandle = StHandle;
		}

	}
}
