using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Cameras
{
    /// <summary>
    /// The camera that follows the player's vehicle from one of its views, looking at the
    /// vehicle (from the cab it looks ahead).
    /// </summary>
    public class CarCamera : MonoBehaviour
    {
        static readonly Vector3[] viewOffsets =
        {
            new Vector3(0, 3, -8),
            new Vector3(0, 12, -12),
            new Vector3(0, 1.2f, 0.2f),
            new Vector3(0, 3, 8),
            new Vector3(8, 3, 0),
            new Vector3(-8, 3, 0)
        };

        public RelativeCameraPosition Position { get; set; }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        void LateUpdate()
        {
            if (GameManager.Instance == null || GameManager.Instance.Vehicle == null)
            {
                return;
            }
            Transform vehicle = GameManager.Instance.Vehicle.transform;
            transform.position = vehicle.TransformPoint(viewOffsets[(int)Position]);
            transform.rotation = Position == RelativeCameraPosition.Center
                ? vehicle.rotation
                : Quaternion.LookRotation(vehicle.position - transform.position);
        }
    }
}
