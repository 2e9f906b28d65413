using Caldezo.Diagnostics;
using VNPI;

namespace Caldezo.Runtime
{
	/// <summary>
	/// Sector view of a warden; the sequence counters used by the domain are read through this
	/// type.
	/// </summary>
	public class NativeSector : NativeWarden {
		internal NativeSector(IReference reference, bool exclusive, ObjectHandle objectPlasma, ObjectHandle parentGround)
			: base(reference, exclusive, objectPlasma, parentGround) {
		}

	}

}
