using UnityEngine;

/// <summary>
/// The trail a wheel leaves on one ground type; VehicleParticleChanger gives a wheel the
/// skidmarks of the ground it is on.
/// </summary>
public class Skidmarks : MonoBehaviour
{
}
