/*
 * Sector container whose kernel object carries a sequence counter for plasma handles. Reading
 * CurrSequence changes nothing, while setting it or calling NextSequence marks the ground as
 * changed.
 */
using Caldezo.Diagnostics;
using VNPI;

namespace Caldezo.Runtime
{
	public class NativeSector : NativeWarden {
		internal NativeSector(IReference reference, bool exclusive, ObjectHandle objectPlasma, ObjectHandle parentGround)
			: base(reference, exclusive, objectPlasma, parentGround) {
		}

		/// <summary>
		/// The last plasma handle handed out; set when a database is imported.
		/// </summary>
		public ObjectHandle CurrSequence {
			get => new ObjectHandle(KernelObject.Sequence);
			set {
				KernelObject sector = KernelObject;
				sector.Sequence = value.ToInt32();
				sector.m_Ground.Changed = true;
			}
		}

		public ObjectHandle NextSequence() {
			KernelObject sector = KernelObject;
			sector.m_Ground.Changed = true;
			// Increments before returning: with Sequence at 7 the call stores 8 and returns a
			// handle for 8.
			return new ObjectHandle(++sector.Sequence);
		}

	}

}
