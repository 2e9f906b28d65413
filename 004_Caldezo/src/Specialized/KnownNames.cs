/*
 * Holds the fixed text names of standard component properties such as the handles, name, ordinal
 * and message id.
 */
namespace Caldezo.Specialized
{
    public sealed class KnownNames
    {
        private KnownNames()
        {
        }

        // Component instances
        public static readonly string ObjectHandle = "ObjectHandle";
        /// <summary>
        /// These are static readonly rather than const, so other assemblies read the current value
        /// at run time instead of a copy compiled into them.
        /// </summary>
        public static readonly string PlasmaHandle = "PlasmaHandle";
        public static readonly string TypeIdHandle = "TypeIdHandle";
        public static readonly string KindIdHandle = "KindIdHandle";
        public static readonly string GroundHandle = "GroundHandle";
        public static readonly string Description = "Description";
        public static readonly string Name = "Name";
        public static readonly string DisplayName = "DisplayName";
        public static readonly string Ordinal = "Ordinal";
        public static readonly string MessageId = "MessageId";
    }
}
