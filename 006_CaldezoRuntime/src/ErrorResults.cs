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
        /// <summary>
        /// Builds the FileVersion result from a fixed negative code; comparisons depend on this
        /// exact value.
        /// </summary>
        static unsafe ErrorResults()
        {
            IntPtr handle = default(IntPtr);
            ObjectHandle h = default(ObjectHandle);
            handle = new IntPtr(-2147483638);
            h = new ObjectHandle(handle);
            ErrorResults.FileVersion = h;
        }
    }
}
