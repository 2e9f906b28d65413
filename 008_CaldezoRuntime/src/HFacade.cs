using System;
using System.Runtime.InteropServices;
using Trace = System.Diagnostics.Trace;
using ObjectHandle = Caldezo.ObjectHandle;
using SchemeChar = System.Char;
using ScopeW = VNPI._s_root_GenericObject;

namespace Caldezo.Runtime
{
    /// <summary>
    /// m_MatrixCreated gates DeposeMatrix in Dispose. When it is false, disposal never touches the
    /// native matrix.
    /// </summary>
    public class HFacade : InstanceDiaphragm, ISemiotics
    {
        internal Boolean m_MatrixCreated;

        internal IWorkspace m_Workspace;

        internal HFacade(IReference reference, [MarshalAs(UnmanagedType.U1)] Boolean exclusive) : base(reference,exclusive)
        {
            m_MatrixCreated = false;
        }

        /// <summary>
        /// A facade over the semiotic sectors of the workspace; CreateSector or ReviveSector picks one.
        /// </summary>
        unsafe public static HFacade CreateInstance(IWorkspace workspace)
        {
            HFacade facade = new HFacade(new DirectReference(Module.CreateFacade(workspace, 0)), false);
            facade.m_Workspace = workspace;
            return facade;
        }

        unsafe VNPI.SemioticMatrix Matrix
        {
            get
            {
                using (NativeObject nativeObject = Reference.AttachNativeObject())
                    return Module.Matrix((ScopeW*)nativeObject.ObjectIntPtr.ToPointer());
            }
        }

        unsafe public ObjectHandle CreateSector()
        {
            ObjectHandle plasma = m_Workspace.NextSequence();
            using (NativeObject nativeObject = Reference.AttachNativeObject())
            {
                ScopeW* objectPtr = (ScopeW*)nativeObject.ObjectIntPtr.ToPointer();
                Module.VnpiEnterOperativeLock();
                try
                {
                    Module.M2Facade__CreateSector(objectPtr, plasma.ToInt32());
                    m_MatrixCreated = true;
                }
                finally
                {
                    Module.VnpiLeaveOperativeLock();
                }
            }
            return plasma;
        }

        /// <summary>
        /// The text object of the text, made unless readOnly; the same text gives the same handle.
        /// </summary>
        public ObjectHandle[] ParseToken(string text, [MarshalAs(UnmanagedType.U1)] bool readOnly)
        {
            return Handles(Matrix.ParseToken(text, readOnly));
        }

        /// <summary>
        /// Any object of the workspace by its ground handle: the texts, and the components that use them.
        /// </summary>
        unsafe public IComposite AttachConnector(ObjectHandle ground)
        {
            using (NativeObject nativeObject = Reference.AttachNativeObject())
                return Module.AttachFacadeObject((ScopeW*)nativeObject.ObjectIntPtr.ToPointer(), ground.ToInt32());
        }

        public ObjectHandle StrokeRoot()
        {
            return new ObjectHandle(Matrix.StrokeRoot());
        }

        /// <summary>
        /// The node one character on from prevNode, or Null when no text goes that way.
        /// </summary>
        public ObjectHandle StrokeNode(SchemeChar ch, ObjectHandle prevNode, [MarshalAs(UnmanagedType.U1)] bool readOnly)
        {
            return new ObjectHandle(Matrix.StrokeNode(ch, prevNode.ToInt32(), readOnly));
        }

        /// <summary>
        /// The lines through the node: a line is the node where a text (or its start) begins.
        /// </summary>
        public ObjectHandle[] SelectLine(ObjectHandle node)
        {
            return Handles(Matrix.SelectLine(node.ToInt32()));
        }

        /// <summary>
        /// The texts that run from the line to the node.
        /// </summary>
        public ObjectHandle[] SelectWave(ObjectHandle node, ObjectHandle line)
        {
            return Handles(Matrix.SelectWave(node.ToInt32(), line.ToInt32()));
        }

        /// <summary>
        /// The text from the line to the node, each symbol in brackets.
        /// </summary>
        public string ObtainPath(ObjectHandle node, ObjectHandle line, ObjectHandle wave)
        {
            return Matrix.ObtainPath(node.ToInt32(), line.ToInt32());
        }

        /// <summary>
        /// The text of a text object, each symbol in brackets.
        /// </summary>
        public string ObtainText(IComposite text)
        {
            if (text == null)
                return string.Empty;
            string value = Matrix.TextOf(text.GroundHandle.ToInt32());
            return VNPI.SemioticMatrix.Track(value != null ? value : Convert.ToString(text.Component));
        }

        static ObjectHandle[] Handles(int[] handles)
        {
            ObjectHandle[] res = new ObjectHandle[handles.Length];
            for (int i = 0; i < handles.Length; i++)
                res[i] = new ObjectHandle(handles[i]);
            return res;
        }

        unsafe public void ReviveSector(ObjectHandle plasma)
        {
            using(NativeObject nativeObject = Reference.AttachNativeObject())
            {
                ScopeW* objectPtr = (ScopeW*)nativeObject.ObjectIntPtr.ToPointer();
                // Taken only after the native object is attached. The finally block releases it
                // before the using block detaches the object.
                Module.VnpiEnterOperativeLock();
                try
                {
                    Module.M2Facade__ReviveSector(objectPtr, (void*)plasma.ToInt32());
                    m_MatrixCreated = true;
                }
                finally
                {
                    Module.VnpiLeaveOperativeLock();
                }
            }
        }

        unsafe protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                // This first check avoids attaching and locking when there is nothing to depose.
                if (m_MatrixCreated)
                {
                    NativeObject nativeObject = Reference.AttachNativeObject();
                    // When no native object can be attached, nothing is deposed and
                    // m_MatrixCreated stays set.
                    if (null != nativeObject)
                    {
                        using (nativeObject)
                        {
                            ScopeW* objectPtr = (ScopeW*)nativeObject.ObjectIntPtr.ToPointer();
                            Module.VnpiEnterOperativeLock();
                            try
                            {
                                // Checked again under the lock, and cleared before the native
                                // call. The matrix is then deposed at most once, even if Dispose
                                // overlaps itself or DeposeMatrix throws.
                                if (m_MatrixCreated)
                                {
                                    m_MatrixCreated = false;
                                    Module.M2Facade__DeposeMatrix(objectPtr);
                                }
                            }
                            finally
                            {
                                Module.VnpiLeaveOperativeLock();
                            }
                        }
                    }
                }
            }
            // Runs for both disposing and finalizing paths, after any matrix release.
            base.Dispose(disposing);
        }
    }
}
