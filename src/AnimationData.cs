using System;
using UnityEngine;

/// <summary>
/// One track of a GameObjectAnimation: its object's local position (Move, from where it stood
/// when the animation woke), local scale (Scale) or exSprite alpha (Fade).
/// </summary>
[Serializable]
public class AnimationData
{
    public enum AnimationType
    {
        Move,
        Scale,
        Fade
    }

    public AnimationType type;
    public Vector3 positionTo;
    public Vector3 scaleFrom = Vector3.zero;
    public Vector3 scaleTo = Vector3.one;
    public float alphaFrom;
    public float alphaTo = 1;
}
