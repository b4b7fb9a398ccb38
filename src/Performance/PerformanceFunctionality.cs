namespace Performance
{
    /// <summary>
    /// The functionalities whose parameters are set by device performance.
    /// </summary>
    public enum PerformanceFunctionality
    {
        NONE,
        QUALITY_SETTINGS
    }
}
