/*
 * Top-level connector that is also a container; it supplies sequence handles, a sector container,
 * an activator, a formatter, savepoints and a name.
 */
using System;

namespace Caldezo
{
	public interface IWorkspace : IConnector, IContainer
	{
		ObjectHandle CurrSequence();
		ObjectHandle NextSequence();
		IContainer GetSector();

		IActivator Activator { 
			get; 
			set;
		}

		IFormatter Formatter { 
			get; 
		}

		ISavepoints Savepoints { 
			get; 
		}

		string Name {
			get;
		}
	}
}
