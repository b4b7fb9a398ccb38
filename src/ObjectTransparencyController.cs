/*
 * Makes the materials under chosen scene objects see-through and later restores them. Init gathers
 * their shared materials, keeps at most one whose name contains COLOR apart, and saves each
 * material's shader and colour in arrays indexed like materials. SetTransparency switches
 * everything to one translucent shader and tint, or back to the saved values. The COLOR material
 * instead gets the last colour reported by the vehicle's CarWashTextureSwapper, if any. A restart
 * clears the material list, so Init must run again before transparency works.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using System.Collections.Generic;

public class ObjectTransparencyController : MonoBehaviour
{
    /// <summary>
    /// Shared materials, so a change here reaches every renderer that uses the same material;
    /// defaultShaders and defaultColors hold values at the same index.
    /// </summary>
    public Material[] materials;
    public Shader[] defaultShaders;
    public Color[] defaultColors;

    public Shader defaultTransparentShader;
    public Color defaultColorTransparent;

    private bool currentTransparencyState;
    private bool cachedTransparencyState;

    private CarWashTextureSwapper materialSwapper;

    private Material colorMaterial;
    private Shader defaultColorMaterialShader;
    private Color defaultColorMaterialColor;

    private readonly string colorPropertyName = "_Color";
    /// <summary>
    /// Cyan marks that the swapper has reported no colour since the last reset, so a reported
    /// colour equal to cyan is treated as no report.
    /// </summary>
    private Color newColorMatColor = Color.cyan;

    private void Awake()
    {
        GameManager.Instance.LevelPreload += HandleGameRestart;
        GameManager.Instance.GameRestart += HandleGameRestart;
        GameManager.Instance.GameFinished += HandleGameRestart;
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelPreload -= HandleGameRestart;
            GameManager.Instance.GameRestart -= HandleGameRestart;
            GameManager.Instance.GameFinished -= HandleGameRestart;
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }

        if (CarWashCarController.Instance != null)
        {
            CarWashCarController.Instance.CarControllerActivated -= CarControllerTriggered;
        }

        if(materialSwapper!=null)
        {
            materialSwapper.ChangedMaterial -= MaterialSwapper_ChangedMaterial;
        }

        // Put the materials back, because they are shared and a change to them outlives this
        // component.
        SetTransparency(false);
    }

    void HandleLevelLoaded()
    {
        if(CarWashCarController.Instance != null)
        {
            CarWashCarController.Instance.CarControllerActivated += CarControllerTriggered;
        }

        // Assumes GameManager.Instance.Vehicle is set by the time LevelLoaded fires.
        materialSwapper = GameManager.Instance.Vehicle.GetComponentInChildren<CarWashTextureSwapper>();

        if(materialSwapper!=null)
        {
            materialSwapper.ChangedMaterial += MaterialSwapper_ChangedMaterial;
        }
    }

    void CarControllerTriggered()
    {
        // Only acts while transparent; already opaque materials are left alone.
        if (currentTransparencyState)
        {
            cachedTransparencyState = true;
            SetTransparency(false);
        }
    }
    
    void MaterialSwapper_ChangedMaterial(Material obj)
    {
        // Uses the same name test as AddMaterialsToList, so only colour materials update the
        // colour that is restored.
        if(obj.name.ToUpper().Contains("COLOR"))
        {
            newColorMatColor = obj.color;
        }
    }

    void HandleGameRestart()
    {
        SetTransparency(false);
        // With materials null, SetTransparency changes nothing until Init runs again.
        materials = null;
        colorMaterial = null;
        if (materialSwapper != null)
        {
            materialSwapper.ChangedMaterial -= MaterialSwapper_ChangedMaterial;
        }
        materialSwapper = null;
        newColorMatColor = Color.cyan;
    }

    public void Init(GameObject[] materialObjects)
    {
        newColorMatColor = Color.cyan;
        currentTransparencyState = false;

        defaultTransparentShader = Shader.Find("Transparent/Diffuse");
        defaultColorTransparent = new Color(0, 0, 0, 0.3f);

        List<Material> materialList = new List<Material>();

        for (int i = 0; i < materialObjects.Length; i++)
        {
            // Includes renderers on child objects.
            var targetRenderers = materialObjects[i].GetComponentsInChildren<Renderer>();

            for (int j = 0; j < targetRenderers.Length; j++)
            {
                AddMaterialsToList(targetRenderers[j].sharedMaterials, ref materialList);
            }
        }

        materials = materialList.ToArray();

        defaultShaders = new Shader[materials.Length];
        defaultColors = new Color[materials.Length];

        // colorMaterial was set by AddMaterialsToList above, or kept from an earlier Init if no
        // restart cleared it.
        if (colorMaterial != null)
        {
            defaultColorMaterialShader = colorMaterial.shader;
            defaultColorMaterialColor = colorMaterial.color;
        }

        for (int i = 0; i < materials.Length; i++)
        {
            // Looks up the shader again by name rather than keeping the reference.
            defaultShaders[i] = Shader.Find(materials[i].shader.name);
            // Materials without _Color keep the default Color value in defaultColors.
            if (materials[i].HasProperty(colorPropertyName))
            {
                defaultColors[i] = materials[i].color;
            }
        }
    }

    void AddMaterialsToList(Material[] materials,ref List<Material> materialList)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            // Only the first COLOR material found is kept; later ones are neither stored nor added
            // to the list.
            if (materials[i] != null && materials[i].name.ToUpper().Contains("COLOR"))
            {
                if (colorMaterial == null)
                {
                    colorMaterial = materials[i];
                }
            }
            else if (!materialList.Contains(materials[i]) && materials[i] != null)
            {
                materialList.Add(materials[i]);
            }
        }
    }

    public void SetTransparency(bool transparencyState)
    {
        // While the camera controller is active the call does nothing and currentTransparencyState
        // stays unchanged.
        if (CarWashCameraController.Instance.IsActive)
            return;

        // A repeated request for the current state changes nothing. Example: two calls with true
        // apply the transparent shader once.
        if (currentTransparencyState != transparencyState && materials != null)
        {
            currentTransparencyState = transparencyState;

            if (transparencyState)
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i] != null)
                    {
                        materials[i].shader = defaultTransparentShader;
                        materials[i].color = defaultColorTransparent;
                    }
                }
                if (colorMaterial != null)
                {
                    colorMaterial.shader = defaultTransparentShader;
                    colorMaterial.color = defaultColorTransparent;
                }
            }
            else
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i] != null)
                    {
                        materials[i].shader = defaultShaders[i];
                        materials[i].color = defaultColors[i];

                        // Runs after the shader is restored, for each material that is reset.
                        ParkingGame.Util.setBackStandardShaderRenderQueue(materials[i]);
                    }
                }
                if (colorMaterial != null)
                {
                    colorMaterial.shader = defaultColorMaterialShader;
                    // Example: if the swapper reported a red COLOR material, red is applied here;
                    // with no report, the colour saved in Init is used.
                    if (newColorMatColor != Color.cyan)
                    {
                        colorMaterial.color = newColorMatColor;
                    }
                    else
                    {
                        colorMaterial.color = defaultColorMaterialColor;
                    }
                }
            }
        }
    }
}
