using System.Collections.Generic;
using UnityEngine;

namespace Performance
{
    /// <summary>
    /// Tells this device's type and performance class from the engine's SystemInfo: a known model
    /// identifier gives the iOS device type and its class; any other device is Unknown and classed
    /// by its graphics API (OpenGL ES 2 low, other OpenGL ES medium, the rest high).
    /// </summary>
    public class DevicePerformance
    {
        public static readonly DevicePerformance Instance = new DevicePerformance();

        static readonly Dictionary<string, iOSDeviceType> deviceModels = new Dictionary<string, iOSDeviceType>
        {
            { "iPhone7,2", iOSDeviceType.iPhone6 },
            { "iPhone7,1", iOSDeviceType.iPhone6plus },
            { "iPhone8,1", iOSDeviceType.iPhone6s },
            { "iPad5,3", iOSDeviceType.iPadAir2 },
            { "iPad5,4", iOSDeviceType.iPadAir2 },
            { "iPad6,7", iOSDeviceType.iPadPro },
            { "iPad6,8", iOSDeviceType.iPadPro }
        };

        static readonly Dictionary<iOSDeviceType, DevicePerformanceClass> deviceClasses = new Dictionary<iOSDeviceType, DevicePerformanceClass>
        {
            { iOSDeviceType.iPhone6, DevicePerformanceClass.LOW },
            { iOSDeviceType.iPhone6plus, DevicePerformanceClass.LOW },
            { iOSDeviceType.iPhone6s, DevicePerformanceClass.MEDIUM },
            { iOSDeviceType.iPadAir2, DevicePerformanceClass.MEDIUM },
            { iOSDeviceType.iPadPro, DevicePerformanceClass.HIGH }
        };

        public iOSDeviceType DeviceType
        {
            get
            {
                iOSDeviceType type;
                return deviceModels.TryGetValue(SystemInfo.deviceModel, out type) ? type : iOSDeviceType.Unknown;
            }
        }

        public DevicePerformanceClass PerformanceClass
        {
            get
            {
                DevicePerformanceClass performanceClass;
                if (deviceClasses.TryGetValue(DeviceType, out performanceClass))
                {
                    return performanceClass;
                }
                string graphics = SystemInfo.graphicsDeviceVersion;
                if (graphics.StartsWith("OpenGL ES 2"))
                {
                    return DevicePerformanceClass.LOW;
                }
                return graphics.StartsWith("OpenGL ES") ? DevicePerformanceClass.MEDIUM : DevicePerformanceClass.HIGH;
            }
        }

        /// <summary>
        /// The name of this device's iOS device type, as device parameters are keyed.
        /// </summary>
        public string GetCurrentStringIdentifier()
        {
            return DeviceType.ToString();
        }
    }
}
