namespace Caldezo.Vocabulary.Library
{
    /// <summary>
    /// Mode of operation
    /// </summary>
    public enum TransformMode
    {
        /// <summary>
        /// Transform
        /// </summary>
        Transform = 0,
        /// <summary>
        /// Spell check
        /// </summary>
        SpellCheck = 1,
        /// <summary>
        /// Morphological analysis
        /// </summary>
        MorphologicalAnalysis = 2,
        /// <summary>
        /// Lemmatize (find stems)
        /// </summary>
        Lemmatize = 3
    }

    /// <summary>
    /// KernelObjectKindIdState - register or unregister a word in the kernel
    /// </summary>
    public enum KernelObjectKindIdState
    {
        /// <summary>
        /// Register
        /// </summary>
        Register = 0,
        /// <summary>
        /// Unregister
        /// </summary>
        Unregister = 1
    }
}
