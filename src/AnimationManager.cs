/*
 * Shows a comic-strip sequence or a plain fade inside the MenuWindow on the same object.
 * RegisterAnimation spawns one tile per atlas element, gives each an evenly spaced move target and
 * queues it. PlayAnimation opens the window, and the Play coroutine starts the tiles one by one.
 * With nothing registered it fades instead, and the fade ends after a set time or on GameManager's
 * LevelLoaded. CloseAnimation destroys the tiles and closes the window, and events tell the
 * buttons when each phase starts and ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using ParkingGame.Gameplay;

public class AnimationManager : MonoBehaviour
{
    private Transform animationManagerTransform;
    private Queue<GameObjectAnimation> animationQueue = new Queue<GameObjectAnimation>();
    private List<GameObject> animationTiles = new List<GameObject>();

    private MenuWindow window;

    //animation tile 
    public GameObject animationTilePrefab;

    //camera
    public Camera GUICamera;

    //animation parameters
    private float animationDelay;

    private bool isAnimationRegistered;
    public bool IsAnimationRegistered
    {
        get { return isAnimationRegistered; }
    }

    private bool isFadeRunning;
    public bool IsFadeRunning
    {
        get { return isFadeRunning; }
    }

    private bool isAnimationRunning;

    /// <summary>
    /// Found with FindObjectOfType when read before Awake has run; Awake then sets it to this
    /// instance.
    /// </summary>
    private static AnimationManager _instance;
    public static AnimationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AnimationManager>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        animationManagerTransform = transform;
        window = GetComponent<MenuWindow>();
        _instance = this;
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= OnLevelLoaded;
        }
    }

    /// <summary>
    /// The first wait uses scaled time, but each tile wait is in real seconds, so tile pacing
    /// ignores Time.timeScale. Each tile's animationTime passes before the next tile starts.
    /// </summary>
    private IEnumerator Play()
    {
        yield return new WaitForSeconds(animationDelay);

        while (animationQueue.Count > 0)
        {
            GameObjectAnimation currentAnimation = animationQueue.Dequeue();
            currentAnimation.Play();

            OnNextTile();
            yield return new WaitForSecondsRealtime(currentAnimation.animationTime);
        }

        OnAnimationEnded();
    }

    /// <summary>
    /// A time of zero or more closes the fade after that many real seconds. A negative time holds
    /// the fade until the next LevelLoaded: Faded fires after half a scaled second, and the endless
    /// loop keeps the coroutine alive until CloseFade stops it by name.
    /// </summary>
    private IEnumerator Fade(float time)
    {
        if(time >= 0)
        {
            yield return new WaitForSecondsRealtime(time);
        }
        else
        {
            GameManager.Instance.LevelLoaded += OnLevelLoaded;

            yield return new WaitForSeconds(0.5f);

            OnFaded();

            while (true)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        CloseFade();
    }

    private void OnLevelLoaded()
    {
        GameManager.Instance.LevelLoaded -= OnLevelLoaded;
        CloseFade();
    }

    public event Action AnimationStarted;
    private void OnAnimationStarted()
    {
        isAnimationRunning = true;

        if (AnimationStarted != null)
        {
            AnimationStarted();
        }
    }

    public event Action NextTile;
    private void OnNextTile()
    {
        if (NextTile != null)
        {
            NextTile();
        }
    }

    public event Action AnimationEnded;
    /// <summary>
    /// Clearing the registration makes a later PlayAnimation fade unless RegisterAnimation runs
    /// again.
    /// </summary>
    private void OnAnimationEnded()
    {
        isAnimationRunning = false;
        isAnimationRegistered = false;
        animationDelay = 0;

        if (AnimationEnded != null)
        {
            AnimationEnded();
        }
    }

    public event Action FadeOutStarted;
    private void OnFadeOutStarted()
    {
        if (FadeOutStarted != null)
        {
            FadeOutStarted();
        }
    }

    public event Action Faded;
    private void OnFaded()
    {
        if (Faded != null)
        {
            Faded();
        }
    }

    public event Action FadeOutEnded;
    private void OnFadeOutEnded()
    {
        if (FadeOutEnded != null)
        {
            FadeOutEnded();
        }
    }

    public event Action AnimationWindowClosed;
    private void OnAnimationWindowClosed()
    {
        if (AnimationWindowClosed != null)
        {
            AnimationWindowClosed();
        }
    }

    /// <summary>
    /// Tiles share a strip that is symmetric about the parent's position, running from the mirror
    /// of the world point at screen x = 4·height/3 to that point itself. Each of the n tiles is
    /// centred in one slot of width delta, and only x varies.
    /// </summary>
    public void RegisterAnimation(LevelAnimation levelAnimation)
    {
        // be sure that the camera is setup up correctly
        Vector3 tileSpawnPosition = -(GUICamera.ScreenToWorldPoint(new Vector3(4f * Screen.height / 3f, 0, 0)) - this.transform.parent.position);
        Vector3 tileEndPosition = (GUICamera.ScreenToWorldPoint(new Vector3(4f * Screen.height / 3f, 0, 0)) - this.transform.parent.position);

        Vector3 delta = (tileEndPosition - tileSpawnPosition) / levelAnimation.ComicAtlas.elements.Length;
        delta.y = 0;
        delta.z = 0;

        Vector3 firstTileMoveTo;

        // Example: with spawn x -6, end x 6 and three tiles, delta.x is 4 and the targets are -4,
        // 0 and 4. A single tile sits at zero.
        if (levelAnimation.ComicAtlas.elements.Length != 1)
        {
            firstTileMoveTo = tileSpawnPosition;
            firstTileMoveTo.y = 0;
            firstTileMoveTo += delta / 2;
        }
        else
        {
            firstTileMoveTo = Vector3.zero;
        }

        firstTileMoveTo.z = -9.55f;

        for (int i = 0; i < levelAnimation.ComicAtlas.elements.Length; i++)
        {
            GameObject animationTile = Instantiate(animationTilePrefab, animationManagerTransform);

            //set parameters
            animationTile.GetComponent<exSprite>().SetSprite(levelAnimation.ComicAtlas, i, false);
            // The factor 4h/(3w) is 1 on a 4:3 screen and less on wider ones: 1920×1080 gives
            // 4320/5760 = 0.75.
            animationTile.GetComponent<exSprite>().scale = levelAnimation.tileSize * (4f * Screen.height / (3f * Screen.width));

            //Set up animation 
            GameObjectAnimation animation = animationTile.GetComponent<GameObjectAnimation>();
            animation.GetDataOfType(AnimationData.AnimationType.Move).positionTo = firstTileMoveTo;
            animation.animationTime = levelAnimation.tileAnimationTime;
            animation.startDelay = levelAnimation.delayBetweenTiles;

            firstTileMoveTo += delta;

            //add animation to queue
            animationQueue.Enqueue(animation);
            animationTiles.Add(animationTile);
        }

        isAnimationRegistered = true;
    }

    public void PlayAnimation()
    {
        if (isAnimationRegistered && !isAnimationRunning)
        {
            window.Open();
            // Started by name so that ShowAllTiles can stop it with StopCoroutine by name.
            StartCoroutine("Play");
            OnAnimationStarted();
        }
        else
        {
            // The default time of -1 holds the fade until the next level load.
            PlayFadout();
        }
    }

    public void PlayFadout(float time = -1)
    {
        // Ignored while tiles play, so no fade overlaps the comic.
        if (!isAnimationRunning)
        {
            window.Open();
            StartCoroutine("Fade", time);
            isFadeRunning = true;
            OnFadeOutStarted();
        }
    }

    /// <summary>
    /// Always runs CloseAnimation too, and raises FadeOutEnded even when no fade was running.
    /// </summary>
    public void CloseFade()
    {
        StopCoroutine("Fade");
        isFadeRunning = false;
        GameManager.Instance.LevelLoaded -= OnLevelLoaded;
        OnFadeOutEnded();

        CloseAnimation();
    }

    /// <summary>
    /// Snaps every tile to its last frame, including tiles not yet dequeued, then raises
    /// AnimationEnded.
    /// </summary>
    public void ShowAllTiles()
    {
        StopCoroutine("Play");

        for (int i = 0; i < animationTiles.Count; i++)
        {
            animationTiles[i].GetComponent<GameObjectAnimation>().Stop();
            animationTiles[i].GetComponent<GameObjectAnimation>().SetLastFrame();
        }
        OnAnimationEnded();
    }

    public void CloseAnimation()
    {
        // Finishing first makes AnimationEnded fire before the tiles are destroyed.
        if (isAnimationRunning)
        {
            ShowAllTiles();
        }

        for (int i = 0; i < animationTiles.Count; i++)
        {
            Destroy(animationTiles[i]);
        }

        animationTiles.Clear();
        animationQueue.Clear();

        window.Close();
        OnAnimationWindowClosed();
    }
}
