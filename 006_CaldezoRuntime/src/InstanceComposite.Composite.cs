using Caldezo;
using VNPI;

namespace Caldezo.Runtime
{
    public partial class InstanceComposite
    {
        /// <summary>
        /// The object's identity in its store.
        /// </summary>
        public virtual ObjectHandle GroundHandle => new ObjectHandle(KernelObject.Handle);

        public virtual ObjectHandle LiquidHandle => new ObjectHandle(KernelObject.Handle);

        public virtual ObjectHandle TypeIdHandle
        {
            get { return new ObjectHandle(KernelObject.TypeId); }
            set
            {
                KernelObject kernelObject = KernelObject;
                kernelObject.TypeId = value.ToInt32();
                kernelObject.m_Ground.Changed = true;
            }
        }

        public virtual ObjectHandle KindIdHandle => new ObjectHandle(KernelObject.Kind);

        /// <summary>
        /// The container this view was opened from, when it is known.
        /// </summary>
        public virtual IConnector GetPrecedent()
        {
            KernelObject parent = m_ParentGround == ObjectHandle.Null ? null : KernelObject.m_Ground.Get(m_ParentGround.ToInt32());
            return parent == null ? null : NativeWarden.GetComposite(parent, ObjectHandle.Null, ObjectHandle.Null);
        }

        /// <summary>
        /// The managed store keeps every object in its ground, so there is nothing to fasten.
        /// </summary>
        public virtual void FastenGround()
        {
        }
    }
}
