/*
 * Defines one-field holder classes for a uint, an int and a float, and WMasterAnalysis, which
 * pairs two Hashtables with an integer size.
 */
using System.Collections;
using System.Runtime.CompilerServices;

class __boxed_System_UInt32
{
    public uint r;
}

class __boxed_System_Int32
{
    public int u;
}

class __boxed_System_Single
{
    public float v;
}

namespace Caldezo.Runtime
{
    //===========================================================

    class WMasterAnalysis 
    {   
        public Hashtable list;
        public Hashtable init;
        public int size;

        /// <summary>
        /// Both tables exist from construction on, while size keeps its default of zero.
        /// </summary>
        public WMasterAnalysis() 
        {
            list = new Hashtable();
            init = new Hashtable();
        }
    }
}
