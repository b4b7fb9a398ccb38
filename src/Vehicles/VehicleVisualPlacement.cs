using UnityEngine;

namespace Vehicles
{
    /// <summary>
    /// The outlines on a checkpoint where the cab and each trailer should stand.
    /// </summary>
    public class VehicleVisualPlacement : MonoBehaviour
    {
        public GameObject cabOutline;
        public GameObject[] trailerOutlines;
        public GameObject vehiclePlacement;
    }
}
