using System;
using UnityEngine;

/// <summary>
/// The A/B test's official variant, and the game difficulty each variant plays at
/// (variantDifficulties, by variant).
/// </summary>
public class ABTestManager : MonoBehaviour
{
    public static ABTestManager instance;

    public GameDifficulty[] variantDifficulties = { GameDifficulty.Normal, GameDifficulty.Easy, GameDifficulty.Hard };

    public event Action<ABVariants> officialVariantChanged;

    public ABVariants OfficialVariant { get; private set; }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>Sets the variant the test assigned; a change tells listeners.</summary>
    public void SetOfficialVariant(ABVariants variant)
    {
        if (variant == OfficialVariant)
        {
            return;
        }
        OfficialVariant = variant;
        if (officialVariantChanged != null)
        {
            officialVariantChanged(variant);
        }
    }

    public GameDifficulty GetGameDifficultyBasedOnOfficialVariant()
    {
        return variantDifficulties[(int)OfficialVariant];
    }
}
