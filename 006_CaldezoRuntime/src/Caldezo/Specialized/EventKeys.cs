/*
 * Holds a fixed set of event keys, each a distinct plain object created once in the static
 * constructor. The objects carry no value, so they are told apart only by reference identity,
 * which makes each one a unique key. The private constructor keeps the class from being
 * instantiated.
 */
using Caldezo;

namespace Caldezo.Specialized
{
    public sealed class EventKeys
    {
        public static readonly object DisposingEvent;
        public static readonly object ReleasingEvent;
        public static readonly object RuntimeExceptionEvent;
        public static readonly object CollectingEvent;
        public static readonly object ConnectorCreateEvent;
        public static readonly object ConnectorAttachEvent;
        public static readonly object ConnectorEngageEvent;
        public static readonly object ConnectorRemoveEvent;
        private EventKeys()
        {
        }
        static EventKeys()
        {
            EventKeys.DisposingEvent = new object();
            EventKeys.ReleasingEvent = new object();
            EventKeys.RuntimeExceptionEvent = new object();
            EventKeys.CollectingEvent = new object();
            EventKeys.ConnectorCreateEvent = new object();
            EventKeys.ConnectorAttachEvent = new object();
            EventKeys.ConnectorEngageEvent = new object();
            EventKeys.ConnectorRemoveEvent = new object();
        }
    }
}
