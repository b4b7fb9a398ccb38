using UnityEngine;

/// <summary>
/// The skidmarks of one ground type: VehicleParticleChanger hands a wheel the skidmarks of the
/// ground it is on. It holds nothing and draws no trail.
/// </summary>
public class Skidmarks : MonoBehaviour
{
}
