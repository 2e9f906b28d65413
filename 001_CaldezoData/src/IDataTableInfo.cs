namespace Caldezo.Data {
	/// <summary>
	/// Represents a table entity.
	/// </summary>
	public interface IDataTableInfo {
		/// <summary>
		/// Gets the display name of the entity.
		/// </summary>
		string DisplayName {
			get;
		}
		/// <summary>
		/// Gets the display field name of the entity.
		/// </summary>
		string DisplayFieldName {
			get;
		}
		/// <summary>
		/// Gets a value that determines whether the entity is displayed.
		/// </summary>
		bool Browsable {
			get;
		}
	}
}
