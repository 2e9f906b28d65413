/*
 * Appends characters read from token blocks to a StringBuilder that the caller supplies.
 */
using System.Text;
using System.Runtime.CompilerServices;

namespace Caldezo.Runtime
{
    partial class WMasterTraverse
    {
        StringBuilder m_sb;
        public WMasterTraverse(StringBuilder sb)
        {
            m_sb = sb;
        }

        /// <summary>
        /// Dumps a _vnmf_rv_char block to the string field
        /// </summary>
        public unsafe void DumpToken(VNPI._s_vnmf_rv_char *token)
        {
            uint previous;
            uint character;

            // A nonzero int at offset 0 goes to the uint overload first, before this block's
            // character.
            previous = (uint)(*(int*)token);
            if (previous != 0)
                DumpToken(previous);

            // The int at offset 8 is cast to char, keeping the low 16 bits.
            character = (uint)(*(int *)((byte*)token + 8));
            if (character != 0)
                m_sb.Append((char)character);
        }
    }
}
