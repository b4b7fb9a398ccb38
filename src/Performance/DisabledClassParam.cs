using System.Collections.Generic;

namespace Performance
{
    /// <summary>
    /// The parameters of a functionality for the devices of one performance class.
    /// </summary>
    public class DisabledClassParam
    {
        public DevicePerformanceClass performanceClass;
        public Dictionary<string, string> parameters;
    }
}
