/*
 * Wraps a StringBuilder supplied by the caller, which it keeps by reference rather than copying,
 * together with a quote flag that starts as false.
 */
using System;
using System.Text;
using ScopeW = VNPI._s_root_GenericObject;
using ScopeS = System.Int32;
using Reference = Caldezo.IReference;
using Callback = VNPI._s_scheme_restore_track_callback;

namespace Caldezo.Runtime {

    internal class CallbackRestoreString
    {
        private StringBuilder m_sb;
        private Boolean m_quote;
        public CallbackRestoreString(StringBuilder sb)
        {
            m_sb = sb;
            m_quote = false;
        }
    }
}
