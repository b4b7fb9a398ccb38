using UnityEngine;

/// <summary>
/// Marks its object for the radar: what it is, whether it shows at any distance, and whether its
/// radar mark follows it as it moves.
/// </summary>
public class MRObjectDetectedOnRadar : MonoBehaviour
{
    public Radar3DObjectType objectType;
    public bool alwaysShowOnRadar;
    public bool updateRadarPosition;
}
