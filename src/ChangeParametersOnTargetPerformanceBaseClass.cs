using System.Collections.Generic;
using Performance;
using UnityEngine;

/// <summary>
/// Base of the components that set parameters by device performance: Awake builds the table of
/// parameters, picks the entry for this device's type, else the one for its performance class,
/// else none (an empty set), and hands it to SetParameters.
/// </summary>
public abstract class ChangeParametersOnTargetPerformanceBaseClass : MonoBehaviour
{
    protected PerformanceFunctionality functionality;
    protected DisabledFunctionalityParams localParameters;

    protected virtual void Awake()
    {
        InitFunctionalityParams(functionality);
        if (!SetParameters(ParametersForThisDevice()))
        {
            Debug.Log(GetType().Name + ": nothing set for " + DevicePerformance.Instance.GetCurrentStringIdentifier());
        }
    }

    Dictionary<string, string> ParametersForThisDevice()
    {
        string identifier = DevicePerformance.Instance.GetCurrentStringIdentifier();
        foreach (DisabledDeviceParam deviceParam in localParameters.deviceParams ?? new DisabledDeviceParam[0])
        {
            if (deviceParam.deviceIdentifier == identifier)
            {
                return deviceParam.parameters;
            }
        }
        DevicePerformanceClass performanceClass = DevicePerformance.Instance.PerformanceClass;
        foreach (DisabledClassParam classParam in localParameters.classParams ?? new DisabledClassParam[0])
        {
            if (classParam.performanceClass == performanceClass)
            {
                return classParam.parameters;
            }
        }
        return new Dictionary<string, string>();
    }

    /// <summary>
    /// Applies this device's parameters; true when something was set.
    /// </summary>
    protected abstract bool SetParameters(Dictionary<string, string> parameters);

    /// <summary>
    /// Builds localParameters, the parameters by device type and performance class.
    /// </summary>
    protected abstract void InitFunctionalityParams(PerformanceFunctionality func);
}
