/*
 * Public entry that builds an object composite through NativeConnector.GetComposite; a reference
 * lacking INativeReferenceEx is passed on as null.
 */
using System;
using VNPI;

namespace Caldezo.Runtime.InternalServices {
	public sealed class NativeCompositeFactory {
		NativeCompositeFactory() {
		}

		public static IDisposable CreateObjectComposite(IReference reference, ObjectHandle objectPlasma, ObjectHandle parentGround) {
			return NativeConnector.GetComposite(reference as INativeReferenceEx, true, objectPlasma, parentGround);
		}
	}
}
