using System;
using System.IO;

using Caldezo.Management;
using Caldezo.Integrator;
using Caldezo.Runtime;

namespace Caldezo.Expert.Console
{
  public class Application : Caldezo.Integrator.Application
  {
    #region Static Members

    protected static Application m_Instance = null;
    public static Application Instance
    {
      get { return m_Instance; }
      set { m_Instance = value; }
    }

    #endregion

    public string DatabaseFileName;

		/// <summary>
		/// Inherits the base framework's setup; DatabaseFileName and Instance must be set before
		/// Initialize, as Main does.
		/// </summary>
		public Application()
      : base()
		{
    }

    public string ApplicationDirectory
    {
      get { return Path.GetDirectoryName(this.GetType().Assembly.Location); }
    }

		public override DomainContext CreateMasterContext(string domainName, bool creating)
		{
      return new DomainContext(this);
    }

		/// <summary>
		/// Database and trace log resolve against the current directory, while the template file
		/// resolves against the executable's directory, so running from another folder moves the
		/// database but not the template.
		/// </summary>
		protected override IContextFactory CreateContextFactory()
		{
      string current = System.Environment.CurrentDirectory;
      string appDir = this.ApplicationDirectory;

      string databaseFilePath = Path.Combine(current, this.DatabaseFileName);
      string traceFilePath = Path.Combine(current, "Caldezo.Expert.Console.log");
      string templateFilePath = Path.Combine(appDir, "Elex", "Import", "elexdb");

      return new SimpleContextFactory(this, databaseFilePath, traceFilePath, 4, true, templateFilePath, true);
    }

    /// <summary>
    /// Errors are printed to the console rather than rethrown.
    /// </summary>
    public override void ProcessException(Exception ex, string source)
    {
      System.Console.WriteLine(source);
      System.Console.WriteLine(ex.ToString());
    }
  }
}
