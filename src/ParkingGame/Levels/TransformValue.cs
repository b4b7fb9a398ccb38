using System;
using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// A transform's placement kept as plain values for the level data: its world position, its
    /// local Euler angles and its local scale.
    /// </summary>
    [Serializable]
    public class TransformValue
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale;

        public TransformValue(Transform transform)
        {
            Position = transform.position;
            Rotation = transform.localRotation.eulerAngles;
            Scale = transform.localScale;
        }
    }
}
