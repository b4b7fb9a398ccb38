/*
 * Exposes the mark's local scale and world position as Size and Position, switches every child
 * renderer on or off, and sets the alpha of their shared materials. Enabled and Visibility keep
 * the last value set, and their getters read that cache, not the renderers.
 */
using UnityEngine;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// The mark a waypoint shows on the ground: its size and position, shown or hidden, and the
    /// alpha of its materials.
    /// </summary>
    public class WaypointVisual : MonoBehaviour
    {
        float visibility = 1;
        bool visualEnabled = true;

        public Vector3 Size
        {
            get { return transform.localScale; }
            set { transform.localScale = value; }
        }

        public Vector3 Position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public bool Enabled
        {
            get { return visualEnabled; }
            set
            {
                visualEnabled = value;
                foreach (Renderer rendererToSwitch in GetComponentsInChildren<Renderer>())
                {
                    rendererToSwitch.enabled = value;
                }
            }
        }

        public float Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                foreach (Renderer visualRenderer in GetComponentsInChildren<Renderer>())
                {
                    // Shared materials are the assets themselves, so the alpha reaches every
                    // renderer that uses them.
                    foreach (Material material in visualRenderer.sharedMaterials)
                    {
                        // Keeps RGB as it is; visibility 0.5 on white gives (1, 1, 1, 0.5).
                        material.color = new Color(material.color.r, material.color.g, material.color.b, value);
                    }
                }
            }
        }
    }
}
