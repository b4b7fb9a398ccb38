using System;

/// <summary>
/// A light's shadow bias for one vehicle type.
/// </summary>
[Serializable]
public class CarSettingBiasValue
{
    public VehicleType carSetting;
    public float biasValue;
}
