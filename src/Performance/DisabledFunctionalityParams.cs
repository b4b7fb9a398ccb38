namespace Performance
{
    /// <summary>
    /// The parameters of one functionality by performance class and by device type; either array
    /// may be left null.
    /// </summary>
    public class DisabledFunctionalityParams
    {
        public PerformanceFunctionality functionalityType;
        public DisabledClassParam[] classParams;
        public DisabledDeviceParam[] deviceParams;
    }
}
