namespace Caldezo
{
	/// <summary>
	/// None is the first member, so it is the value 0 and the default.
	/// </summary>
	public enum SerializeDirection
	{
		None, Init, Load, Save, Kill
	}
}
