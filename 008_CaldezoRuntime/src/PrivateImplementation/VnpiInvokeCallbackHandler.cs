/*
 * Declares the callback signature taking an opcode, a length and a raw pointer.
 */
using System.Runtime.CompilerServices;
using Caldezo;
using Caldezo.Runtime;
namespace Caldezo.Runtime.PrivateImplementation
{
    public unsafe delegate uint VnpiInvokeCallbackHandler(uint Opcode, uint Length, void *Ticket);
}
