using UnityEngine;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// The outline frame of a checkpoint's placement, with its colour and visibility.
    /// </summary>
    public class FrameVisual : MonoBehaviour
    {
        [SerializeField]
        Color defaultColor = Color.white;

        public float visibility = 1;

        public Color DefaultColor
        {
            get { return defaultColor; }
        }

        public Color Color { get; set; }

        void Awake()
        {
            Color = defaultColor;
        }
    }
}
