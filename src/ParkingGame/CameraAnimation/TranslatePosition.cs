using ParkingGame.Cameras;
using UnityEngine;

namespace ParkingGame.CameraAnimation
{
    /// <summary>
    /// Keeps its object on the GUI camera where the world target, plus an offset for the cab view
    /// or for the outside views, shows on the world camera; it shrinks with distance when asked.
    /// </summary>
    public class TranslatePosition : MonoBehaviour
    {
        public Camera guiCam;
        public Camera worldCam;
        public Transform worldTarget;
        public Vector3 targetOffsetCabCam;
        public Vector3 targetOffsetOutsideCam;
        public bool scaleWithDistance;
        public float guiCamDepthOffset;

        /// <summary>
        /// Distance from the world camera within which the object keeps its full size.
        /// </summary>
        public float fullSizeDistance = 10;

        void LateUpdate()
        {
            if (guiCam == null || worldCam == null || worldTarget == null)
            {
                return;
            }
            bool cabView = CameraSettingsManager.Instance != null &&
                           CameraSettingsManager.Instance.CarCamera.Position == RelativeCameraPosition.Center;
            Vector3 screen = worldCam.WorldToScreenPoint(worldTarget.position + (cabView ? targetOffsetCabCam : targetOffsetOutsideCam));
            transform.position = guiCam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, guiCamDepthOffset));
            if (scaleWithDistance)
            {
                transform.localScale = Vector3.one * Mathf.Clamp01(fullSizeDistance / Mathf.Max(screen.z, 0.01f));
            }
        }
    }
}
