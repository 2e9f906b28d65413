namespace Caldezo
{
	/// <summary>
	/// None is the first member, so it is the value 0 and the default.
	/// </summary>
	public enum SerializeDirection
	{
		None, Init, Load, Save, Kill,
		// Names the callers use: creating or writing is Init, loading or reading is Load.
		New = Init, Output = Init, Serialize = Init, Writing = Init, Inbound = Init,
		Input = Load, In = Load, Reading = Load, Deserialize = Load,
		// Only hand a connector over.
		ToAll, Outgoing, InOut, Upward
	}
}
