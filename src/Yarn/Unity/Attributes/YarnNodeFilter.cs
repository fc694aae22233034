namespace Yarn.Unity.Attributes
{
    /// <summary>
    /// The methods to use to filter nodes in <see cref="NodeNameFilterAttribute"/>.
    /// </summary>
    public enum YarnNodeFilter
    {
        /// <summary>
        /// No filtering is performed.
        /// </summary>
        None,

        /// <summary>
        /// Only nodes containing the filter string are shown.
        /// </summary>
        Contains,

        /// <summary>
        /// Only nodes beginning with the filter string are shown.
        /// </summary>
        StartsWith,

        /// <summary>
        /// Only nodes ending with the filter string are shown.
        /// </summary>
        EndsWith,

        /// <summary>
        /// Only nodes matching the filter as a regular expression are shown.
        /// </summary>
        MatchesRegex
    }
}
