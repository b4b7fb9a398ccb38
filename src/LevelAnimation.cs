/*
 * Level element that describes a comic intro: atlas path, tile size and offset, and timings. Its
 * values are written to and read back from the base class's elementParameters dictionary under
 * fixed keys. One second after Start it loads the atlas from Resources and registers itself with
 * AnimationManager, which builds the tiles from it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ParkingGame.Levels;

public class LevelAnimation : LevelElement
{
    public float animationStartDelay;

    /// <summary>
    /// Becomes each tile's startDelay in AnimationManager.
    /// </summary>
    public float delayBetweenTiles;

    [SerializeField]
    public string comicAtlasPath = "2D/Comics/";
    private exAtlas _comicAtlas;
    public exAtlas ComicAtlas
    {
        get { return _comicAtlas; }
    }

    /// <summary>
    /// Multiplied by the screen aspect factor to give each tile's scale.
    /// </summary>
    public Vector2 tileSize = Vector2.one;
    public Vector2 tilePositionOffset = Vector2.zero;
    /// <summary>
    /// Real seconds that AnimationManager waits after starting a tile before starting the next.
    /// </summary>
    public float tileAnimationTime = 2.0f;

    protected override void ElementParametersSaving()
    {
        base.ElementParametersSaving();
        // Creates the dictionary if the base class left none.
        if (elementParameters == null)
        {
            elementParameters = new Dictionary<object, object>();
        }

        elementParameters["comicAtlasPath"] = comicAtlasPath;
        elementParameters["tileSizeX"] = tileSize.x;
        elementParameters["tileSizeY"] = tileSize.y;
        elementParameters["tilePositionOffsetX"] = tilePositionOffset.x;
        elementParameters["tilePositionOffsetY"] = tilePositionOffset.y;
        elementParameters["tileAnimationTime"] = tileAnimationTime;
        elementParameters["animationStartDelay"] = animationStartDelay;
        elementParameters["delayBetweenTiles"] = delayBetweenTiles;
    }

    /// <summary>
    /// The keys must match those written in ElementParametersSaving. The casts unbox, so each key
    /// must be present and hold exactly a float, or a string for the path.
    /// </summary>
    protected override void ElementParametersLoaded()
    {
        base.ElementParametersLoaded();

        comicAtlasPath = (string)elementParameters["comicAtlasPath"];
        tileSize = new Vector2((float)elementParameters["tileSizeX"], (float)elementParameters["tileSizeY"]);
        tilePositionOffset = new Vector2((float)elementParameters["tilePositionOffsetX"], (float)elementParameters["tilePositionOffsetY"]);
        tileAnimationTime = (float)elementParameters["tileAnimationTime"];
        animationStartDelay = (float)elementParameters["animationStartDelay"];
        delayBetweenTiles = (float)elementParameters["delayBetweenTiles"];
    }

    private void Start()
    {
        //to be sure that the animation manager has been entirely created we wait a little bit
        StartCoroutine(WaitAndRegisterAnimatio());
    }

    private IEnumerator WaitAndRegisterAnimatio()
    {
        yield return new WaitForSeconds(1.0f);
        RegisterInAnimationManager();
    }

    private void RegisterInAnimationManager()
    {
        // ComicAtlas must be loaded here, before RegisterAnimation reads its elements.
        _comicAtlas = Resources.Load(comicAtlasPath, typeof(exAtlas)) as exAtlas;
        AnimationManager.Instance.RegisterAnimation(this);
    }
}
