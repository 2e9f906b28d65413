/*
 * Wraps a kernel stream object so it works both as the byte stream of its base class and as an
 * IComposite. Component and Workspace are read through Module functions on the freshly attached
 * object. The handle properties are derived from KernelObject on each call, except PlasmaHandle,
 * which returns the handle kept from construction. GetPrecedent uses the stored parent handle to
 * find the parent object in the same ground and wrap it. Clone builds a second instance over the
 * same kernel object with the same two handles.
 */
using System;
using System.Runtime.InteropServices;
using VNPI;
using Caldezo;

namespace Caldezo.Runtime
{
    /// <summary>
    /// A kernel stream object seen both as a System.IO.Stream and as a composite.
    /// </summary>
    public class StreamComposite : Stream, IComposite, ICloneable
    {
        /// <summary>
        /// Both handles are set only by the constructor and passed unchanged to clones.
        /// </summary>
        internal ObjectHandle m_ObjectPlasma;
        internal ObjectHandle m_ParentGround;

        public StreamComposite(IReference reference, [MarshalAs(UnmanagedType.U1)] bool exclusive, ObjectHandle objectPlasma, ObjectHandle parentGround)
            : base((INativeReferenceEx)reference, exclusive)
        {
            m_ObjectPlasma = objectPlasma;
            m_ParentGround = parentGround;
        }

        public unsafe object Component
        {
            get { return global::Module.ci(m_Reference.AttachObject()); }
            set { global::Module.cj(m_Reference.AttachObject(), value); }
        }

        public unsafe IWorkspace Workspace => global::Module.ck(m_Reference.AttachObject());

        public ObjectHandle PlasmaHandle => m_ObjectPlasma;
        /// <summary>
        /// GroundHandle and LiquidHandle both wrap the same KernelObject.Handle.
        /// </summary>
        public ObjectHandle GroundHandle => new ObjectHandle(KernelObject.Handle);
        public ObjectHandle LiquidHandle => new ObjectHandle(KernelObject.Handle);
        public ObjectHandle KindIdHandle => new ObjectHandle(KernelObject.Kind);

        public ObjectHandle TypeIdHandle
        {
            get { return new ObjectHandle(KernelObject.TypeId); }
            // The ground's Changed flag is set together with the new type id.
            set { KernelObject.TypeId = value.ToInt32(); KernelObject.m_Ground.Changed = true; }
        }

        public IConnector GetPrecedent()
        {
            // A null parent handle, or a lookup that finds nothing, makes the method return null.
            KernelObject parent = m_ParentGround == ObjectHandle.Null ? null : KernelObject.m_Ground.Get(m_ParentGround.ToInt32());
            return parent == null ? null : NativeWarden.GetComposite(parent, ObjectHandle.Null, ObjectHandle.Null);
        }

        /// <summary>
        /// A new view of the same stream, at its start.
        /// </summary>
        public object Clone()
        {
            // The new instance has its own m_Position, starting at 0, and is opened with exclusive
            // set to true.
            return new StreamComposite(new LiquidReference(KernelObject), true, m_ObjectPlasma, m_ParentGround);
        }
    }
}
