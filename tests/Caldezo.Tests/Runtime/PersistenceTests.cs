/*
 * Checks that the runtime's store survives between runs. One test builds an object in a separate
 * application domain, unloads that domain without shutting anything down, and reopens the file in
 * this domain. Another test feeds a text file to the opener, and a third checks rollback and
 * commit on the master context. xUnit makes a new instance for each test, so each test gets a
 * fresh temporary directory from the constructor and loses it in Dispose.
 */
using System;
using System.IO;
using Caldezo.Data;
using Caldezo.Integrator;
using Caldezo.Management;
using Caldezo.Runtime;
using Caldezo.Specialized;
using Caldezo.Tests.Integrator;
using Xunit;

// The runtime's Environment.Current is one for the process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Caldezo.Tests.Runtime
{
	public class PersistenceTests : System.IDisposable
	{
		string m_Dir = Path.Combine(Path.GetTempPath(), "runtime-" + Guid.NewGuid().ToString("N"));

		public PersistenceTests() { Directory.CreateDirectory(m_Dir); }
		public void Dispose() { Directory.Delete(m_Dir, true); }

		/// <summary>
		/// The first run, in an application domain of its own that ends without closing anything, as the console does.
		/// </summary>
		public class FirstRun : MarshalByRefObject
		{
			/// <summary>
			/// Returns the new object's handle as an int so it can cross the domain boundary; the
			/// caller rebuilds an ObjectHandle from that number.
			/// </summary>
			public int Make(string file)
			{
				// The new domain needs its own runtime environment before any context can be made
				// in it.
				Caldezo.Runtime.Environment.ConstructInstance();
				SimpleContextFactory factory = new SimpleContextFactory(new TestApplication(file, "", false), file, null, 4, true, null, false);
				IWorkspace workspace = factory.InitContext(file, "first run");
				ObjectHandle handle = workspace.NextSequence();
				using (IComposite composite = workspace.CreateConnector(handle, Concepts.GenericComponentTypeId))
				{
					GenericComponent component = (GenericComponent)composite.Component;
					// The name is written twice so that the reopening test, which expects "final",
					// shows that the later write is the one kept.
					component.SetAttributeComponent(Concepts.NameAttribute, "draft");
					component.SetAttributeComponent(Concepts.NameAttribute, "final");
					using (NativeWarden children = (NativeWarden)component.GetChildComponents())
					{
						children.Newobj(new ObjectHandle(7), KernelObjectKindId.Stream);
						// Writes the owner handle at the child stream's current end; the reopening
						// test expects the stream's length to be 4 afterwards.
						children.Update(new ObjectHandle(7), children.Length(new ObjectHandle(7)), handle);
					}
				}
				return handle.ToInt32();
			}
		}

		[Fact]
		public void WhatARunMadeIsThereWhenTheNextOpensTheFile()
		{
			string file = Path.Combine(m_Dir, "kept.db");
			AppDomain first = AppDomain.CreateDomain("first run", null, AppDomain.CurrentDomain.SetupInformation);
			ObjectHandle handle = new ObjectHandle(((FirstRun)first.CreateInstanceAndUnwrap(typeof(FirstRun).Assembly.FullName, typeof(FirstRun).FullName)).Make(file));
			// Unloading ends the first run with nothing closed, so whatever the reopen finds was
			// stored without a shutdown.
			AppDomain.Unload(first);

			Caldezo.Runtime.Environment.ConstructInstance();
			SimpleContextFactory factory = new SimpleContextFactory(new TestApplication(file, "", false), file, null, 4, true, null, false);
			// Opens the existing file rather than making a new one; its name must be the one
			// InitContext gave it in the first run.
			IWorkspace workspace = factory.LoadContext(file, true);
			Assert.Equal("first run", workspace.Name);
			using (IComposite composite = workspace.AttachConnector(handle))
			{
				GenericComponent component = Assert.IsType<GenericComponent>(composite.Component);
				Assert.Equal("final", component.GetAttributeComponent(Concepts.NameAttribute));
				using (NativeWarden children = (NativeWarden)component.GetChildComponents())
					Assert.Equal(4L, children.Length(new ObjectHandle(7)));
			}
		}

		[Fact]
		public void AFileThatIsNoDatabaseFailsWithTheFileVersionResult()
		{
			string file = Path.Combine(m_Dir, "notes.txt");
			File.WriteAllText(file, "not a database");
			// Text that is not a database must be refused at open, with the result handle
			// reporting a file version failure.
			NativeException e = Assert.Throws<NativeException>(() => TestApplication.Open(file));
			Assert.Equal(ErrorResults.FileVersion, e.ResultHandle);
		}

		[Fact]
		public void RollbackForgetsWhatTheTransactionMadeAndCommitKeepsIt()
		{
			TestApplication app = TestApplication.Open(Path.Combine(m_Dir, "tx.db"));
			DomainContext context = app.MasterContext;
			context.BeginTransaction(false);
			using (TableView messages = Caldezo.Management.Utilites.GetView(context, "Messages"))
				messages.AddNew()["Name"] = "Gone";
			context.RollbackTransaction();
			context.BeginTransaction(false);
			using (TableView messages = Caldezo.Management.Utilites.GetView(context, "Messages"))
			{
				// The rolled-back row must not be seen by the next transaction.
				Assert.Empty(messages);
				messages.AddNew()["Name"] = "Kept";
			}
			context.CommitTransaction();
			// A rollback after the commit must leave the committed row in place.
			context.RollbackTransaction(true);
			using (TableView messages = Caldezo.Management.Utilites.GetView(context, "Messages"))
				Assert.Equal("Kept", messages[0]["Name"]);
			app.Shutdown();
		}
	}
}
