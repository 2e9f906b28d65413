/*
 * Three plain enumerations of named choices, valued from zero in declared order.
 */
namespace Caldezo.Vocabulary.Desktop
{
	public enum FlexiaMode
	{
		None,
		Ending,
		Prefix 
	}

	public enum FindFieldContains
	{
		FieldNameInCSV,
		AttributeName
	}

	public enum WayOfDataRecording
	{
		Standard,
		Indexing,
		Vector,
		Text
	}

}
