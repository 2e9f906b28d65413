namespace Caldezo
{
	/// <summary>
	/// The styles the shell asks with: the Brief and Short values of Caldezo.Windows.Forms.MessageBoxStyle,
	/// the plain button sets, and flags for the default button and the icon, which sit above the low byte.
	/// </summary>
	public enum MessageBoxStyle
	{
		BriefDismiss            = 0x01,
		BriefOK                 = 0x02,

		ShortAbortRetryIgnore   = 0x21,
		ShortOK                 = 0x22,
		ShortOKCancel           = 0x23,
		ShortRetryCancel        = 0x24,
		ShortYesNo              = 0x25,
		ShortYesNoCancel        = 0x26,

		OK                      = ShortOK,
		YesNo                   = ShortYesNo,
		YesNoCancel             = ShortYesNoCancel,

		DefaultIsSecond         = 0x0100,
		Exclamation             = 0x1000,
		Error                   = 0x2000,
	}
}
