/*
 * Close button for the comic window. Starting tiles or a fade hides it and disables its collider.
 * After AnimationEnded it waits to the end of the frame and activates its GameObject unless a
 * level is loading. It becomes clickable again only on the next LevelLoaded, and releasing it
 * closes the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;

public class EndAnimationButton : Button
{
    private Collider buttonCollider;
    public GameObject buttonGraphics;

    protected override void Start()
    {
        base.Start();
        AnimationManager.Instance.AnimationEnded += OnAnimationEnded;
        AnimationManager.Instance.AnimationStarted += OnAnimationStarted;
        AnimationManager.Instance.FadeOutStarted += OnAnimationStarted;

        buttonCollider = GetComponent<Collider>();
    }

    /// <summary>
    /// WaitAndShowButton may have subscribed to LevelLoaded before that event fired, so that
    /// handler is removed as well.
    /// </summary>
    private void OnDestroy()
    {
        if (AnimationManager.Instance != null)
        {
            AnimationManager.Instance.AnimationEnded -= OnAnimationEnded;
            AnimationManager.Instance.AnimationStarted -= OnAnimationStarted;
            AnimationManager.Instance.FadeOutStarted -= OnAnimationStarted;
        }

        if(GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= OnLevelLoaded;
        }
    }

    private void OnAnimationStarted()
    {
        buttonCollider.enabled = false;
        if (buttonGraphics != null) { buttonGraphics.SetActive(false); }
    }

    private void OnAnimationEnded()
    {
        StartCoroutine(WaitAndShowButton());
    }

    private IEnumerator WaitAndShowButton()
    {
        yield return new WaitForEndOfFrame();

        if (!GameManager.Instance.IsLoadingLevel)
        {
            this.gameObject.SetActive(true);
        }

        GameManager.Instance.LevelLoaded += OnLevelLoaded;
    }

    /// <summary>
    /// Removes itself, so each subscription re-enables the button only once.
    /// </summary>
    private void OnLevelLoaded()
    {
        buttonCollider.enabled = true;
        if (buttonGraphics != null) { buttonGraphics.SetActive(true); }
        GameManager.Instance.LevelLoaded -= OnLevelLoaded;
    }

    public override void HandleColliderTouchUp(ObserverTouch touch)
    {
        base.HandleColliderTouchUp(touch);
        // Tears down the tiles and the window; if tiles are still running, AnimationEnded fires
        // first.
        AnimationManager.Instance.CloseAnimation();
    }
}
