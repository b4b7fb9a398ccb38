/*
 * Tweens its object's local position, local scale and sprite alpha by one shared progress from 0
 * to 1. Play and PlayReverse both go through Run, which stops any running coroutine before
 * starting Animate. Animate waits startDelay, then steps the progress each frame through Apply,
 * sets the exact end value, clears running and raises AnimationFinished.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens its own object over animationTime after startDelay, along each of its AnimationData
/// tracks; PlayReverse runs them back. AnimationFinished fires when a run ends.
/// </summary>
public class GameObjectAnimation : MonoBehaviour
{
    public AnimationData[] data = new AnimationData[0];
    public float animationTime = 1;
    public float startDelay;

    public event Action<GameObjectAnimation> AnimationFinished;

    public bool IsPlaying { get { return running != null; } }

    Vector3 positionFrom;
    IEnumerator running;

    void Awake()
    {
        // Move tracks always start from this position, taken once on Awake, so moving the object
        // later does not change where a Move begins.
        positionFrom = transform.localPosition;
    }

    public AnimationData GetDataOfType(AnimationData.AnimationType type)
    {
        return Array.Find(data, d => d.type == type);
    }

    public void Play()
    {
        Run(false);
    }

    public void PlayReverse()
    {
        Run(true);
    }

    public void Stop()
    {
        if (running != null)
        {
            StopCoroutine(running);
            // Clearing running makes IsPlaying false. A stopped run leaves the object where it was
            // and raises no AnimationFinished.
            running = null;
        }
    }

    public void SetLastFrame()
    {
        Apply(1);
    }

    void Run(bool reverse)
    {
        Stop();
        running = Animate(reverse);
        StartCoroutine(running);
    }

    IEnumerator Animate(bool reverse)
    {
        if (startDelay > 0)
        {
            yield return new WaitForSeconds(startDelay);
        }
        for (float time = 0; time < animationTime; time += Time.deltaTime)
        {
            // With animationTime 2 and 0.5 seconds gone, progress is 0.25, or 0.75 when reversed.
            Apply(reverse ? 1 - time / animationTime : time / animationTime);
            yield return null;
        }
        // The loop ends short of the last value, so that value is applied here. If animationTime
        // is 0 or less, the loop is skipped and only this runs.
        Apply(reverse ? 0 : 1);
        running = null;
        if (AnimationFinished != null)
        {
            AnimationFinished(this);
        }
    }

    void Apply(float progress)
    {
        foreach (AnimationData track in data)
        {
            switch (track.type)
            {
                case AnimationData.AnimationType.Move:
                    transform.localPosition = Vector3.Lerp(positionFrom, track.positionTo, progress);
                    break;
                case AnimationData.AnimationType.Scale:
                    transform.localScale = Vector3.Lerp(track.scaleFrom, track.scaleTo, progress);
                    break;
                case AnimationData.AnimationType.Fade:
                    exSprite sprite = GetComponent<exSprite>();
                    Color color = sprite.color;
                    color.a = Mathf.Lerp(track.alphaFrom, track.alphaTo, progress);
                    sprite.color = color;
                    break;
            }
        }
    }
}
