using System.Collections.Generic;

namespace Performance
{
    /// <summary>
    /// The parameters of a functionality for one device type, named by its identifier.
    /// </summary>
    public class DisabledDeviceParam
    {
        public string deviceIdentifier;
        public Dictionary<string, string> parameters;
    }
}
