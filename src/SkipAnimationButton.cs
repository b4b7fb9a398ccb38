/*
 * Skip button for the comic: enabled when tiles start, disabled when they end or a fade starts.
 * Releasing it jumps every tile to its final frame through ShowAllTiles, whose AnimationEnded then
 * disables this button again.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class SkipAnimationButton : Button
{
    private Collider buttonCollider;
    public GameObject buttonGraphics;

    protected override void Start()
    {
        base.Start();
        AnimationManager.Instance.AnimationEnded += OnAnimationEnded;
        AnimationManager.Instance.AnimationStarted += OnAnimationStarted;
        // A fade starting uses the same handler as the end, so the skip button stays hidden during
        // fades.
        AnimationManager.Instance.FadeOutStarted += OnAnimationEnded;

        buttonCollider = GetComponent<Collider>();
    }

    private void OnDestroy()
    {
        if(AnimationManager.Instance != null)
        {
            AnimationManager.Instance.AnimationEnded -= OnAnimationEnded;
            AnimationManager.Instance.AnimationStarted -= OnAnimationStarted;
            AnimationManager.Instance.FadeOutStarted -= OnAnimationEnded;
        }
    }

    private void OnAnimationStarted()
    {
        buttonCollider.enabled = true;
        if(buttonGraphics != null){ buttonGraphics.SetActive(true); }
    }

    private void OnAnimationEnded()
    {
        buttonCollider.enabled = false;
        if (buttonGraphics != null) { buttonGraphics.SetActive(false); }
    }

    public override void HandleColliderTouchUp(ObserverTouch touch)
    {
        base.HandleColliderTouchUp(touch);

        AnimationManager.Instance.ShowAllTiles();
    }
}
