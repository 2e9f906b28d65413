using System.IO;
using Caldezo;
using Caldezo.Runtime;
using Xunit;

namespace Caldezo.Tests.Runtime
{
	public class StoreTests
	{
		class Factory : IDomainFactory
		{
			public object CreateContext(string domainName, bool creating) { return null; }
		}

		[Fact]
		public void ObjectsAndValuesComeBackFromTheFile()
		{
			string file = Path.GetTempFileName();
			File.Delete(file);
			Environment env = Environment.ConstructInstance();
			NativeWarden vendor = (NativeWarden)env.CurrentStreamVendor;
			NativeWarden ground = (NativeWarden)env.CreateGroundStream(vendor, vendor.Remote("", file, false), 4, 16);
			ObjectHandle root = ground.Create(8, 0);
			Assert.Equal(1, root.ToInt32());
			IWorkspace ws = env.CreateDomain("test", ground, root, new Factory(), true);
			ObjectHandle h;
			using (NativeSector sector = (NativeSector)ws.GetSector())
			{
				h = sector.NextSequence();
				using (IComposite scalar = sector.CreateConnector(h, ObjectHandle.Null))
					scalar.Component = "value";
				sector.Newobj(new ObjectHandle(100), KernelObjectKindId.Warden);
				using (NativeWarden node = (NativeWarden)sector.AttachConnector(new ObjectHandle(100)))
				{
					node.Newobj(new ObjectHandle(7), KernelObjectKindId.Stream);
					node.Update(new ObjectHandle(7), node.Length(new ObjectHandle(7)), h);
				}
			}
			ws.Savepoints.Flush();

			env = Environment.ConstructInstance();
			vendor = (NativeWarden)env.CurrentStreamVendor;
			IWorkspace again = env.ReviveDomain(env.ReviveGroundStream(vendor, vendor.Remote("", file, true), true), new ObjectHandle(1), new Factory());
			Assert.Equal("test", again.Name);
			using (IComposite scalar = again.AttachConnector(h))
				Assert.Equal("value", scalar.Component);
			using (NativeWarden node = (NativeWarden)again.AttachConnector(new ObjectHandle(100)))
				Assert.Equal(4L, node.Length(new ObjectHandle(7)));
			Assert.Equal(h, ((NativeSector)again.GetSector()).CurrSequence);
			File.Delete(file);
		}
	}
}
