using UnityEngine;

namespace ParkingGame
{
    public static class Util
    {
        /// <summary>
        /// The bounds of every renderer under the object.
        /// </summary>
        public static Bounds CalculateObjectBounds(GameObject target)
        {
            Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
            {
                return new Bounds(target.transform.position, Vector3.zero);
            }
            Bounds bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            return bounds;
        }

        /// <summary>
        /// Gives a Standard or Standard (Specular setup) material the render queue of its blend
        /// mode (_Mode: Opaque, Cutout, Fade, Transparent).
        /// </summary>
        public static void setBackStandardShaderRenderQueue(Material material)
        {
            if ((material.shader.name != "Standard" && material.shader.name != "Standard (Specular setup)") || !material.HasProperty("_Mode"))
            {
                return;
            }
            switch ((int)material.GetFloat("_Mode"))
            {
                case 0:
                    material.renderQueue = 2000;
                    break;
                case 1:
                    material.renderQueue = 2450;
                    break;
                default:
                    material.renderQueue = 3000;
                    break;
            }
        }
    }
}
