namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Zero means the user reset the issues, which is distinct from Unknown, meaning not yet known.
    /// </summary>
    public enum IssueState
    {
        Unknown,
        Zero, // if user reset issue - set to 0 issues
        Any // if any issue exist
    }
}
