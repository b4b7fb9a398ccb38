using System;
using UnityEngine;

/// <summary>
/// The dirty and the clean look of the vehicle for the car wash: each swap puts one set of
/// materials on the vehicle's renderer and tells of every material it puts on.
/// </summary>
public class CarWashTextureSwapper : MonoBehaviour
{
    public Material[] dirtyMaterials;
    public Material[] cleanMaterials;

    public event Action<Material> ChangedMaterial;

    public void SetDirtyTextures()
    {
        SwapMaterials(dirtyMaterials);
    }

    public void SetCleanTexture()
    {
        SwapMaterials(cleanMaterials);
    }

    void SwapMaterials(Material[] materials)
    {
        GetComponentInChildren<Renderer>().sharedMaterials = (Material[])materials.Clone();
        foreach (Material material in materials)
        {
            if (ChangedMaterial != null) ChangedMaterial(material);
        }
    }
}
