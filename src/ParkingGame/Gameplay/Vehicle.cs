using System;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Gameplay
{
    /// <summary>
    /// The player's vehicle (the cab of a rig). It tells when it enters or leaves the level's end
    /// zone, and whether it faces the way the end zone does.
    /// </summary>
    public class Vehicle : MonoBehaviour
    {
        public float SteeringSensitivity = 0.8f;
        public bool ManualReverse;
        /// <summary>Largest angle to the end zone's forward that counts as a correct approach.</summary>
        public float maxApproachAngle = 90;

        public event Action<Transform> EndGameTriggerEntered;
        public event Action<Transform> EndGameTriggerExited;

        public bool IsEngineRunning { get; private set; } = true;

        Transform endZone;

        public float Velocity
        {
            get
            {
                Rigidbody body = GetComponent<Rigidbody>();
                return body == null ? 0 : body.velocity.magnitude;
            }
        }

        public bool CorrectApproachAngle
        {
            get { return endZone == null || Vector3.Angle(transform.forward, endZone.forward) <= maxApproachAngle; }
        }

        public void StartEngine()
        {
            IsEngineRunning = true;
        }

        public void StopEngine()
        {
            IsEngineRunning = false;
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null)
            {
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<GameFinishMonitor>() != null)
            {
                endZone = other.transform;
                if (EndGameTriggerEntered != null)
                {
                    EndGameTriggerEntered(other.transform);
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.GetComponentInParent<GameFinishMonitor>() != null && EndGameTriggerExited != null)
            {
                EndGameTriggerExited(other.transform);
            }
        }
    }
}
