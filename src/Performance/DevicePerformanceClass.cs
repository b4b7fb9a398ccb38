namespace Performance
{
    /// <summary>
    /// How strong a device is, from weakest to strongest.
    /// </summary>
    public enum DevicePerformanceClass
    {
        LOW,
        MEDIUM,
        HIGH
    }
}
