/*
 * Exposes one constant handle, FileVersion, wrapping a fixed pointer-sized value that is built
 * once in the static constructor.
 */
using VNPI;
using System;
using Caldezo;

namespace Caldezo.Runtime
{
    public sealed class ErrorResults
    {
        public static readonly ObjectHandle FileVersion;
        private ErrorResults()
        {
        }
        static unsafe ErrorResults()
        {
            ErrorResults.FileVersion = new ObjectHandle(new IntPtr(-2147483638));
        }
    }
}
