/*
 * Carries one specifier attribute's name, display name and description, each defaulting to empty.
 */
namespace Caldezo.Vocabulary.DataModel
{
	public class AttributeInfo
	{
		public string Name;
		public string DisplayName;
		public string Description;

		public AttributeInfo()
		{
			Name = "";
			DisplayName = "";
			Description = "";
		}
	}
}
