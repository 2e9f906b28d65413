/*
 * Declares how a workspace is created or loaded from a path, and how a DomainContext's data is
 * moved to and from its database.
 */
namespace Caldezo.Integrator
{
    public interface IContextFactory
    {
        string DatabaseFileName { get; }
        IWorkspace InitContext(string pathName, string domainName);
        IWorkspace LoadContext(string pathName, bool readOnly);
        void ExportDatabase(DomainContext c);
        void ImportDatabase(DomainContext c, bool isNew);
        void SaveActivity(DomainContext c);
    }
}
