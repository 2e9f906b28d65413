// namespaces named in using lines
namespace Caldezo.AttributeGraph { }
namespace Caldezo.ComponentModel.Design { }
