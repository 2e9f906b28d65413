using System;
using System.IO;
using System.Threading;
using Caldezo.DesktopEngine;
using Caldezo.Integrator;
using Caldezo.Windows.Forms;
using Xunit;
using WinApplication = Caldezo.Windows.Forms.Application;

namespace Caldezo.Tests.Desktop
{
	/// <summary>
	/// The desktop's windows share the static application and the runtime's current environment:
	/// their tests run alone, one after another.
	/// </summary>
	[CollectionDefinition("Desktop", DisableParallelization = true)]
	public class DesktopCollection
	{
	}

	/// <summary>
	/// Starts the shell the way Application.Run does, in the test's directory (where Caldezo.dll
	/// lies, so the master database and Import/ are there), without the message loop.
	/// </summary>
	internal static class Shell
	{
		public static string Directory
		{
			get { return Path.GetDirectoryName(typeof(Caldezo.DesktopEngine.Application).Assembly.Location); }
		}

		/// <summary>
		/// Removes the master database and its export, and puts the shipped Import file back.
		/// Mono's file dialogs fall back to the user's Desktop folder when the folder they last
		/// showed is gone, and stop on a message box when the Desktop is missing too: it is made.
		/// </summary>
		public static void Clean()
		{
			System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop, System.Environment.SpecialFolderOption.DoNotVerify));
			foreach (string name in new[] { "Caldezo.Database.Master.bin", "Caldezo.Database.Master.log" })
				File.Delete(Path.Combine(Directory, name));
			if (System.IO.Directory.Exists(Path.Combine(Directory, "Export")))
				System.IO.Directory.Delete(Path.Combine(Directory, "Export"), true);
			System.IO.Directory.CreateDirectory(Path.Combine(Directory, "Import"));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Desktop", "Caldezo.Desktop.xvnn"), Path.Combine(Directory, "Import", "Caldezo.Desktop.xvnn"), true);
		}

		/// <summary>
		/// Runs one session of the desktop, as one process would, on a thread of its own: the
		/// shell's exit ends the message loops of its thread.
		/// </summary>
		public static void Session(Action session)
		{
			Exception failure = null;
			Thread thread = new Thread(() =>
			{
				try { session(); }
				catch (Exception ex) { failure = ex; }
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (failure != null)
				throw new Exception(failure.Message, failure);
		}

		public static Caldezo.DesktopEngine.Application Start()
		{
			new ForegroundListener(typeof(Caldezo.DesktopEngine.Application), typeof(DomainContext), typeof(PrimaryWindowForm));
			// A process registers the Elex kernel kinds once, from ElexAppUiService's static
			// constructor; each session here has a new environment, so it registers them again.
			Caldezo.Runtime.NativeMother mother = (Caldezo.Runtime.NativeMother)Caldezo.Runtime.Environment.Current.CurrentObjectMother;
			if (mother.GetTypeOfKernelClass(Caldezo.Runtime.Extension.KernelObjectKindId.ExpertNeuron) != typeof(Caldezo.Runtime.ExpertNeuron))
				Caldezo.Runtime.Extension.KernelObjectKindId.Register();
			// Elex's application wrapper is made once a process, for its one application: a
			// wrapper left by an earlier session goes, and the next use makes it for this one.
			Caldezo.Expert.ElexApplication.Instance.Dispose();
			Caldezo.DesktopEngine.Application application = (Caldezo.DesktopEngine.Application)WinApplication.Instance;
			Assert.True(application.Show());
			return application;
		}

		/// <summary>
		/// A first start on a new master database, the import kept unsaved.
		/// </summary>
		public static PrimaryWindowForm StartNew()
		{
			using (DialogAnswers answers = new DialogAnswers(DialogAnswers.Click("No")))
			{
				Start();
				Assert.Empty(answers.Unexpected);
			}
			return Window;
		}

		/// <summary>
		/// Closes the window as its close box does, not saving the master database.
		/// </summary>
		public static void Close()
		{
			using (new DialogAnswers(DialogAnswers.Click("No")))
				((System.Windows.Forms.Form)Window).Close();
		}

		public static string TempDirectory()
		{
			string dir = Path.Combine(Path.GetTempPath(), "caldezo-desktop-" + Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(dir);
			return dir;
		}

		public static PrimaryWindowForm Window
		{
			get { return (PrimaryWindowForm)WinApplication.Instance.PrimaryWindow; }
		}
	}
}
