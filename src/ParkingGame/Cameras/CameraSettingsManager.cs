using UnityEngine;

namespace ParkingGame.Cameras
{
    /// <summary>
    /// Owns the car camera and the view it takes of the vehicle.
    /// </summary>
    public class CameraSettingsManager : MonoBehaviour
    {
        public static CameraSettingsManager Instance { get; private set; }

        public CarCamera CarCamera;

        void Awake()
        {
            Instance = this;
        }

        public void SetCameraPosition(RelativeCameraPosition position)
        {
            CarCamera.Position = position;
        }
    }
}
