/*
 * An instance connector that also carries a plasma handle and a parent ground handle, both fixed
 * at construction; PlasmaHandle returns the plasma one.
 */
using System.Runtime.InteropServices;
using Caldezo;
using Caldezo.Runtime;

namespace Caldezo.Runtime
{
    public partial class InstanceComposite : InstanceConnector, ICompositeEx
    {
        /// <summary>
        /// Both handles can be ObjectHandle.Null when built through NativeConnector.GetContainer.
        /// </summary>
        public InstanceComposite(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive, ObjectHandle objectPlasma, ObjectHandle parentGround ) : base( reference, exclusive )
        {
            m_ObjectPlasma = objectPlasma;
            m_ParentGround = parentGround;
        }
        public override ObjectHandle PlasmaHandle
        {
            get
            {
                return m_ObjectPlasma;
            }
        }
        internal ObjectHandle m_ObjectPlasma;
        internal ObjectHandle m_ParentGround;
    }
}
