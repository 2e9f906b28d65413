using System;

namespace Caldezo.Desktop
{
	/// <summary>
	/// Starts the Caldezo desktop; "-tray" (or "/tray") starts it from the tray icon.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			bool tray = args.Length > 0 && args[0].Length > 1 && args[0].Substring(1) == "tray";
			Caldezo.DesktopEngine.Application.Run(tray,
				typeof(Caldezo.DesktopEngine.Application),
				typeof(Caldezo.Integrator.DomainContext),
				typeof(Caldezo.DesktopEngine.PrimaryWindowForm));
		}
	}
}
