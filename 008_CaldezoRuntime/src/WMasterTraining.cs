/*
 * Holds two ObjectHandle references, slot and version, with no logic.
 */
using System.Runtime.CompilerServices;

namespace Caldezo.Runtime
{
    class WMasterTraining
    {
        public ObjectHandle slot;
        public ObjectHandle version;
    }
}
