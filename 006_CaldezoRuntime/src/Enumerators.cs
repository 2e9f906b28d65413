/*
 * Builds dictionary enumerators that join several containers: outer joins use the union iterator
 * table, inner joins the inner iterator table.
 */
using System.Collections;
using VNPI;
namespace Caldezo.Runtime {
	public partial class Enumerators {
		Enumerators() {
		}
		public static unsafe IDictionaryEnumerator CreateOuterJoinEnumerator(IContainer[] containers) {
			return CreateMultiJoinEnumerator(VNPI.VFUnionIterator.ItblPtr, containers);
		}
		public static unsafe IDictionaryEnumerator CreateInnerJoinEnumerator(IContainer[] containers) {
			return CreateMultiJoinEnumerator(VNPI.VFInnerIterator.ItblPtr, containers);
		}
	}
}
