/*
 * Declares what a Semiotics instance offers over native object handles: creating and reviving
 * sectors, parsing text into handles, and attaching a connector. Implementers must be disposable.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Caldezo;
using Caldezo.Runtime;
namespace Caldezo.Runtime
{
    /// <summary>
    /// Interface of Semiotics instance
    /// </summary>
    public interface ISemiotics : IDisposable
    {
        ObjectHandle CreateSector();

        void ReviveSector(ObjectHandle plasma);

        ObjectHandle[] ParseToken(string text, [MarshalAs(UnmanagedType.U1)] bool readOnly);

        IComposite AttachConnector(ObjectHandle ground);
    }
}
