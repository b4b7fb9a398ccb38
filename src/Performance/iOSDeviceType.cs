namespace Performance
{
    /// <summary>
    /// The iOS devices told apart by their model identifier; Unknown for any other device.
    /// </summary>
    public enum iOSDeviceType
    {
        Unknown,
        iPhone6,
        iPhone6plus,
        iPhone6s,
        iPadAir2,
        iPadPro
    }
}
