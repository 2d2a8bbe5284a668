namespace QUALALIA.InstanceProvider.Impl
{
    /// <summary>
    /// Internal list of metadata tags and attributes.
    /// </summary>
    internal sealed class ContextSchemaElements
    {
        /// <summary>
        /// Spring context phase element tag.
        /// </summary>
        public const string PhaseElement = "esPhase";

        /// <summary>
        /// Spring context phase name attribute.
        /// </summary>
        public const string PhaseNameAttribute = "name";

        /// <summary>
        /// Spring context define element tag.
        /// </summary>
        public const string DefineElement = "esDefine";

        /// <summary>
        /// Spring context define phase attribute.
        /// </summary>
        public const string DefinePhaseAttribute = "phase";

        /// <summary>
        /// Spring context define condition attribute.
        /// </summary>
        public const string DefineConditionAttribute = "condition";

        /// <summary>
        /// Spring context resource element tag.
        /// </summary>
        public const string ResourceElement = "resource";

        /// <summary>
        /// Spring context resource uri attribute.
        /// </summary>
        public const string URIAttribute = "uri";

        /// <summary>
        /// Spring context resource esCondition attribute.
        /// </summary>
        public const string ResourceConditionAttribute = "esCondition";
    }
}
