// Namespaces named in using lines of 004 whose types are not part of this program.
namespace Caldezo.IO { }
namespace Caldezo.IO.Datagram.Rdbms { }
