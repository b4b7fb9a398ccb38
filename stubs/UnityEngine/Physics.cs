// Stand-in for Unity's physics (engine not available here): physics is data. Bodies keep what
// they are given, joints keep their settings, and Raycast tests enabled BoxColliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> builtIn = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        static readonly Dictionary<string, int> userLayers = new Dictionary<string, int>();

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            int index = builtIn.IndexOf(layerName);
            if (index >= 0 && layerName != "") return index;
            if (!userLayers.TryGetValue(layerName, out index)) userLayers[layerName] = index = 8 + userLayers.Count;
            return index;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = float.MaxValue;
            foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider)))
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                float distance;
                if (box.Intersect(origin, dir, out distance) && distance <= maxDistance && distance < best)
                {
                    best = distance;
                    hitInfo = new RaycastHit { collider = box, distance = distance, point = origin + dir * distance };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal bool Intersect(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(origin) - center;
            Vector3 d = transform.InverseTransformPoint(origin + direction) - transform.InverseTransformPoint(origin);
            float near = float.MinValue, far = float.MaxValue;
            distance = 0;
            for (int axis = 0; axis < 3; axis++)
            {
                float half = size[axis] / 2;
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < -half || o[axis] > half) return false;
                    continue;
                }
                float t1 = (-half - o[axis]) / d[axis], t2 = (half - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0) return false;
            distance = near;
            return true;
        }
    }

    public class WheelCollider : Collider
    {
        public float rpm;
        public bool isGrounded;
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16,
        FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public RigidbodyInterpolation interpolation;
        public RigidbodyConstraints constraints;
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public class Joint : Component
    {
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public Vector3 axis = Vector3.right;
        public Rigidbody connectedBody;
        public bool autoConfigureConnectedAnchor = true;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis = Vector3.up;
        public SoftJointLimit lowTwistLimit;
        public SoftJointLimit highTwistLimit;
        public SoftJointLimit swing1Limit;
        public SoftJointLimit swing2Limit;
    }

    public class SpringJoint : Joint
    {
        public float maxDistance;
    }
}
