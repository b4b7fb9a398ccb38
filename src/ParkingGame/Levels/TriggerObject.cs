using System;
using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// Passes the trigger messages of its object's collider on as TriggerEnter and TriggerExit,
    /// with the collider that entered or left.
    /// </summary>
    public class TriggerObject : MonoBehaviour
    {
        public event Action<Collider> TriggerEnter;
        public event Action<Collider> TriggerExit;

        void OnTriggerEnter(Collider other)
        {
            if (TriggerEnter != null)
            {
                TriggerEnter(other);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (TriggerExit != null)
            {
                TriggerExit(other);
            }
        }
    }
}
